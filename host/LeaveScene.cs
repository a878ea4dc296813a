// The objects the way out of a level reaches: the achievements the level-complete window records and their platform
// (Tavern objects kept across scenes), the scene's dialogs; the Tavern's credits screen (its exit button, the scrolling
// credits as child 1), which the world map opens after level 100.
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class SceneSetup
    {
        static void LeaveObjects()
        {
            if (None<AchievementsController>()) Make("AchievementsController", null, typeof(AchievementsController));
            if (None<GalaxySDK>()) Make("GalaxySDK", null, typeof(GalaxySDK));
            MessageBoxes();   // the scene's dialogs (the pause menu's question)
        }

        static void Credits()
        {
            var go = Make("CreditScreen", null, typeof(Canvas));
            var exit = Make("ExitButton", go.transform, Btn).GetComponent<Button>();
            Make("Credits", go.transform, Txt);
            go.AddComponent<CreditScreenController>().exitButton = exit;
        }
    }
}
