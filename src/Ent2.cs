/// <summary>
/// Builds a level 15 Ent boss NPC of type Ent2 with an EntBoss behavior; health and mana maximums
/// follow from the endurance and intellect set before them, and no kill bonuses are added.
/// </summary>
public class Ent2 : Boss {
	public Ent2 ()
	{
		name = "Ent";
		level = 15;
		entityType = DynamicEntityType.NPC;
		type = CharactersEnums.Ent2;
		rank = CharacterRank.Boss;
		endurance.initial = 140; 
		intellect.initial = 35; 
		agility.initial = 51; 
		strength.initial = 64;
		luck.initial = 0;
		dodge.current = 10;
		maxDistance = 5;
		health.max = endurance.GetHealth();
		mana.max = intellect.GetMana();
		behavior = new EntBoss(this);
	}

	protected override Character SetCharacterParams(Character character)
	{
		return character;
	}
}
