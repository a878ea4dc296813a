/*
 * Wraps a UI object whose first two child Text components serve as title and value. The title's
 * starting text is kept as a localization key, and the title is translated again each time the
 * language changes.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
public class SkillDescription  {

    public Text title;
    public Text value;
    public GameObject gameObject;
	private string key;

    public SkillDescription(GameObject obj)
    {
        gameObject = obj;
        Text[] texts = obj.GetComponentsInChildren<Text>();
        title = texts[0];
        value = texts[1];

		key = title.text;
		title.text = ScriptLocalization.Get(key);
		LocalizationManager.OnLocalizeEvent += OnLocalizationChange;
    }

	~SkillDescription()
	{
		LocalizationManager.OnLocalizeEvent -= OnLocalizationChange;
	}

	private void OnLocalizationChange()
	{
		// Unity's overloaded null check is true once the Text has been destroyed, so the handler
		// unsubscribes itself instead of writing to a dead object.
		if (title == null)
		{
			LocalizationManager.OnLocalizeEvent -= OnLocalizationChange;
			return;
		}
		title.text = ScriptLocalization.Get(key);
	}
}
