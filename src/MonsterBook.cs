/// <summary>
/// Keeps a static book of monsters in five location categories, each a list of Character slots
/// where null marks an empty slot, and converts it to a parallel list of character types and back
/// from a saved one. monsters points at the five category lists, so InitialMonsterBook must run
/// before any indexing and must be redone whenever those lists are replaced.
/// </summary>
internal class MonsterBook {
    public static System.Collections.Generic.List<Character> categoryFields = new System.Collections.Generic.List<Character>();
    public static System.Collections.Generic.List<Character> categoryDesert = new System.Collections.Generic.List<Character>();
    public static System.Collections.Generic.List<Character> categoryShrooms = new System.Collections.Generic.List<Character>();
    public static System.Collections.Generic.List<Character> categoryLava = new System.Collections.Generic.List<Character>();
    public static System.Collections.Generic.List<Character> categoryIce = new System.Collections.Generic.List<Character>();

    /// <summary>
    /// Index i is the i-th list InitialMonsterBook adds: 0 is categoryFields, 4 is categoryIce.
    /// </summary>
    public static System.Collections.Generic.List<System.Collections.Generic.List<Character>> monsters = new System.Collections.Generic.List<System.Collections.Generic.List<Character>>();
    public static System.Collections.Generic.List<System.Collections.Generic.List<CharactersEnums>> monstersTypes = new System.Collections.Generic.List<System.Collections.Generic.List<CharactersEnums>>();

    /// <summary>
    /// Flattens every category into a new list, skipping null slots, so callers get only filled
    /// entries in category order.
    /// </summary>
    public static System.Collections.Generic.List<Character> GetMonsterList
    {
        get
        {
            MonsterBook.InitialMonsterBook();
            System.Collections.Generic.List<Character> list = new System.Collections.Generic.List<Character>();
            int i = 0;
            while (i < MonsterBook.monsters.Count)
            {
                foreach (Character current in MonsterBook.monsters[i])
                {
                    if (current != null)
                    {
                        list.Add(current);
                    }
                }
                i++;
            }
            return list;
        }
    }

    public static void InitialMonsterBook()
	{
		// Runs only while empty; repeated calls would otherwise append duplicate category
		// references.
		if (MonsterBook.monsters.Count == 0)
		{
			MonsterBook.monsters.Add(MonsterBook.categoryFields);
			MonsterBook.monsters.Add(MonsterBook.categoryDesert);
			MonsterBook.monsters.Add(MonsterBook.categoryShrooms);
			MonsterBook.monsters.Add(MonsterBook.categoryLava);
			MonsterBook.monsters.Add(MonsterBook.categoryIce);
		}
	}

	public static void AddMonster(Character monster)
	{
		MonsterBook.InitialMonsterBook();
		for (int i = 0; i < MonsterBook.monsters.Count; i++)
		{
			// locationType is one more than the list index: 3 maps to i = 2, categoryShrooms;
			// values outside 1 to 5 match no category and store nothing.
			if ((int)monster.locationType == i + 1)
			{
				// Only a null slot is filled; with none, the monster is dropped, as the list is
				// never appended to.
				for (int j = 0; j < MonsterBook.monsters[i].Count; j++)
				{
					if (MonsterBook.monsters[i][j] == null)
					{
						MonsterBook.monsters[i][j] = monster;
						return;
					}
				}
			}
		}
	}

	public static System.Collections.Generic.List<System.Collections.Generic.List<CharactersEnums>> GetMonstersTypes()
    {
        // Creates one type list per category the first time, matching the five lists in monsters.
        if (MonsterBook.monstersTypes.Count == 0)
        {
            MonsterBook.monstersTypes.Add(new System.Collections.Generic.List<CharactersEnums>());
            MonsterBook.monstersTypes.Add(new System.Collections.Generic.List<CharactersEnums>());
            MonsterBook.monstersTypes.Add(new System.Collections.Generic.List<CharactersEnums>());
            MonsterBook.monstersTypes.Add(new System.Collections.Generic.List<CharactersEnums>());
            MonsterBook.monstersTypes.Add(new System.Collections.Generic.List<CharactersEnums>());
        }
        for (int i = 0; i < MonsterBook.monsters.Count; i++)
        {
            for (int j = 0; j < MonsterBook.monsters[i].Count; j++)
            {
                if (MonsterBook.monsters[i][j] != null)
                {
                    // Pads with default values up to index j so types keep their slot positions: a
                    // monster only at j = 2 yields [default, default, type]. Null slots become
                    // default entries rather than being skipped.
                    while (MonsterBook.monstersTypes[i].Count <= j)
                    {
                        MonsterBook.monstersTypes[i].Add(default(CharactersEnums));
                    }
                    MonsterBook.monstersTypes[i][j] = MonsterBook.monsters[i][j].type;
                }
            }
        }
        return MonsterBook.monstersTypes;
    }

    public static void SetMonstersFromSave()
    {
        // Saved types replace the current lists; a missing save value becomes an empty book.
        MonsterBook.monstersTypes = SaveManager.inst.initialSave.monstersTypes;
        if (MonsterBook.monstersTypes == null)
        {
            MonsterBook.monstersTypes = new System.Collections.Generic.List<System.Collections.Generic.List<CharactersEnums>>();
        }
        // Fresh category lists are created, so monsters is cleared and rebuilt below to point at
        // them instead of the old ones.
        MonsterBook.categoryFields = new System.Collections.Generic.List<Character>();
        MonsterBook.categoryDesert = new System.Collections.Generic.List<Character>();
        MonsterBook.categoryShrooms = new System.Collections.Generic.List<Character>();
        MonsterBook.categoryLava = new System.Collections.Generic.List<Character>();
        MonsterBook.categoryIce = new System.Collections.Generic.List<Character>();
        MonsterBook.monsters.Clear();
        MonsterBook.InitialMonsterBook();
        for (int i = 0; i < MonsterBook.monstersTypes.Count; i++)
        {
            for (int j = 0; j < MonsterBook.monstersTypes[i].Count; j++)
            {
                // Each category list starts empty and gets one entry per saved type, so
                // monsters[i][j] is the character just built for monstersTypes[i][j].
                MonsterBook.monsters[i].Add(Character.Factory.Build(MonsterBook.monstersTypes[i][j], null, false));
                // The null check covers a Build that returns no character; otherwise the built
                // object's GameObject is destroyed while its Character reference stays in the
                // book.
                if (MonsterBook.monsters[i][j] != null)
                {
                    UnityEngine.Object.Destroy(MonsterBook.monsters[i][j].gameObject);
                }
            }
        }
    }
}
