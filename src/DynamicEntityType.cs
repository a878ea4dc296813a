/// <summary>
/// Two kinds of dynamic entity, PC and NPC, with PC as value 0.
/// </summary>
public enum DynamicEntityType
{
    PC, NPC
}
