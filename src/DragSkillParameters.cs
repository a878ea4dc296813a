/*
 * Attaches a single public buttonIndex integer to its GameObject.
 */
using UnityEngine;

public class DragSkillParameters : MonoBehaviour 
{
    public int buttonIndex;
}
