// The action bar's side buttons as the scene joins them to the bar's handlers (Options, Achivements, Pause), and the
// windows two of them open in a dungeon: the old options window (host/HubScene.cs) and the achievements window, a
// Canvas with its exit button, which the dungeon's UiController also closes on Escape (the Tavern's title menu has one
// of its own, host/SceneSetup.cs).
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class SceneSetup
    {
        static void SideButtonCalls(Transform side)
        {
            var bar = side.parent;
            side.Find("Options").GetComponent<Button>().onClick.AddListener(() => bar.GetComponent<global::ActionBar>().Options());
            side.Find("Achivements").GetComponent<Button>().onClick.AddListener(() => bar.GetComponent<global::ActionBar>().Achivements());
            side.Find("Pause").GetComponent<Button>().onClick.AddListener(() => bar.GetComponent<global::ActionBar>().Pause());
        }

        static void BarWindows()
        {
            OldOptions();
            UnityEngine.Object.FindObjectOfType<UiController>().achievements = AchievementsWindow();
        }

        /// <summary>The achievements window (a level's, and the title menu's in the Tavern): a Canvas with its exit button.</summary>
        static GameObject AchievementsWindow()
        {
            var go = Make("Achievements", null, typeof(Canvas));
            var achievements = go.AddComponent<Achievements>();
            Make("ExitButton", go.transform, Btn).GetComponent<Button>().onClick.AddListener(achievements.Exit);
            return go;
        }
    }
}
