// The Tavern's objects for entering a level from the world map: the world map's cloud clips (one per region, played as
// it is revealed), the objective screen and the region intro player, each found through its singleton. The loading
// screen (DungeonTransition) is the prefab Prefabs/UI/DungeonTransition.
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class SceneSetup
    {
        static void WorldMapEntry(Transform map)
        {
            var clouds = map.GetComponent<Animation>();
            for (int i = 1; i <= 10; i++) clouds.AddClip(new AnimationClip { name = "CloudAnimation" + i }, "CloudAnimation" + i);

            // The objective screen: its Canvas, the Background it finds by name, its exit and go buttons.
            var objective = Make("ObjectiveScreen", null, typeof(Canvas));
            Make("Background", objective.transform, Img);
            Kids(objective.transform, Btn, "ExitButton", "GoButton");
            objective.AddComponent<ObjectiveScreen>();

            // The region intro: a Canvas with the RawImage the movie plays in.
            var intro = Make("TilesetIntro", null, typeof(Canvas));
            Make("IntroImage", intro.transform, typeof(RawImage));
            intro.AddComponent<TilesetIntroLoader>();
        }
    }
}
