/// <summary>
/// Two-value flag for whether an entity can be interacted with.
/// </summary>
public enum EntityState
{
	IsInteractable,
	NotInteractable
}
