/*
 * Names each UI screen or window the game can show, with explicit int values from None = 0 to
 * DisbandParty = 26.
 */
using UnityEngine;

public enum ActiveScreenType: int { None=0, Inventory=1, SkillsBook=2, MapView=3, Achievements=4, Pause=5, SkillTooltip=6, ItemTooltip=7,
	LootScreen = 8, Options = 9, Monstropedia = 10, Trade = 11, Map = 12, CharacterSelection = 13, UpgradeSkill = 14, DungeonObjective = 15,
	LevelUp = 16, GameLevelLoading = 17, SharedStash = 18, RepairScreen = 19, LegacyForge = 20, DungeonMap = 21,
	Players = 22, MessageBoard = 23, Dungeon = 24, MainMenu = 25, DisbandParty = 26 };
