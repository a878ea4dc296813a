public enum GameLevelType
{
	/// <summary>
	/// Values are explicit, 0 to 4; Green is the default for an unset field.
	/// </summary>
	Green=0,//простой переход в обычный темный туннель
	White=1,//шахты
	Grey=2,///пещеры, темные локации, Холмы
	Brown=3,//болота
	Violet=4//Лажа, соул канонита, адские районы, Blackrook, пратолы FoxHole, DeepPit, Spur и т.д.
}
