/// <summary>
/// Contract for a dungeon transition that is given a Condition as its objective.
/// </summary>
public interface IDungeonTransition
{

   void SetObjective(Condition condition);

}
