/*
 * Plays the "Outro" movie on a RawImage, with vsync off and the cursor hidden, fading the image in
 * and out. Afterwards it restores vsync, unblocks input and switches back to dungeon music. Awake
 * prepares the movie and hides the object, PlayOutro activates it and runs the timed coroutine,
 * and the static inst property gives other code access.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class OutroLoader : MonoBehaviour
{
    static OutroLoader _instance;

    MovieTexture outro;
    MovieTexture movie;
    RawImage introImage;
    Canvas canvas;

    [HideInInspector]
    public bool movieIsPlaying;
    int vsyncprevious;

    /// <summary>
    /// Returns the instance registered in Awake, or searches the scene when none is registered yet.
    /// </summary>
    public static OutroLoader inst
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<OutroLoader>();
            }
            return _instance;
        }
    }

    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
        canvas = GetComponent<Canvas>();
        canvas.enabled = true;
        // Hidden right after setup. The RawImage lookups below pass true so they still find the
        // now-inactive child.
        gameObject.SetActive(false);
        outro = Resources.Load("Outro") as MovieTexture;
        GetComponentInChildren<RawImage>(true).texture = outro;
        movie = GetComponentInChildren<RawImage>(true).texture as MovieTexture;
        introImage = GetComponentInChildren<RawImage>(true);
        introImage.canvasRenderer.SetAlpha(0f);
    }

    public void PlayOutro()
    {
        Cursor.visible = false;
        // Activated before StartCoroutine because Unity cannot start a coroutine on an inactive
        // object.
        gameObject.SetActive(true);
        StartCoroutine(OutroCoroutine());
    }

    public IEnumerator OutroCoroutine()
    {
        // The current vsync count is saved so it can be restored after the movie.
        vsyncprevious = QualitySettings.vSyncCount;
        QualitySettings.vSyncCount = 0;
        introImage.canvasRenderer.SetAlpha(0f);
        gameObject.SetActive(true);
        GetComponentInChildren<RawImage>().texture = outro;
        float duration = 10f;
        movie = GetComponentInChildren<RawImage>().texture as MovieTexture;
        // Stop followed by Play restarts the movie from its beginning on each call.
        movie.Stop();
        movie.Play();
        Global.musicManager.PlayOutroMusic();
        FadeIn();
        // The 0.8 s fade-in overlaps this 9 s wait. It is followed by a 0.8 s fade-out and its
        // wait, about 9.8 s in all.
        yield return new WaitForSeconds(duration - 1f);
        FadeOut();
        yield return new WaitForSeconds(0.8f);
        movieIsPlaying = false;
        QualitySettings.vSyncCount = vsyncprevious;
        InputBlocker.inst.blockEnable = false;
        gameObject.SetActive(false);
        Cursor.visible = true;
        Global.musicManager.PlayDungeonMusicMusic(true);
    }

    void FadeIn()
    {
        introImage.CrossFadeAlpha(1f, 0.8f, false);
    }

    void FadeOut()
    {
        introImage.CrossFadeAlpha(0f, 0.8f, false);
    }
}
