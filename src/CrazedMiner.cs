/// <summary>
/// Builds the level 5 Crazed miner boss NPC: base stats first, then maximum health and mana derived
/// from endurance and intellect, a CrazedMinerBoss behavior and two kill bonuses.
/// SetCharacterParams returns its argument unchanged.
/// </summary>
public class CrazedMiner : Boss {
	public CrazedMiner ()
	{
		name = "Crazed miner";
		level = 5;
		entityType = DynamicEntityType.NPC;
		type = CharactersEnums.CrazedMiner;
		rank = CharacterRank.Boss;
		endurance.initial = 50; 
		intellect.initial = 10; 
		agility.initial = 10; 
		strength.initial = 5;
		luck.initial = 10;
		dodge.current = 10;
		maxDistance = 5;
		health.max = endurance.GetHealth();
		mana.max = intellect.GetMana();
		behavior = new CrazedMinerBoss(this);
		killBonuses = new System.Collections.Generic.List<KillBonus>();
		killBonuses.Add(new VoidBonus(10, 10));
		killBonuses.Add(new StrengthBonus(20, 20));
	}

	protected override Character SetCharacterParams(Character character)
	{
		return character;
	}
}
