/*
 * Runs the level objective window as a singleton that survives scene loads. Awake keeps the newest
 * copy, destroys copies that already ran Awake, wires the buttons by name and starts the window
 * hidden. OpenWindow prepares the chosen level's dungeon event and player, then LoadLevel spawns
 * the dungeon transition with the current objective.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using I2.Loc;

public class ObjectiveScreen : MonoBehaviour
{
	private static ObjectiveScreen _instance;
	public static ObjectiveScreen inst
	{
		get
		{
			if (_instance == null) 
			{
				_instance  = FindObjectOfType<ObjectiveScreen>();
				DontDestroyOnLoad(_instance.gameObject);
			}
			return _instance;
		}
	}

	private GameObject background;
	public bool wasActivated;
	
	
	
	public void Awake()
	{
		if (_instance == null)
		{
			_instance = this;
			DontDestroyOnLoad(this);
		}
		else
		{
			// Every copy that already ran Awake, the previous instance included, is destroyed; the
			// others, this one among them, are kept, and the last one found becomes the instance.
			var gameObjects = FindObjectsOfType<ObjectiveScreen>();
			for(int i = 0; i < gameObjects.Length; i++)
			{
				if(gameObjects[i].wasActivated)
				{
					Destroy(gameObjects[i].gameObject);
					continue;
				}
				
				DontDestroyOnLoad(gameObjects[i].gameObject);
				_instance = gameObjects[i];
			}
		}
		
		wasActivated = true;
		var buttons = gameObject.GetComponentsInChildren<Button>();
		for (int i = 0; i < buttons.Length; i++) 
		{
			if(buttons[i].name == "ExitButton")
				buttons[i].onClick.AddListener(() => 
				       {
						gameObject.SetActive(false);
						});
			else if(buttons[i].name == "GoButton")
				buttons[i].onClick.AddListener(LoadLevel);

			buttons[i].onClick.AddListener(() => 
			       {
					Global.uiSound.ButtonClick();
			});

		}
		background = gameObject.GetComponentsInChildren<Transform>().GetTransform("Background").gameObject;
		// Hidden first, then its Canvas is enabled, so it is ready to show when reactivated.
		gameObject.SetActive(false);
		gameObject.GetComponent<Canvas>().enabled = true;
	}
	
	public void OpenWindow(int levelIndex)
	{

		// Does nothing while the saved player data's characterStatus contains Captured.
		if(SaveManager.inst.initialSave.GetPlayerData.characterStatus.Contains(CharacterStatus.Captured))
			return;

		// levelIndex is 1-based: level 1 uses gameLevels[0].
		Global.GetCurrentLevelIndex = levelIndex;
		Global.gameLevels[levelIndex - 1].dungeonEvent = Global.dungeonEvent = new EventGenerator().dungeonEvent;
		Global.gameLevels[levelIndex - 1].players.Add(SaveManager.inst.initialSave.selectedPlayer);
		WorldMap.inst.UpdateCharacter(SaveManager.inst.initialSave.selectedPlayer, levelIndex - 1);
		ActionBar.inst.UpdateActionBar();
		LoadLevel();
	}
	
	private void LoadLevel()
	{
		var temp = (GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/UI/DungeonTransition")) as GameObject).GetComponent<IDungeonTransition>();
		temp.SetObjective(Global.dungeonEvent.currentCondition.condition);
		gameObject.SetActive(false);
	}
}
