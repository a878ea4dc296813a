/// <summary>
/// Builds the level 15 Troll Shaman boss NPC with a TrollShamanBoss behavior, deriving maximum
/// health and mana from endurance and intellect; its constructor adds no kill bonuses.
/// </summary>
public class TrollShaman : Boss {
	public TrollShaman ()
	{
		name = "Troll Shaman";
		level = 15;
		entityType = DynamicEntityType.NPC;
		type = CharactersEnums.TrollShaman;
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
		behavior = new TrollShamanBoss(this);
	}

	protected override Character SetCharacterParams(Character character)
	{
		return character;
	}
}
