using UnityEngine;

public class BearTrapPreview : SingleItemPreview
{
	public override void PreviewObject(bool value, FloorScript floor, BaseSkill skill = null)
	{
		// Disabled before the base preview so its Update no longer runs on the preview object.
		gameObject.GetComponent<BearTrapControl>().enabled = false;
		base.PreviewObject(value, floor, skill);
	}
}
