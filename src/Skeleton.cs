/*
 * Character preset as a level 1 skeleton with entity type PC.
 */
using UnityEngine;

public class Skeleton : Character
{
	public Skeleton ()
	{
		name = "Skeleton";
		level = 1;
		
		entityType = DynamicEntityType.PC;
		
		type = CharactersEnums.Skeleton;

	}
}
