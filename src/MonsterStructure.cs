/*
 * One serialized record per monster type: its kill count, kill bonuses, observed stat ranges and
 * the rank derived from its enabled bonuses.
 */
using System.Collections.Generic;
using FullSerializer;

public class MonsterStructure
{
	[fsProperty("Killcount")]
	public int killCount;
	[fsProperty("Character type")]
	public CharactersEnums type;
	[fsProperty("Kill bonuses")]
	public List<KillBonus> killBonuses;
	[fsProperty("Monster stats")]
	public MonsterStats monsterStats;
	[fsProperty("Kill bonuses rank")]
	public KillBonusRankType rank;
}
