// The objects the way out of a level reaches: the achievements the level-complete window records and their platform
// (Tavern objects kept across scenes) and, for a game brought to the dungeon without the Tavern, the Tavern's kept world
// map as the Tavern holds it (its Canvas, regions and cloud clips) and its kept trade and repair windows, which the
// return to the Tavern shows and refreshes; the Tavern's credits screen (its exit
// button, the scrolling credits as child 1), which the world map opens after level 100.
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
            var map = GameObject.Find("WorldMap");
            if (map == null || map.transform.Find("MapBase") != null) return;   // the Tavern's
            var camera = GameObject.Find("UserInterfaceCamera").GetComponent<Camera>();
            TradeWindow(camera);
            RepairWindow(camera);
            if (map.GetComponent<Canvas>() == null) map.AddComponent<Canvas>();
            MapBase(map.transform);
            var clouds = map.GetComponent<Animation>();
            for (int i = 1; i <= 10; i++) clouds.AddClip(new AnimationClip { name = "CloudAnimation" + i }, "CloudAnimation" + i);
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
