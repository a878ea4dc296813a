/*
 * Saved record for one skill: learned state, experience, gold status, name and level; the
 * fsProperty strings are the keys written to the save.
 */
using FullSerializer;

[fsObject("1")]
public class BaseSkillReferences {
	[fsProperty("Is Learned flag")]
	public bool isLearned;
	[fsProperty("Experience")]
	public int experience;
	[fsProperty("Is gold skill")]
	public bool isGoldSkill;
	[fsProperty("Can Upgrade To Gold")]
	public bool canUpgradeToGold;
	[fsProperty("Skill name")]
	public string name = "no name";
	[fsProperty("Skill level")]
	public int level = 1;
}
