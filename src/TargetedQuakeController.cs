/*
 * Shows the target lines of a skill around startPosition along the four grid directions and turns
 * a click on one of their tiles into a skill action. FillTiles collects the contiguous passable
 * floor tiles in each direction, saves their colours, paints them magenta and, through
 * SetTilesInGame, creates one mouse-target child object per tile. Update waits for a release of a
 * mouse button or the skill key. It then calls CheckState, which creates the action for a clicked
 * tile or calls Deselect when none is clicked. OnDestroy restores the saved colours and global
 * highlight flags, and may hand the display to another selected skill's controller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TargetedQuakeController : MonoBehaviour
{
	public BaseSkill skill;
	public KeyCode keyCodeForPress;

	/// <summary>
	/// Floor tiles of each direction's line, nearest first. FillTiles appends them in distance
	/// order, so index 0 is the tile next to startPosition and the indices line up with the other
	/// two dictionaries.
	/// </summary>
	private Dictionary<string, List<GameObject>> tiles = new Dictionary<string, List<GameObject>>
	{
		{
			"left",
			new List<GameObject>()
		},
		{
			"right",
			new List<GameObject>()
		},
		{
			"top",
			new List<GameObject>()
		},
		{
			"down",
			new List<GameObject>()
		}
	};

	/// <summary>
	/// Holds one colour per line tile, in line order. Unpainted tiles add white, and
	/// OnDestroy paints any tile beyond this list's length white.
	/// </summary>
	private Dictionary<string, List<Color>> defaultTileColors = new Dictionary<string, List<Color>>
	{
		{
			"left",
			new List<Color>()
		},
		{
			"right",
			new List<Color>()
		},
		{
			"top",
			new List<Color>()
		},
		{
			"down",
			new List<Color>()
		}
	};

	/// <summary>
	/// True for a tile that lies in the hovered monster's attack range; such a tile keeps that
	/// range colour instead of this controller's magenta. FillTiles adds one entry per tile, so
	/// this stays index-aligned with tiles.
	/// </summary>
	private Dictionary<string, List<bool>> tilesColorStates = new Dictionary<string, List<bool>>
	{
		{
			"left",
			new List<bool>()
		},
		{
			"right",
			new List<bool>()
		},
		{
			"top",
			new List<bool>()
		},
		{
			"down",
			new List<bool>()
		}
	};

	/// <summary>
	/// Child hit objects made by SetTilesInGame, one for each line tile across all four directions;
	/// CheckState scans them for a click.
	/// </summary>
	public List<GameObject> allLines = new List<GameObject>();

	public int tilesCount;

	/// <summary>
	/// Movement value written back to the player, and to other skill controllers, when the skill
	/// closes without executing.
	/// </summary>
	public int tempDistanceLeft;

	public Vector3 startPosition;

	/// <summary>
	/// Magenta line colour. A tile that already shows it when FillTiles runs gets white recorded as
	/// its default, so restoring never leaves magenta behind.
	/// </summary>
	private Color color = new Color(1f, 0f, 1f, 1f);

	public bool isClicked;

	/// <summary>
	/// Stays false until the first qualifying release in Update, so that release is ignored and
	/// only a later one counts as a choice.
	/// </summary>
	public bool firstActivation;

	/// <summary>
	/// When true, FillTiles records a line tile whose monster-range highlight is active.
	/// </summary>
	private bool checkMonsterOver = true;

	/// <summary>
	/// Set once CheckState has created the action; OnDestroy then leaves the player's remaining
	/// distance unchanged.
	/// </summary>
	private bool executed;

	public bool monsterIsOvered;

	/// <summary>
	/// Floor tile of the monster whose attack range is shown, if any; its range tiles decide which
	/// line tiles are flagged in tilesColorStates.
	/// </summary>
	public FloorScript overedFloorTileWithMonster;

	/// <summary>
	/// Builds and paints the lines; startPosition and tilesCount must be set first. The lists are
	/// only appended to, so a second call would add duplicate entries.
	/// </summary>
	public void FillTiles()
	{
		// Turns off the global enemy-range highlight while the lines are shown; OnDestroy turns it
		// back on.
		Global.canUseEnemyRangeHihglight = false;
		// keyPressed is treated as one-based: 3 gives index 2 and Alpha3. A value outside 1..7
		// leaves keyCodeForPress unchanged.
		SetKeyCodeAtPress(ActionBar.inst.keyPressed - 1);
		// Fallback when no key was mapped: use the slot of the first action bar button whose skill
		// has the same name.
		if (keyCodeForPress == KeyCode.None)
		{
			int buttonIndex = -1;
			for (int j = 0; j < ActionBar.inst.skillButtons.Length; j++)
			{
				if (!(ActionBar.inst.skillButtons[j].skill != null) || !(ActionBar.inst.skillButtons[j].skill.name == skill.name))
				{
					continue;
				}
				buttonIndex = j;
				break;
			}
			if (buttonIndex > -1)
			{
				SetKeyCodeAtPress(buttonIndex);
			}
		}
		// Each box has a half-extent of tilesCount along x (or z) and a quarter unit across, so it
		// covers one row or column reaching tilesCount units to either side. Sorting by distance
		// lets each scan below walk outward from the start.
		Collider[] horizontalColliders = Physics.OverlapBox(startPosition, new Vector3(tilesCount, 0.25f, 0.25f));
		Collider[] verticalColliders = Physics.OverlapBox(startPosition, new Vector3(0.25f, 0.25f, tilesCount));
		Array.Sort(horizontalColliders, (Collider x, Collider z) => Vector3.Distance(startPosition, x.transform.position).CompareTo(Vector3.Distance(startPosition, z.transform.position)));
		Array.Sort(verticalColliders, (Collider x, Collider z) => Vector3.Distance(startPosition, x.transform.position).CompareTo(Vector3.Distance(startPosition, z.transform.position)));
		for (int k = 0; k < horizontalColliders.Length; k++)
		{
			// Only objects whose name contains Floor count as tiles; others are skipped without
			// ending the line.
			if (!horizontalColliders[k].gameObject.name.Contains("Floor"))
			{
				continue;
			}
			FloorScript floor = horizontalColliders[k].gameObject.GetComponentInChildren<FloorScript>();
			// This reset runs for every floor in the row, on either side of the start, and only in
			// this first scan.
			if (floor != null)
			{
				floor.dontValidateTargetedQuake = false;
				floor.HighlightMonstersAttackRangeMouseExit();
			}
			if (horizontalColliders[k].gameObject.transform.position.x <= startPosition.x || (bool)floor == false)
			{
				continue;
			}
			SimpleDoor door = null;
			if (floor.entityAbove != null)
			{
				door = floor.entityAbove as SimpleDoor;
			}
			// A tile is passable when it is empty, holds a Character or holds an open door;
			// anything else ends the line in this direction.
			if (floor.entityAbove == null || floor.entityAbove is Character || (floor.entityAbove is SimpleDoor && door.doorState))
			{
				// Contiguity check using exact unit steps: the tile must be one unit past the
				// start or past the last tile added. With start x 3 and floors at 4, 5 and 7, the
				// scan keeps 4 and 5 and stops at 7, because 6 matches neither.
				if (!(horizontalColliders[k].gameObject.transform.position.x - 1f == startPosition.x) && (tiles["right"].Count <= 0 || !(horizontalColliders[k].gameObject.transform.position.x - 1f == tiles["right"][tiles["right"].Count - 1].transform.position.x)))
				{
					break;
				}
				tiles["right"].Add(horizontalColliders[k].gameObject);
				tilesColorStates["right"].Add(false);
				if (checkMonsterOver)
				{
					// Uses the collider's own FloorScript, not a child's; when several tiles
					// match, the last one scanned wins.
					FloorScript monsterFloor = horizontalColliders[k].gameObject.GetComponent<FloorScript>();
					if ((bool)monsterFloor && monsterFloor.wasActivatedHighlightForMonstersAttackRange)
					{
						overedFloorTileWithMonster = monsterFloor;
					}
				}
			}
			else
			{
				break;
			}
		}
		// The left, top and down scans repeat the same rules mirrored to smaller x, larger z and
		// smaller z, each stepping one unit beyond the previous tile.
		for (int l = 0; l < horizontalColliders.Length; l++)
		{
			if (!horizontalColliders[l].gameObject.name.Contains("Floor"))
			{
				continue;
			}
			FloorScript floor = horizontalColliders[l].gameObject.GetComponentInChildren<FloorScript>();
			if (!(horizontalColliders[l].gameObject.transform.position.x < startPosition.x) || (bool)floor == false)
			{
				continue;
			}
			SimpleDoor door = null;
			if (floor.entityAbove != null)
			{
				door = floor.entityAbove as SimpleDoor;
			}
			if (floor.entityAbove == null || floor.entityAbove is Character || (floor.entityAbove is SimpleDoor && door.doorState))
			{
				if (!(horizontalColliders[l].gameObject.transform.position.x + 1f == startPosition.x) && (tiles["left"].Count <= 0 || !(horizontalColliders[l].gameObject.transform.position.x + 1f == tiles["left"][tiles["left"].Count - 1].transform.position.x)))
				{
					break;
				}
				tiles["left"].Add(horizontalColliders[l].gameObject);
				tilesColorStates["left"].Add(false);
				if (checkMonsterOver)
				{
					FloorScript monsterFloor = horizontalColliders[l].gameObject.GetComponent<FloorScript>();
					if ((bool)monsterFloor && monsterFloor.wasActivatedHighlightForMonstersAttackRange)
					{
						overedFloorTileWithMonster = monsterFloor;
					}
				}
			}
			else
			{
				break;
			}
		}
		for (int m = 0; m < verticalColliders.Length; m++)
		{
			if (!verticalColliders[m].gameObject.name.Contains("Floor"))
			{
				continue;
			}
			FloorScript floor = verticalColliders[m].gameObject.GetComponentInChildren<FloorScript>();
			if (!(verticalColliders[m].gameObject.transform.position.z > startPosition.z) || (bool)floor == false)
			{
				continue;
			}
			SimpleDoor door = null;
			if (floor.entityAbove != null)
			{
				door = floor.entityAbove as SimpleDoor;
			}
			if (floor.entityAbove == null || floor.entityAbove is Character || (floor.entityAbove is SimpleDoor && door.doorState))
			{
				if (!(verticalColliders[m].gameObject.transform.position.z - 1f == startPosition.z) && (tiles["top"].Count <= 0 || !(verticalColliders[m].gameObject.transform.position.z - 1f == tiles["top"][tiles["top"].Count - 1].transform.position.z)))
				{
					break;
				}
				tiles["top"].Add(verticalColliders[m].gameObject);
				tilesColorStates["top"].Add(false);
				if (checkMonsterOver)
				{
					FloorScript monsterFloor = verticalColliders[m].gameObject.GetComponent<FloorScript>();
					if ((bool)monsterFloor && monsterFloor.wasActivatedHighlightForMonstersAttackRange)
					{
						overedFloorTileWithMonster = monsterFloor;
					}
				}
			}
			else
			{
				break;
			}
		}
		for (int n = 0; n < verticalColliders.Length; n++)
		{
			if (!verticalColliders[n].gameObject.name.Contains("Floor"))
			{
				continue;
			}
			FloorScript floor = verticalColliders[n].gameObject.GetComponentInChildren<FloorScript>();
			if (!(verticalColliders[n].gameObject.transform.position.z < startPosition.z) || (bool)floor == false)
			{
				continue;
			}
			SimpleDoor door = null;
			if (floor.entityAbove != null)
			{
				door = floor.entityAbove as SimpleDoor;
			}
			if (floor.entityAbove == null || floor.entityAbove is Character || (floor.entityAbove is SimpleDoor && door.doorState))
			{
				if (!(verticalColliders[n].gameObject.transform.position.z + 1f == startPosition.z) && (tiles["down"].Count <= 0 || !(verticalColliders[n].gameObject.transform.position.z + 1f == tiles["down"][tiles["down"].Count - 1].transform.position.z)))
				{
					break;
				}
				tiles["down"].Add(verticalColliders[n].gameObject);
				tilesColorStates["down"].Add(false);
				if (checkMonsterOver)
				{
					FloorScript monsterFloor = verticalColliders[n].gameObject.GetComponent<FloorScript>();
					if ((bool)monsterFloor && monsterFloor.wasActivatedHighlightForMonstersAttackRange)
					{
						overedFloorTileWithMonster = monsterFloor;
					}
				}
			}
			else
			{
				break;
			}
		}
		// If no line tile had an active monster range, fall back to the globally hovered range
		// tile and reset its highlight.
		if (overedFloorTileWithMonster == null && Global.isHighlightMonsterRangeCurrentTile != null)
		{
			overedFloorTileWithMonster = Global.isHighlightMonsterRangeCurrentTile;
			overedFloorTileWithMonster.dontValidatePiercingAttack = false;
			overedFloorTileWithMonster.HighlightMonstersAttackRangeMouseExit();
		}
		// Must run after the lines are filled and before painting. Tiles flagged true here keep
		// their monster-range colour, are not repainted and record white as default colour.
		ValidateTileColorAndCheckWithMonsterColor();
		// Records a default colour for every tile, index-aligned with tiles, before painting over
		// it. The current colour is read even for tiles that ChangeColor will not paint because
		// their entity is unrevealed.
		foreach (KeyValuePair<string, List<GameObject>> tile in tiles)
		{
			for (int index = 0; index < tiles[tile.Key].Count; index++)
			{
				if (tilesColorStates[tile.Key][index])
				{
					defaultTileColors[tile.Key].Add(Color.white);
					continue;
				}
				MeshRenderer meshRenderer = tiles[tile.Key][index].GetComponentInChildren<MeshRenderer>();
				Color tileColor = meshRenderer.material.color;
				if (tileColor == this.color)
				{
					defaultTileColors[tile.Key].Add(Color.white);
				}
				else
				{
					defaultTileColors[tile.Key].Add(tileColor);
				}
				ChangeColor(tiles[tile.Key][index], this.color);
			}
		}
		SetTilesInGame(tiles["right"], "rTiles");
		SetTilesInGame(tiles["left"], "lTiles");
		SetTilesInGame(tiles["top"], "tTiles");
		SetTilesInGame(tiles["down"], "dTiles");
	}

	/// <summary>
	/// Maps a zero-based slot 0..6 to Alpha1..Alpha7; any other index is ignored.
	/// </summary>
	private void SetKeyCodeAtPress(int index)
	{
		switch (index)
		{
		case 0:
			keyCodeForPress = KeyCode.Alpha1;
			break;
		case 1:
			keyCodeForPress = KeyCode.Alpha2;
			break;
		case 2:
			keyCodeForPress = KeyCode.Alpha3;
			break;
		case 3:
			keyCodeForPress = KeyCode.Alpha4;
			break;
		case 4:
			keyCodeForPress = KeyCode.Alpha5;
			break;
		case 5:
			keyCodeForPress = KeyCode.Alpha6;
			break;
		case 6:
			keyCodeForPress = KeyCode.Alpha7;
			break;
		}
	}

	/// <summary>
	/// Flags each line tile that is among the current monster's range tiles and clears the flag on
	/// the rest. When no monster tile is set, it does nothing, so earlier flags stay as they were.
	/// </summary>
	public void ValidateTileColorAndCheckWithMonsterColor()
	{
		if (!(overedFloorTileWithMonster == null))
		{
			foreach (KeyValuePair<string, List<GameObject>> tile in tiles)
			{
				for (int index = 0; index < tiles[tile.Key].Count; index++)
				{
					if (overedFloorTileWithMonster.entityAboveNearTilesOfRange.Contains(tiles[tile.Key][index].GetComponent<FloorScript>()))
					{
						tilesColorStates[tile.Key][index] = true;
					}
					else
					{
						tilesColorStates[tile.Key][index] = false;
					}
				}
			}
		}
	}

	/// <summary>
	/// Repaints only the flagged tiles magenta, replacing the monster-range colour once that hover
	/// ends.
	/// </summary>
	public void ResetColorAfterMouseExit()
	{
		foreach (KeyValuePair<string, List<GameObject>> tile in tiles)
		{
			for (int index = 0; index < tiles[tile.Key].Count; index++)
			{
				if (tilesColorStates[tile.Key][index])
				{
					ChangeColor(tiles[tile.Key][index], color);
				}
			}
		}
	}

	/// <summary>
	/// Repaints every line tile magenta, flagged or not.
	/// </summary>
	public void ColorAfterMouseExit()
	{
		foreach (KeyValuePair<string, List<GameObject>> tile in tiles)
		{
			for (int index = 0; index < tiles[tile.Key].Count; index++)
			{
				ChangeColor(tiles[tile.Key][index], color);
			}
		}
	}

	private void Start()
	{
		// Ending the turn cancels the skill; OnDestroy removes this handler again.
		ActionBar.inst.onEndTurn += Deselect;
	}

	public void Update()
	{
		// A release of either mouse button or of the skill key, or losing the selected skill,
		// counts as a decision.
		if (Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1) || Input.GetKeyUp(keyCodeForPress) || !ActionBar.inst.HasSkillSelected())
		{
			if (firstActivation)
			{
				isClicked = true;
				CheckState();
			}
			firstActivation = true;
		}
		// On each frame in which the global monster-range tile has lost its highlight, the whole
		// line is repainted magenta.
		if (Global.isHighlightMonsterRangeCurrentTile != null && !Global.isHighlightMonsterRangeCurrentTile.wasActivatedHighlightForMonstersAttackRange)
		{
			ColorAfterMouseExit();
		}
	}

	/// <summary>
	/// Cancels the skill. It restores the player's distance from tempDistanceLeft, clears path
	/// highlights, unselects the action bar button if it holds this skill, and destroys this
	/// object, which later triggers OnDestroy.
	/// </summary>
	private void Deselect()
	{
		Global.player.chip.GetComponentInChildren<PathHighlight>().blockHighlighter = false;
		skill.targetedQuakeValidation = true;
		Global.player.distanceLeft = tempDistanceLeft;
		Global.player.gameObject.GetComponentInChildren<PathHighlight>().ClearHighlight();
		if (IsSelected())
		{
			ActionBar.inst.currentButton.isSelected = false;
		}
		if (!(base.transform.gameObject == null))
		{
			UnityEngine.Object.Destroy(base.transform.gameObject);
		}
	}

	private bool IsSelected()
	{
		ActionBarButton[] skillButtons = ActionBar.inst.skillButtons;
		foreach (ActionBarButton actionBarButton in skillButtons)
		{
			if (actionBarButton == ActionBar.inst.currentButton && actionBarButton.skill != null && actionBarButton.skill.name == skill.name)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// A clicked child tile becomes an action against the entity on that floor tile. If none is
	/// clicked, the path highlight is refreshed, and when the counter reaches allLines.Count the
	/// skill is cancelled. For example, three unclicked lines give counts 1, 2 and 3, and Deselect
	/// runs on the third. With no lines, nothing happens.
	/// </summary>
	public void CheckState()
	{
		int uncheckedCount = 0;
		for (int i = 0; i < allLines.Count; i++)
		{
			BaseEntity target = null;
			if (allLines[i].GetComponent<TargetedQuakeTileController>().isClicked)
			{
				executed = true;
				TargetedQuakeTileController tileController = allLines[i].GetComponent<TargetedQuakeTileController>();
				target = tileController.selfObj.GetComponent<EntityId>().entity;
				skill.targetedQuakeValidation = true;
				skill.createTargetedQuakeAction = true;
				skill.CreateAction(Global.player, target);
				// Unity destroys the object only after the current frame's update, so this loop
				// still finishes.
				if (!(base.transform.gameObject == null))
				{
					UnityEngine.Object.Destroy(base.transform.gameObject);
				}
				continue;
			}
			if (Global.player.inCombat)
			{
				if (Global.player.GetActionCount > 0)
				{
					Global.player.gameObject.GetComponentInChildren<PathHighlight>().UpdateHighlight();
				}
				else
				{
					Global.player.gameObject.GetComponentInChildren<PathHighlight>().ClearHighlight();
				}
			}
			uncheckedCount++;
			// A single clicked tile keeps the counter below the line count, so Deselect cannot
			// run.
			if (uncheckedCount == allLines.Count && isClicked)
			{
				Deselect();
			}
		}
	}

	public void ClearController()
	{
		if (!(base.transform.gameObject == null))
		{
			checkMonsterOver = true;
			UnityEngine.Object.Destroy(base.transform.gameObject);
		}
	}

	/// <summary>
	/// For each tile, creates a child object at its position with a 1 x 0.7 x 1 box collider and a
	/// TargetedQuakeTileController, so the tile can receive mouse events. Every child of one
	/// direction shares that whole list as lineObj, so hovering any tile recolours its entire line.
	/// </summary>
	private void SetTilesInGame(List<GameObject> arr, string name)
	{
		for (int i = 0; i < arr.Count; i++)
		{
			GameObject tileObject = new GameObject();
			allLines.Add(tileObject);
			tileObject.name = name + i;
			tileObject.transform.parent = base.transform;
			tileObject.transform.position = arr[i].transform.position;
			tileObject.AddComponent<BoxCollider>();
			tileObject.GetComponent<BoxCollider>().size = new Vector3(1f, 0.7f, 1f);
			TargetedQuakeTileController lineController = tileObject.AddComponent<TargetedQuakeTileController>();
			lineController.lineObj = arr;
			lineController.parent = this;
			lineController.selfObj = arr[i];
			// A small box at the tile centre finds a monster standing on the floor and the chip
			// highlight there; the child forwards hover events to these.
			Collider[] overlaps = Physics.OverlapBox(new Vector3(tileObject.transform.position.x, tileObject.transform.position.y, tileObject.transform.position.z), new Vector3(0.1f, 0.1f, 0.1f));
			for (int j = 0; j < overlaps.Length; j++)
			{
				if (overlaps[j].gameObject.GetComponentInChildren<FloorScript>() && overlaps[j].gameObject.GetComponentInChildren<FloorScript>().entityAbove is Monster)
				{
					lineController.containsMonster = true;
					lineController.floorScript = overlaps[j].gameObject.GetComponentInChildren<FloorScript>();
				}
				else if ((bool)overlaps[j].gameObject.GetComponentInChildren<HighlightScriptChip>())
				{
					lineController.highlightScriptChip = overlaps[j].gameObject.GetComponentInChildren<HighlightScriptChip>();
				}
			}
		}
	}

	/// <summary>
	/// Changes the colour only for tiles whose entity is revealed, and also re-enables the
	/// renderer.
	/// </summary>
	private void ChangeColor(GameObject obj, Color color)
	{
		if (obj.GetComponent<EntityId>().entity.isRevealed)
		{
			MeshRenderer meshRenderer = null;
			meshRenderer = obj.GetComponentInChildren<MeshRenderer>();
			meshRenderer.material.color = color;
			obj.GetComponentInChildren<MeshRenderer>().enabled = true;
		}
	}

	/// <summary>
	/// Runs on every destroy path. It restores the saved colours and global state, then may hand
	/// the display to another selected skill.
	/// </summary>
	public void OnDestroy()
	{
		ActionBar.inst.onEndTurn -= Deselect;
		if (!executed)
		{
			// Closed without an action: pass the saved distance to the other skills' line
			// controllers so their ranges use it.
			for (int i = 0; i < Global.player.skills.Length; i++)
			{
				if (Global.player.skills[i] != null && Global.player.skills[i].fireBreathController != null && Global.player.skills[i].fireBreathController.GetComponent<FireBreathController>() != null)
				{
					Global.player.skills[i].fireBreathController.GetComponent<FireBreathController>().tempDistanceLeft = tempDistanceLeft;
				}
				if (Global.player.skills[i] != null && Global.player.skills[i].piercingAttackController != null && Global.player.skills[i].piercingAttackController.GetComponent<PiercingAttackController>() != null)
				{
					Global.player.skills[i].piercingAttackController.GetComponent<PiercingAttackController>().tempDistanceLeft = tempDistanceLeft;
				}
			}
		}
		Global.canUseEnemyRangeHihglight = true;
		skill.targetedQuakeValidation = false;
		skill.createTargetedQuakeAction = false;
		foreach (KeyValuePair<string, List<GameObject>> tile in tiles)
		{
			for (int index = 0; index < tiles[tile.Key].Count; index++)
			{
				if (defaultTileColors[tile.Key].Count <= index)
				{
					ChangeColor(tiles[tile.Key][index], Color.white);
				}
				else
				{
					ChangeColor(tiles[tile.Key][index], defaultTileColors[tile.Key][index]);
				}
			}
		}
		// If another skill button is still selected and not locked, that skill's controller takes
		// over. Another Targeted Quake controller is left alone, while Fire Breath and Piercing
		// Attack redraw their own lines. The rest of this method is then skipped, including the
		// distance restore and the path-highlight reset.
		ActionBarButton currentButton = ActionBar.inst.currentButton;
		if (currentButton.isSelected && currentButton.skill != null && currentButton.buttonState != ButtonState.Locked)
		{
			BaseSkill selectedSkill = currentButton.skill;
			if (selectedSkill.name == "Targeted Quake" && selectedSkill.targetedQuakeController != null)
			{
				return;
			}
			if (currentButton.skill.name == "Fire Breath" && currentButton.skill.fireBreathController != null)
			{
				selectedSkill.fireBreathController.GetComponent<FireBreathController>().FillTiles();
				return;
			}
			if (currentButton.skill.name == "Piercing Attack" && currentButton.skill.piercingAttackController != null)
			{
				selectedSkill.piercingAttackController.GetComponent<PiercingAttackController>().FillTiles();
				return;
			}
		}
		// Otherwise the skill is fully closed: the distance is restored if nothing executed, and
		// the flags and colours are reset again.
		if (!executed)
		{
			Global.player.distanceLeft = tempDistanceLeft;
		}
		Global.canUseEnemyRangeHihglight = true;
		skill.targetedQuakeValidation = false;
		skill.createTargetedQuakeAction = false;
		Global.player.chip.GetComponentInChildren<PathHighlight>().blockHighlighter = false;
		foreach (KeyValuePair<string, List<GameObject>> tile2 in tiles)
		{
			for (int index2 = 0; index2 < tiles[tile2.Key].Count; index2++)
			{
				if (defaultTileColors[tile2.Key].Count <= index2)
				{
					ChangeColor(tiles[tile2.Key][index2], Color.white);
				}
				else
				{
					ChangeColor(tiles[tile2.Key][index2], defaultTileColors[tile2.Key][index2]);
				}
			}
		}
		// Replays a mouse exit and enter on the hovered monster tile, after whitening its stored
		// range colours, so its highlight is redrawn over the restored tiles.
		if (Global.isHighlightMonsterRangeCurrentTile != null)
		{
			overedFloorTileWithMonster = Global.isHighlightMonsterRangeCurrentTile;
			if (Global.isHighlightMonsterRange && overedFloorTileWithMonster.entityAboveNearTilesOfRangeColor != null)
			{
				for (int j = 0; j < overedFloorTileWithMonster.entityAboveNearTilesOfRangeColor.Length; j++)
				{
					if (overedFloorTileWithMonster.entityAboveNearTilesOfRangeColor[j] != Color.white)
					{
						overedFloorTileWithMonster.entityAboveNearTilesOfRangeColor[j] = Color.white;
					}
				}
			}
			overedFloorTileWithMonster.OnMouseExit();
			overedFloorTileWithMonster.wasActivatedHighlightForMonstersAttackRange = false;
			overedFloorTileWithMonster.OnMouseEnter();
		}
		// Finally the path highlight is cleared and enemies are highlighted again.
		Global.player.gameObject.GetComponentInChildren<PathHighlight>().ClearHighlight();
		Global.player.gameObject.GetComponentInChildren<PathHighlight>().EnemyHighlight();
	}
}
