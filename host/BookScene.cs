// The Tavern's objects that the skill book, the monster book and the achievements look up: the drag icon, the parts of
// the book's list the scene held (frame images, the calls of the tab and item toggles), the tavern's book and monster
// book stand (each opening its screen through TavernScreens), the hover tooltip, and the achievement and Galaxy singletons. Singletons and named objects are made only when there is
// none yet, so other builders may make them too.
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class SceneSetup
    {
        static void BookParts()
        {
            if (None<DragableObject>()) Make("DragableObject", null, typeof(Image), typeof(Canvas), typeof(DragableObject));
            if (None<AchievementsController>()) Make("AchievementsController", null, typeof(AchievementsController));
            if (None<GalaxySDK>()) Make("GalaxySDK", null, typeof(GalaxySDK));
            if (None<ToolTip>()) HoverToolTip();
            BookLists();
            // The interface camera is orthographic: a drag icon follows the mouse through it at its own depth.
            GameObject.Find("UserInterfaceCamera").GetComponent<Camera>().orthographic = true;
            if (None<TavernScreens>()) Make("TavernScreens", null, typeof(TavernScreens));
            OpensScreen("SkillsBook", ActiveScreenType.SkillsBook);
            OpensScreen("MonsterBookStand", ActiveScreenType.Monstropedia);
        }

        // The book's list items and tabs, each set in its toggle group (the items' group is each tab's child group): an
        // item's learned part holds its frame image, a selected item shows its skill, a selected tab its element.
        static void BookLists()
        {
            var book = GameObject.Find("SkillBook").transform.Find("SkillBookImage");
            Make("Requirements", book.Find("SkillInfo"), Txt);   // the skill's item requirements line
            var items = book.Find("ListOfSkills/Skills");
            var frame = Resources.Load<Sprite>("Sprites/SkillBook/Skill base");
            var itemGroup = items.gameObject.AddComponent<ToggleGroup>();
            for (int i = 0; i < items.childCount; i++)
            {
                int k = i;
                var item = items.GetChild(i);
                Make("ActiveSkillBase", item.Find("Active"), Img).GetComponent<Image>().sprite = frame;
                var toggle = item.GetComponent<Toggle>();
                toggle.group = itemGroup;
                toggle.onValueChanged.AddListener(on => { if (on) global::SkillBook.inst.SkillSelect(k); });
            }
            var tabGroup = book.gameObject.AddComponent<ToggleGroup>();
            var tabs = new[] { "Physical Tab", "Air Tab", "Nature Tab", "Fire Tab", "Void Tab", "Water Tab" };
            for (int i = 0; i < tabs.Length; i++)
            {
                int k = i;
                var tab = book.Find(tabs[i]);
                tab.GetComponent<MyToggleButton>().childGroup = itemGroup;
                tab.GetComponent<Toggle>().group = tabGroup;
                tab.GetComponent<Toggle>().onValueChanged.AddListener(on => { if (on) global::SkillBook.inst.ChangeElementTab(k); });
            }
        }

        /// <summary>The tavern object (found by name, else made) that opens a screen when clicked.</summary>
        static void OpensScreen(string name, ActiveScreenType type)
        {
            var go = GameObject.Find(name) ?? Make(name, null);
            var h = go.GetComponent<HighlightScriptTavern>() ?? go.AddComponent<HighlightScriptTavern>();
            h.screens = UnityEngine.Object.FindObjectOfType<TavernScreens>();
            h.screenType = type;
            h.isInteractableScreen = true;
        }

        // The hover tooltip of the tavern's objects and the book's icons: the box with the border image, the two fitted
        // texts, the mask, the divider and the position holder it finds by name.
        static void HoverToolTip()
        {
            var go = Make("ToolTip", null, typeof(RectTransform), typeof(Canvas));
            var box = Make("Tooltip", go.transform, typeof(RectTransform)).transform;
            Make("GameToolTipBorder", box, typeof(RectTransform), typeof(Image));
            foreach (var name in new[] { "GameToolTipText", "GameToolTipTitelText" }) Make(name, box, typeof(RectTransform), typeof(Text), typeof(ContentSizeFitter));
            foreach (var name in new[] { "TextureMask", "TooltipPositionHolder", "DynamicDividerMask" }) Make(name, box, typeof(RectTransform));
            go.AddComponent<ToolTip>();
        }
    }
}
