// The objects a game brings from the Tavern that the dungeon's items, skills and loot reach: the skill book (skills
// learned from shrines, the experience of a cast), the speech bubble and the loot window (its window, child 0, with the cells of its Grid
// and its TakeAllBtn and ExitBtn). Each is made only when there is none yet.
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class SceneSetup
    {
        static void PlayBObjects()
        {
            if (None<global::SkillBook>()) SkillBook();
            if (None<ToolTip>()) HoverToolTip();   // the hover tooltip the hero window hides on opening
            SpeechBubbleObject();   // host/HeroScene.cs
            if (None<LootContainer>())
            {
                var t = Make("LootContainer", null, typeof(Canvas)).transform;
                var window = Make("Window", t).transform;
                foreach (var cell in Row(Make("Grid", window).transform, "Cell", 12, Img)) AddCellParts(cell);
                Kids(window, Btn, "TakeAllBtn", "ExitBtn");
                t.gameObject.AddComponent<LootContainer>();
            }
        }
    }
}
