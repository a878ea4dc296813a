namespace I2.Loc {
	public enum eSpreadsheetUpdateMode
	{
		/// <summary>
		/// None is 0, so an unset field reads as None.
		/// </summary>
		None,
		Replace,
		Merge,
		AddNewTerms
	}
}
