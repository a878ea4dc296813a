/*
 * Builds one name-keyed cache of Unity Resources assets (prefabs, sprites, materials) and hands
 * them out by name. GetObject runs ResourcesLoad the first time the cache is empty. ResourcesLoad
 * runs the category loaders in a fixed order, and each adds entries under the asset's own name;
 * LoadMaterials chains the sprite and character-material loaders. Lookups turn any stored
 * Texture2D into a fresh Sprite. Separately, the tileset properties pick atlas textures from the
 * current level index in bands of ten.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using System.Collections.Generic;
using System.IO;

public static class ResourceManager
{
	/// <summary>
	/// Incremented once per entry added by the folder loaders. The four fixed materials in
	/// LoadMaterials are not counted, and nothing here resets it.
	/// </summary>
	public static int itemCount;
	/// <summary>
	/// Set true only after every loader in ResourcesLoad has returned; nothing in this class sets
	/// it back to false.
	/// </summary>
	public static bool resourcesLoaded;// check if resources already loaded on scene
	/// <summary>
	/// Keys are bare asset names shared by all categories, so two assets with the same name in
	/// different folders collide. Where a loader catches the exception, the first one added stays.
	/// </summary>
	private static Dictionary<string, Object> dictionary = new Dictionary<string, Object>(); //dictionary with unique resource items
	/// <summary>
	/// Backing cache for tileSetTexture; null means the next get reloads the atlas for the current
	/// level.
	/// </summary>
	private static Texture _tileSetTexture;

	// find object by its name, textures are returned as sprites
	public static T GetObject<T>(string name) where T : UnityEngine.Object
	{
		Object obj = null;
		// An empty cache is the only trigger for loading, so a lookup made before any explicit
		// ResourcesLoad call still finds its asset.
		if (dictionary.Count == 0)
		{
			ResourcesLoad();
		}
		try
		{
			if (dictionary.TryGetValue(name, out obj))
			{
				// Runs only on a hit; a miss leaves obj null, and the check below reports it.
				obj = CheckObjectType(obj);
			}
		}
		catch (Exception)
		{
			Debug.LogWarning(name + " object not found or corrupted");
		}

		// True when the name is missing. A found object of the wrong type passes this check and
		// only becomes null in the cast below, with no warning.
		if (obj == null)
		{
			Debug.LogWarning(name + " object not found");
		}

		return obj as T;
	}

	// convert object to another types if it's needed
	static Object CheckObjectType(Object obj)
	{
		// convert texture2D to sprite
		if (obj is Texture2D)
		{
			// A new Sprite is created on every lookup of this entry, while the cached value stays
			// a Texture2D.
			Texture2D tex = obj as Texture2D;
			string objName = obj.name;
			// The rect covers the whole texture, e.g. a 64x32 texture gives Rect(0, 0, 64, 32),
			// and pivot (0, 0) is the sprite's bottom-left corner.
			Rect rect = new Rect (0, 0, tex.width, tex.height);
			Sprite newSprite = Sprite.Create (tex, rect, new Vector2 (0, 0));
			obj = newSprite;
			// Copies the texture's name onto the sprite so callers see the name they looked up.
			obj.name = objName;
		}
    
		return obj;
	}

	public static void ResourcesLoad()
	{
		// Any existing entry counts as already loaded, so repeat calls return without reloading or
		// counting again.
		if (dictionary.Count > 0) {
			return;
		}
		dictionary.Clear();

		// Order decides collisions, because Dictionary.Add throws when a later asset reuses a
		// name. In the try-wrapped loaders the asset is logged and skipped; in loaders without a
		// try the exception leaves ResourcesLoad and the remaining loaders do not run.
		LoadActionSkills();
		LoadCharacterModels();
		LoadPlayerModels();
		LoadEquipableItems();
		LoadInteractiveEntities();
		LoadNonInteractiveEntities();
		LoadProps();
		LoadUI();
		LoadMaterials();

		// Asks Unity to unload assets that are no longer referenced, once every loader has
		// finished.
		Resources.UnloadUnusedAssets();
		resourcesLoaded = true;
	}
		
	//Load ActionSkills
	static void LoadActionSkills()
	{
		Object[] actionSkillArray = Resources.LoadAll<Object>("Prefabs/ActionSkills");

		foreach (var obj in actionSkillArray) 
		{
			try
			{
				// The cast throws for any asset that is not a GameObject, which lands in the catch
				// and skips it. What gets stored is a scene instance, not the prefab asset.
				GameObject actionSkillObj = Object.Instantiate((GameObject)obj);
				// Instantiate adds a "(Clone)" suffix to the copy's name, so the asset name is
				// restored to keep the key equal to it.
				actionSkillObj.name = obj.name;
				// Parents each instance under Global.gameItems, which must already exist when
				// loading starts.
				actionSkillObj.transform.SetParent(Global.gameItems.transform);

				dictionary.Add(actionSkillObj.name, actionSkillObj);
				itemCount++;
			}
			catch (Exception e)
			{
				Debug.LogWarning("LoadActionSkills() at ResourceManager.cs had an error: " + e.Message);
			}
		}
	}

	//Load CharacterModel
	static void LoadCharacterModels()
	{
		Object[] chModelGameObj2 = Resources.LoadAll<Object>("Prefabs/CharactersModels");

		foreach (var obj in chModelGameObj2) 
		{
			try
			{
				// Non-GameObject assets in the folder are skipped without a warning.
				if (obj is GameObject) 
				{
					dictionary.Add (obj.name, obj);
					itemCount++;
				}
			}
			catch (Exception e)
			{
				Debug.LogWarning("LoadCharacterModels() at ResourceManager.cs had an error: " + e.Message);
			}
		}
	}

	//Load PlayersModels
	static void LoadPlayerModels()
	{
		Object[] playerModels = Resources.LoadAll<Object>("Prefabs/PlayersModels");

		foreach (var obj in playerModels) 
		{
			if (obj is GameObject) 
			{
				// No try here, so a duplicate name throws out of ResourcesLoad.
				dictionary.Add (obj.name, obj);
				itemCount++;
			}

		}
	}

	//Load EquipableItems
	static void LoadEquipableItems()
	{

		GameObject[] eqItems = Resources.LoadAll<GameObject>("Prefabs/EquipableItems");

		foreach (var item in eqItems) 
		{
			// No try here either, so a duplicate name throws out of ResourcesLoad.
			dictionary.Add (item.name, item);
			itemCount++;
		}
	}

	//Load InteractiveEntities
	static void LoadInteractiveEntities()
	{
		Object[] chModelGameObj = Resources.LoadAll<Object>("Prefabs/InteractableEntyties");

		foreach (var obj in chModelGameObj) 
		{	
			try
			{
				// The "Model" tag is written onto the loaded asset itself before it is cached.
				// Unity throws if that tag is not defined, and the catch then skips the asset.
				if (obj is GameObject) 
				{
					((GameObject)obj).transform.tag = "Model";
					dictionary.Add (obj.name, obj);
					itemCount++;
				}
			}
			catch (Exception e)
			{
				Debug.LogWarning("LoadInteractiveEntities() at ResourceManager.cs had an error: " + e.Message);
			}
		}
	}

	//Load NonInteractiveEntities
	static void LoadNonInteractiveEntities()
	{
		Object[] nonInteractive = Resources.LoadAll<Object>("Prefabs/NonInteractableEntyties");

		foreach (var obj in nonInteractive) 
		{
			try
			{
				if (obj is GameObject) 
				{
					dictionary.Add(obj.name, obj);
					itemCount++;
				}
			}
			catch (Exception e)
			{
				Debug.LogWarning("LoadNonInteractiveEntities() at ResourceManager.cs had an error: " + e.Message);
			}
		}
	}

	//Load Props
	static void LoadProps()
	{
		Object[] props = Resources.LoadAll<Object>("Prefabs/Props");

		foreach (var obj in props) 
		{
			try
			{
				if (obj is GameObject) 
				{
					dictionary.Add(obj.name, obj);
					itemCount++;
				}
			}
			catch (Exception e)
			{
				Debug.LogWarning("LoadProps() at ResourceManager.cs had an error: " + e.Message);
			}
		}
	}


	//Load UI Prefabs
	static void LoadUI()
	{
		Object[] uiPrefabs = Resources.LoadAll<Object>("Prefabs/UI");
		foreach (var obj in uiPrefabs) 
		{
			try
			{
				// Unlike the other prefab loaders there is no type filter, so every asset in this
				// folder, of any type, is cached.
				dictionary.Add(obj.name, obj);
				itemCount++;
			}
			catch (Exception e)
			{
				Debug.LogWarning("LoadUI() at ResourceManager.cs had an error: " + e.Message);
			}
		}
	}

	//Load Materials
	public static void LoadMaterials()
	{
		// Each of these four materials must exist, since its name is read without a null check,
		// and none of them is added to itemCount.
		Material mat = Resources.Load<Material>("Materials/Geometry material/GeometryMaterial");
        // Clears the tileset cache so the next tileSetTexture read picks the atlas for the level
        // current at that moment.
        tileSetTexture = null;
		// This method is public with no guard, so calling it again after a load adds the same keys
		// again, and Dictionary.Add throws on the first one.
		dictionary.Add (mat.name, mat);

		mat = Resources.Load<Material>("Materials/Geometry material/GeometryMaterialFade");
		dictionary.Add (mat.name, mat);

		mat = Resources.Load<Material>("Materials/Geometry material/GeometryMaterial_Mobile");
		dictionary.Add (mat.name, mat);

		mat = Resources.Load<Material>("Materials/Geometry material/TableTexture");
		dictionary.Add (mat.name, mat);

		LoadTexturesUIMap();
		LoadActionBarSprites();
		LoadItemImagesSprites();
		LoadCharacterMaterials();
		LoadSkillImagesTextures();
		LoadElementsSprites();
	}

	//Load UI Map sprites
	static void LoadTexturesUIMap()
	{
		Object[] uiMaps= Resources.LoadAll<Object>("Textures/UI/Map");
		foreach (var obj in uiMaps) 
		{
			if (obj is Sprite) 
			{
				// Only sprites whose names contain one of these words, matched case-sensitively,
				// are cached; e.g. "MapGreen" is kept and "mapgreen" is not.
				if (obj.name.Contains ("Green") || 
					obj.name.Contains ("White") || 
					obj.name.Contains ("Grey") || 
					obj.name.Contains ("Brown") || 
					obj.name.Contains ("Violet"))
				{
					try
					{
						dictionary.Add(obj.name, obj);
						itemCount++;
					}
					catch (Exception e)
					{
						Debug.LogWarning("LoadTexturesUIMap() at ResourceManager.cs had an error: " + e.Message);
					}
				}
			}
		}
	}

	//Load Action Bar Sprites
	static void LoadActionBarSprites()
	{
		Object[] barSpr = Resources.LoadAll<Object>("Sprites/ActionBar");

		foreach (var obj in barSpr) 
		{
			if (obj is Sprite) 
			{
				try
				{
					dictionary.Add(obj.name, obj);
					itemCount++;
				}
				catch (Exception e)
				{
					Debug.LogWarning("LoadActionBarSprites() at ResourceManager.cs had an error: " + e.Message);
				}
			}
		}
	}

	//Load Item Images Sprites
	static void LoadItemImagesSprites()
	{
		// Loading as Sprite directly needs no type filter; a duplicate name throws with no catch.
		Sprite[] itemSpr = Resources.LoadAll<Sprite>("Sprites/ItemImages");

		foreach (var item in itemSpr) 
		{
			dictionary.Add (item.name, item);
			itemCount++;
		}
	}

	//Load Character Material to memory
	static void LoadCharacterMaterials()
	{
		Object[] mats = Resources.LoadAll<Object>("Materials/Character material");

		foreach (Material mat in mats) 
		{
			try
			{
				// Each material is cloned so changes to the cached copy do not alter the asset.
				// The name is reset to drop the "(Clone)" suffix.
				Material newMat = Object.Instantiate(mat);
				newMat.name = mat.name;
				dictionary.Add (newMat.name, newMat);
				itemCount++;
			}
			catch (Exception e)
			{
				Debug.LogWarning("LoadCharacterMaterials() at ResourceManager.cs had an error: " + e.Message);
			}
		}
	}

	//Load Skill Images Textures
	static void LoadSkillImagesTextures()
	{
		// A duplicate sprite name here throws with no catch.
		Sprite[] skillImagesSprites = Resources.LoadAll<Sprite>("Textures/SkillImages");

		foreach (var tex in skillImagesSprites) 
		{
			dictionary.Add (tex.name, tex);
			itemCount++;
		}
	}

	//Load Elements Sprites
	static void LoadElementsSprites()
	{
		// Only Sprite assets from this folder are cached; anything else is skipped silently.
		Object[] elementsSpr= Resources.LoadAll<Object>("Sprites/Elements");
		foreach (var obj in elementsSpr) 
		{
			if (obj is Sprite) 
			{
				try
				{
					dictionary.Add(obj.name, obj);
					itemCount++;
				}
				catch (Exception e)
				{
					Debug.LogWarning("LoadElementsSprites() at ResourceManager.cs had an error: " + e.Message);
				}
			}
		}
	}

	public static Texture[] textures
	{
		get
		{
            // Integer division groups levels in tens, e.g. level 15 gives 14 / 10 = 1, the second
            // TileSetType member, while levels 1 to 10 give 0.
            TileSetType type = (TileSetType)((Global.GetCurrentLevelIndex - 1) / 10);
            // The folder name is the enum value's ToString, and nothing is cached, so each read
            // loads again.
            return Resources.LoadAll<Texture>("Textures/Atlases/" + type);
		}
	}

	public static Texture tileSetTexture
    {
        get
        {
            // Loaded once and reused until the setter or LoadMaterials puts null back.
            if (_tileSetTexture == null)
            {
                // Same banding as textures: level 25 gives index 24, which is below 30 and selects
                // the lava atlas, while level 0 (index -1) and level 1 (index 0) both take the
                // default atlas.
                int levelIndex = Global.GetCurrentLevelIndex - 1;
                if (levelIndex < 10)
                {
                     _tileSetTexture = Resources.Load<Texture>("Textures/Atlases/DefaultTileSet");
                }
                else if (levelIndex < 20)
                {
                    _tileSetTexture = Resources.Load<Texture>("Textures/Atlases/SnowTileSet");
                }
                else if (levelIndex < 30)
                {
                    _tileSetTexture = Resources.Load<Texture>("Textures/Atlases/LavaTileset");
                }
                else if (levelIndex < 40)
                {
                    _tileSetTexture = Resources.Load<Texture>("Textures/Atlases/SandTileset");
                }
                else if (levelIndex < 50)
                {
                    _tileSetTexture = Resources.Load<Texture>("Textures/Atlases/NetherworldTileSet");
                }
                else if (levelIndex < 60)
                {
                    _tileSetTexture = Resources.Load<Texture>("Textures/Atlases/SwampTileSet");
                }
                else if (levelIndex < 70)
                {
                    _tileSetTexture = Resources.Load<Texture>("Textures/Atlases/MinesTileSet");
                }
                else if (levelIndex < 80)
                {
                    _tileSetTexture = Resources.Load<Texture>("Textures/Atlases/JungleTileSet");
                }
                else if (levelIndex < 90)
                {
                    _tileSetTexture = Resources.Load<Texture>("Textures/Atlases/MagicTileSet");
                }
                else
                {
                    // Every index from 90 up uses this atlas.
                    _tileSetTexture = Resources.Load<Texture>("Textures/Atlases/GemsTileSet");
                }
            }
            return _tileSetTexture;
        }

        set { _tileSetTexture = value; }
    }
}
