using UnityEngine;
using UnityEngine.UI;
using LegionBehaviorsEnums;

/// <summary>
/// This class has no members, so attaching it adds no behaviour.
/// </summary>
public class CharacterStats : MonoBehaviour {
}
