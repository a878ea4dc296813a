/*
 * Drives the legacy forge screen. The constructor fills the view's character buttons from the
 * initial save, and UpdateCharacter works out forging costs and pushes a data array to the view.
 * SwitchCharacter and ForgeStat both end by calling UpdateCharacter, so each change is followed by
 * a view refresh. Captured characters are refused by CheckCharacter and SwitchCharacter and are
 * sent as not clickable. One forged point costs one legacy gem plus points*55 + points²/2 gold,
 * and UpdateCharacter and ForgeStat use the same formula.
 */
using System.Linq;

public class LegacyForgeUIController : ILegacyForgeUIController {
    private ILegacyForgeUI view;
    private TavernCharacters _tavernCharacters;

    /// <summary>
    /// Looked up in the scene on first read and cached; the setter lets a caller supply it instead.
    /// </summary>
    public TavernCharacters tavernCharacters {
        get {
            if (_tavernCharacters == null) {
                _tavernCharacters = UnityEngine.Object.FindObjectOfType<TavernCharacters>();
            }
            return _tavernCharacters;
        }
        set { _tavernCharacters = value; }
    }

    public LegacyForgeUIController(ILegacyForgeUI view) {
        this.view = view;
        // Both arrays line up with players by index, and levels reads _legacyStats at that same
        // index, so that list must be at least as long as players whenever it is present.
        string[] names = new string[SaveManager.inst.initialSave.players.Count];
        string[] levels = new string[SaveManager.inst.initialSave.players.Count];

        for (int i = 0; i < names.Length; i++) {
            names[i] = SaveManager.inst.initialSave.players[i].characterEnum.ToString();

            if (SaveManager.inst.initialSave._legacyStats != null) {
                levels[i] = SaveManager.inst.initialSave._legacyStats[i].totalLegacyPoint.ToString();

            }
            else {
                levels[i] = "0";
            }
        }

        view.SetButtons(names, levels);
    }

    /// <summary>
    /// Returns false only when a player with this name is captured; a name that matches no player
    /// returns true.
    /// </summary>
    public bool CheckCharacter(string name) {
        for (int i = 0; i < SaveManager.inst.initialSave.players.Count; i++) {
            if (name == SaveManager.inst.initialSave.players[i].characterEnum.ToString()) {
                if (SaveManager.inst.initialSave.players[i].characterStatus.Contains(CharacterStatus.Captured)) {
                    return false;
                }
            }
        }
        return true;
    }

    public bool CheckCurrentCharacter(string name) {
        return tavernCharacters.chip[tavernCharacters.selectedCharacterIndex].name == name;
    }

    /// <summary>
    /// Choosing the character that is already selected does nothing. A captured match stops before
    /// any change, while no match still goes on to the chip search.
    /// </summary>
    public void SwitchCharacter(string name) {
        if (name != SaveManager.inst.initialSave.selectedPlayer.ToString()) {
            for (int i = 0; i < SaveManager.inst.initialSave.players.Count; i++) {
                if (name == SaveManager.inst.initialSave.players[i].characterEnum.ToString()) {
                    if (SaveManager.inst.initialSave.players[i].characterStatus.Contains(CharacterStatus.Captured)) {
                        return;
                    }
                    else {
                        break;
                    }
                }
            }
            // Chips are matched by name against the enum text.
            for (int j = 0; j < tavernCharacters.chip.Length; j++) {
                if (tavernCharacters.chip[j].name == name) {
                    tavernCharacters.SelectCharacter(j, false);
                    break;
                }
            }
            UpdateCharacter(Global.player);
        }
    }

    public void UpdateCharacter(Player player) {
        //stat cost calculation
        int statamount = 0;
        int legacyGemsAmount = player.GetLegacyGemCount();
        int goldAmount = player.goldValue;
        int initialTotalPoints = 0;
        if (SaveManager.inst.initialSave.legacyStats != null) {
            initialTotalPoints = SaveManager.inst.initialSave.legacyStats.totalLegacyPoint;
        }

        // Cost of the next point. With 4 points: 4*55 + 16/2 = 228.
        int cost = (initialTotalPoints * 55) + ((int)UnityEngine.Mathf.Pow(initialTotalPoints, 2) / 2);
        int spentGold = 0;
        // Counts how many points the gold and gems could buy in a row, each at the next, rising
        // cost. With 4 points, 3 gems and 500 gold: 228 is affordable and leaves 272, but 5 points
        // cost 275 + 12 = 287, so statamount is 1.
        for (int i = 0; i < legacyGemsAmount; i++) {
            int totalPoints = initialTotalPoints + i;
            int nextCost = (totalPoints * 55) + ((int)UnityEngine.Mathf.Pow(totalPoints, 2) / 2);
            if (legacyGemsAmount - i > 0 && goldAmount - spentGold >= nextCost) {
                statamount++;
                spentGold += nextCost;
            }
            else {
                break;
            }
        }
        // True unless that player is captured. These flags go to SetData in the order type, gold,
        // gems, cost, affordable count, current points, flags.
        bool[] clickButtonsCheck = new bool[SaveManager.inst.initialSave.players.Count];
        for (int i = 0; i < clickButtonsCheck.Length; i++) {
            clickButtonsCheck[i] = !SaveManager.inst.initialSave.players[i].characterStatus.Contains(CharacterStatus.Captured);
        }

        //setting data
        view.SetData(new object[] { player.type.ToString(), goldAmount.ToString("##,##0"), legacyGemsAmount, cost.ToString("##,##0"), statamount, initialTotalPoints, clickButtonsCheck });

        //setting class stats
        int index = 0;
        // Falls back to index 0 when no saved player has this name.
        for (int i = 0; i < SaveManager.inst.initialSave.players.Count; i++) {
            if (SaveManager.inst.initialSave.players[i].name == player.name) {
                index = i;
                break;
            }
        }
        view.GetData(player.name, index);
    }

    public void ForgeStat() {
        Player player = Global.player;

        int totalStats = 0;
        try {
            // Read before any change, so a missing record stops the whole forge.
            totalStats = SaveManager.inst.initialSave.legacyStats.totalLegacyPoint;
        }
        catch (System.Exception) {
            // No legacy record for this hero: nothing is taken, as no point could be stored.
            return;
        }

        // Takes one gem from the first LegacyGem stack in inventory index 1 and clears the slot
        // when that stack reaches zero.
        for (int i = 0; i < player.inventory[1].items.Length; i++) {
            if (player.inventory[1].items[i].item != null && player.inventory[1].items[i].item is LegacyGem) {
                ((LegacyGem)player.inventory[1].items[i].item).itemsInStack -= 1;
                if (((LegacyGem)player.inventory[1].items[i].item).itemsInStack == 0) {
                    player.inventory[1].items[i].item = null;
                }
                break;
            }
        }
        // Charged at the current point total, which matches the cost UpdateCharacter displayed.
        player.goldValue -= (totalStats * 55) + ((int)UnityEngine.Mathf.Pow(totalStats, 2) / 2);

        SaveManager.inst.initialSave.legacyStats.availableLegacyPoints += 1;
        AchievementsController.inst.LegacyStatsForged();

        // Saved before the refresh, so the spent gem and gold and the new point are stored.
        SaveManager.inst.SaveGame(0f);
        UpdateCharacter(player);
    }
}
