/*
 * Serializable record of one level's reveal and completion state, its event and its player list.
 * The players list is deduplicated on every read, and capturedPlayers cross-checks it against the
 * initial save.
 */
using System.Collections.Generic;

public class GameLevel
{
    public int levelIndex;

	[FullSerializer.fsProperty("Level reveal state")]
	public bool isRevealed;

	[FullSerializer.fsProperty("Level complete state")]
	public bool isCompleted;

	[FullSerializer.fsProperty("Players")]
	private List<CharactersEnums> _players;
	[FullSerializer.fsProperty("Level event")]
	public BaseEvent dungeonEvent;

	[FullSerializer.fsIgnore]
	public List<SkillItem> lootedSkills = new List<SkillItem>();

	public GameLevel(int levelIndex)
    {
        this.levelIndex = levelIndex;
    }
    public List<CharactersEnums> players
	{
		get
		{
			if (_players == null)
			{
				_players = new List<CharactersEnums>();
			}
			else
			{//Отчистка от дубликатов
				// On any match, entry j is removed and i resets to -1 so the scan restarts at 0.
				// Empty entries go only when another entry exists: for example, [A, Empty, A]
				// loses Empty, then the second A, leaving [A].
				for (int i = 0; i < _players.Count; i++)
					for (int j = 0; j < _players.Count; j++)
						if (i != j)
							if (_players[i] == _players[j] || _players[j] == CharactersEnums.Empty)
							{
								_players.RemoveAt(j);
								i = -1;
								break;
							}
			}
			return _players;
		}
		set
		{
			_players = value;
		}
	}

	public CharactersEnums[] capturedPlayers
	{
		get
		{
			var containers = SaveManager.inst.initialSave.players.ToArray();

			var numbers = new List<CharactersEnums>();

			for (int i = 0; i < containers.Length; i++)
			{
				if (containers[i].characterStatus.Contains(CharacterStatus.Captured))
				{
					if (containers[i].characterEnum.EqualsArrayElement(this.players.ToArray()))
					{
						numbers.Add(containers[i].characterEnum);
					}
				}
			}

			return numbers.ToArray();
		}
	}
}
