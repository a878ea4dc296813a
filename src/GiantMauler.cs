/// <summary>
/// Builds the level 15 Giant mauler boss NPC with a GiantMaulerBoss behavior; maximum health and
/// mana are derived from endurance and intellect only after those are set, and the kill bonus list
/// holds three CriticalBonus entries. SetCharacterParams returns the character unchanged.
/// </summary>
public class GiantMauler : Boss {
	public GiantMauler ()
	{
		name = "Giant mauler";
		level = 15;
		entityType = DynamicEntityType.NPC;
		type = CharactersEnums.GiantMauler;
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
		behavior = new GiantMaulerBoss(this);
		killBonuses = new System.Collections.Generic.List<KillBonus>();
		killBonuses.Add(new CriticalBonus(5f, 10));
		killBonuses.Add(new CriticalBonus(10f, 25));
		killBonuses.Add(new CriticalBonus(15f, 50));
	}

	protected override Character SetCharacterParams(Character character)
	{
		return character;
	}
}
