// The objects the hero screen (Inventory.OpenWindow) reaches in the Tavern: the bag the hero clicks to open it (a
// HighlightScriptTavern answering through the TavernScreens, on the InventoryBag the tutorial points at) and the hero's
// speech bubble, which the window hides on opening (its Bubble and Text, found by name). Each made only where missing.
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class SceneSetup
    {
        static void HeroObjects()
        {
            var bag = GameObject.Find("InventoryBag");
            if (bag == null) bag = Make("InventoryBag", null);
            if (bag.GetComponent<HighlightScriptTavern>() == null)
            {
                var h = bag.AddComponent<HighlightScriptTavern>();
                h.screens = UnityEngine.Object.FindObjectOfType<global::TavernScreens>();
                h.screenType = ActiveScreenType.Inventory;
                h.isInteractableScreen = true;
            }
            SpeechBubbleObject();
        }

        // The hero's speech bubble, which the hero window hides on opening: its Bubble and Text, found by name, the Text with
        // the ContentSizeFitter that sizes the bubble to its message; its canvas is seen by the UserInterfaceCamera, which places it.
        static void SpeechBubbleObject()
        {
            if (!None<SpeechBubble>()) return;
            var t = Make("SpeechBubble", null, typeof(Canvas)).transform;
            t.GetComponent<Canvas>().worldCamera = GameObject.Find("UserInterfaceCamera").GetComponent<Camera>();
            var fitter = Make("Text", Make("Bubble", t, typeof(RectTransform), typeof(Image), typeof(HideSpeechBubble)).transform, typeof(Text), typeof(ContentSizeFitter)).GetComponent<ContentSizeFitter>();
            fitter.horizontalFit = fitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
            t.gameObject.AddComponent<SpeechBubble>();
        }
    }
}
