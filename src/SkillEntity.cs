/*
 * Entity for a skill-placed object: records its room and passability, takes its grid location from
 * its world position, and starts revealed with type SkillEntity.
 */
using UnityEngine;

/// <summary>
/// Klasa przechowująca animację trapa
/// </summary>
public class SkillEntity : InteractableEntity
{

	public SkillEntity(GameObject gameobject, Room room, bool canGoThrough = true)
	{
		this.room = room;
		this.canGoThrough = canGoThrough;
		gameObject = gameobject;
		ChangeLocation(MathHelper.TranslateVector(gameObject.transform.position));
		isRevealed = true;
		entityType = InteractableEntityType.SkillEntity;
	}

	public override void UpdateResources() 
	{
		
	}
}
