/*
 * Contract for the nameplate view: it receives its controller, is set up with rank, parent, stats
 * and sprites, then updated and toggled.
 */
using UnityEngine;

public interface INameplateUI
{
	void GetReferences(INameplateController controller);
	void SetUp(int rank, Transform parent, float health, float mana, int level, Sprite[] sprites, bool enable, Vector3 cameraAngle, Character character);
	void UpdateNameplate(float health, float mana, int level, Sprite[] sprites, bool enable, Vector3 cameraAngle);
	void SetState(bool value);
}
