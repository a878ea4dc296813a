public enum GeometryEnums
{
	/// <summary>
	/// Values are explicit and unordered, e.g. AshPile 454 is below SnowPile 540, so numeric ranges
	/// don't group kinds.
	/// </summary>
	Empty=0,
	Floor=1,
	СoridorFloor=2,
	Enter=3,
    DrainFloor=4,
    Stair=5,
    prop=6,
    Wall=10,
    WallForDoor = 11,
    CoridorWall=12,
	ExitDoor = 119,
	//Decorations and objects
	FakeDoor = 120,	//only going to crash, and vanish into through any forms of attack
	PrisonDoor = 121,	//require single key
	SimpleDoor = 150,	//simple door can be broken
	Brazier = 170,	//produce fire damage
	SpiderWeb = 180,	//reduce movement, chace for roots
	SnowPile = 540,	//similar to spiderweb, but can remove relatively quikly
	AshPile = 454,	//similar to snowpile
	/// <summary>
	/// SandPile is 5449, far outside the other values.
	/// </summary>
	SandPile = 5449,	//similar to snowpile
	/// <summary>
	/// Added after SandPile. A BossGateKey cell builds no entity. CharacterMarker is the door cell of
	/// the entity grid (the SimpleDoor code each room connection writes), which props and monsters are
	/// placed around.
	/// </summary>
	CharacterMarker = SimpleDoor,
	BossGateKey
}
