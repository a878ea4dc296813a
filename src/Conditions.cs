/// <summary>
/// Condition holds an objective's kind, level ranges, texts, icon name, progress counts and linked
/// condition names; ConditionType lists the kinds, with None at 0.
/// </summary>
[System.Serializable]
public struct Condition
{
	public ConditionType condition;
	public ValueRange[] levelRanges;
	public string descriptionFormat;
	public object[] descriptionValues;
	public string iconName;
	public string complitionText;
	public string conditionTitle;
	public string conditionDescription;
	public object[] conditionParams;
	public int currentCount;
	public int totalCount;
	public ScenarioType scenarioType;
	public string[] connectedConditionName;
}

public enum ConditionType
{
	None,
	DefeatAllEnemies,
	DefeatBoss,
	GetItem,
	Tutorial,
	RescueNPC,
	ObtainKey,
	ForgeWeapon,
	ActivateLever,
	DestroyGemCrystals
}
