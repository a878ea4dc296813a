/*
 * On start, plays the first clip in the attached Animation whose state name contains
 * "FloatingCrystals", and ignores any later matches.
 */
using UnityEngine;

public class FloatingCrystalsHandler : MonoBehaviour
{
    private void Start()
    {
        var animation = GetComponent<Animation>();
        foreach (AnimationState state in animation)
        {
            if (state.name.Contains("FloatingCrystals"))
            {
                animation.Play(state.name);
                break;
            }
        }
    }
}
