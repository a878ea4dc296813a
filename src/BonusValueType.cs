/// <summary>
/// Indicates how much positive affect benefit has for different overall stats
/// </summary>
public enum BonusValueType
{
	/// <summary>
	/// Value is meaningless: positive affect should be higher and negative impact should be stronger than scale's value dictates
	/// </summary>
	number, 
	/// <summary>
	/// Value indicates scale of positive affect                                                                                   
	/// </summary>
	percent
}
