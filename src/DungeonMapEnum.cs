/*
 * Codes for tiles and markers on the dungeon map: wall and corner pieces 0 to 23, character, door,
 * stair and loot markers 24 to 37, dotted wall variants 38 to 55, then Exit and Entrance.
 */
using UnityEngine;

public enum DungeonMapEnum
{
	/// <summary>
	/// EmptyTile is -1, so it stays outside the 0-based range of drawable tile codes.
	/// </summary>
	EmptyTile=-1,
	BottomWall=0,
	LeftWall=1,
	TopWall=2,
	RightWall=3,

	TopLeftInnerCorner=4,
	TopRightInnerCorner=5,
	BotRightinnerCorner=6,
	BotLeftInnerCorner=7,

	TopLeftExternalCorner=8,
	TopRightExternalCorner=9,
	BotRightExternalCorner=10,
	BotLeftExternalCorner=11,

	FullWallSquare=12,
	TopCorner=13,
	BottomCorner=14,
	LeftCorner=15,
	RightCorner=16,
	LeftRightWalls=17,
	TopBottomWals=18,
	AllCornerDots=19,
	TopRightInnerCornerWithDot=20,
	TopLeftInnerCornerWithDot=21,		
	BotRightinnerCornerWithDot=22,
	BotLeftInnerCornerWithDot=23,


	/// <summary>
	/// Marker codes start at 24, directly after the last corner variant at 23.
	/// </summary>
	Boss=24,
	Player=25,//Used both for power indicator.
	ClosedVerticalDoor=26,
	VerticalEnteranceDoor=27,
	Enemy=28,
	OpenedVerticalDoor=29,
	VerticalStairs=30,
	HorizontalStairs=31,
	Loot=32,
	Assistant=33,
	PointOfInterest=34, // used for boss and points of interest

	/// <summary>
	/// Horizontal door codes sit at 35 to 37, after the vertical door and other marker codes.
	/// </summary>
	ClosedHorizontalDoor=35,
	OpenedHorizontalDoor=36,
	HorizontalEnteranceDoor=37,


	RightWallWithBotDot=38,
	LeftWallWithBotDot=39,
	RightWallWithTopDot=40,
	LeftWallWithTopDot=41,
	LeftRightBotDots=42,
	LeftRightTopDots=43,
	RightTopBotDots=44,
	LeftTopBotDots=45,
	BotWallLeftRightTopDots=46,
	LeftWallTopBotDots=47,
	TopWallLeftRightBotDots=48,
	RightWallTopBotDots=49,
	TopWallRightBotDot=50,
	TopWallLeftBotDot=51,
	BotWallRightTopDot=52,
	BotWallLeftTopDot=53,
	TopRightAndBotLeftDot=54,
	TopLeftAndBotRightDot=55,
	Exit=56,
	Entrance=57,
}
