/*
 * Slides the book to z -2.5 over one second when it starts. It opens or closes by rotating the two
 * cover elements in turn, each for half a second with easing.
 */
using UnityEngine;
using System.Collections;

public class AnimateInventoryBook : MonoBehaviour
{
    public GameObject element1;
    public GameObject element3;
    void Start()
    {
        LeanTween.moveZ(gameObject, -2.5f, 1f).setEase(LeanTweenType.easeInOutQuad);
    }

    public void OpenBook()
    {
        StartCoroutine(OpenBookAnimation());
    }

    public void CloseBook()
    {
        StartCoroutine(CloseBookAnimation());
    }

    IEnumerator OpenBookAnimation()
    {
        LeanTween.rotateLocal(element1, new Vector3(0, -180, 0), .5f).setEase(LeanTweenType.easeInOutQuad);
        // The second rotation starts 0.15 s after the first, so the two overlap rather than run
        // back to back.
        yield return new WaitForSeconds(.15f);
        LeanTween.rotateLocal(element3, new Vector3(0, -180, 0), .5f).setEase(LeanTweenType.easeInOutQuad);
        yield return null;
    }

    IEnumerator CloseBookAnimation()
    {
        // Closing runs in reverse order and targets -0.25 and 3 degrees, not zero.
        LeanTween.rotateLocal(element3, new Vector3(0, -.25f, 0), .5f).setEase(LeanTweenType.easeInOutQuad);
        yield return new WaitForSeconds(.15f);
        LeanTween.rotateLocal(element1, new Vector3(0, 3f, 0), .5f).setEase(LeanTweenType.easeInOutQuad);
        yield return null;
    }
}
