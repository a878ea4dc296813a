/*
 * Plays a full-screen intro movie on a RawImage for the first level of each group of ten, from 1
 * to 91, fading it in and out and turning vSync off while it plays. Awake loads every clip from
 * Resources, hides the image and deactivates the object. The PlayTilesetIntro coroutine
 * reactivates the object, picks a clip by level and plays it. A click ends the movie early only
 * once the save records that intro as seen. CheckMoviePlaying sets that flag for the current level
 * once movieIsPlaying is false.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TilesetIntroLoader : MonoBehaviour {

    private static TilesetIntroLoader _instance;
    MovieTexture tilesetIntro;
    MovieTexture dungeonIntro;
    MovieTexture snowIntro;
    MovieTexture lavaIntro;
    MovieTexture sandIntro;
    MovieTexture netherIntro;
    MovieTexture swampIntro;
    MovieTexture minesIntro;
    MovieTexture jungleIntro;
    MovieTexture magicIntro;
    MovieTexture gemIntro;
    MovieTexture movie;
    RawImage introImage;
    Canvas canvas;

    [HideInInspector]
    public bool movieIsPlaying;
    private int currLevel;
    /// <summary>
    /// vSync count saved when a movie starts, so it can be put back when the movie ends or is
    /// skipped.
    /// </summary>
    private int vsyncprevious;

    /// <summary>
    /// Returns the instance stored by Awake. Before Awake has run, it searches the scene, and
    /// FindObjectOfType skips inactive objects.
    /// </summary>
    public static TilesetIntroLoader inst
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<TilesetIntroLoader>();
            }

            return _instance;
        }
    }

    // Use this for initialization
    void Awake()
    {
        // The first instance to wake is kept; a later one does not replace it.
        if (_instance == null)
        {
            _instance = this;
        }

        canvas = GetComponent<Canvas>();
        
        canvas.enabled = true;

        tilesetIntro = Resources.Load("SplashScreenLogo") as MovieTexture;
        dungeonIntro = Resources.Load("Dungeon") as MovieTexture;
        snowIntro = Resources.Load("Snow") as MovieTexture;
        lavaIntro = Resources.Load("Lava") as MovieTexture;
        sandIntro = Resources.Load("Sand") as MovieTexture;
        netherIntro = Resources.Load("Nether") as MovieTexture;
        swampIntro = Resources.Load("Swamp") as MovieTexture;
        minesIntro = Resources.Load("Mines") as MovieTexture;
        jungleIntro = Resources.Load("Jungle") as MovieTexture;
        magicIntro = Resources.Load("Magic") as MovieTexture;
        gemIntro = Resources.Load("Gem") as MovieTexture;

        GetComponentInChildren<RawImage>().texture = tilesetIntro;
        movie = GetComponentInChildren<RawImage>().texture as MovieTexture;

        introImage = GetComponentInChildren<RawImage>();
        // The image starts fully transparent, so it shows only after FadeIn.
        introImage.canvasRenderer.SetAlpha(0.0f);
        // Hidden last: an inactive object's GetComponentInChildren finds nothing.
        gameObject.SetActive(false);
    }

    public void Update()
    {
        if (Input.GetMouseButtonUp(0) && movie.isPlaying)
        {
            // Worked case: at level 11 with snowIntro still false in the save, the click is
            // ignored, so the first viewing plays to the end. Levels outside this list, such as 5,
            // can be skipped at any time.
            if ((currLevel == 1 && !SaveManager.inst.initialSave.dungeonIntro) ||
                (currLevel == 11 && !SaveManager.inst.initialSave.snowIntro) ||
                (currLevel == 21 && !SaveManager.inst.initialSave.lavaIntro) ||
                (currLevel == 31 && !SaveManager.inst.initialSave.sandIntro) ||
                (currLevel == 41 && !SaveManager.inst.initialSave.netherIntro) ||
                (currLevel == 51 && !SaveManager.inst.initialSave.swampIntro) ||
                (currLevel == 61 && !SaveManager.inst.initialSave.minesIntro) ||
                (currLevel == 71 && !SaveManager.inst.initialSave.jungleIntro) ||
                (currLevel == 81 && !SaveManager.inst.initialSave.magicIntro) ||
                (currLevel == 91 && !SaveManager.inst.initialSave.gemIntro))
                return;

            // Skipping fades out, stops the clip, restores vSync and hides the object without
            // waiting for the fade to finish.
            FadeOut();
            movie.Stop();
            QualitySettings.vSyncCount = vsyncprevious;
            StopCoroutine("PlayTilesetIntro");
            gameObject.SetActive(false);
            movieIsPlaying = false;
        }
    }

    // ==== Public methods ====
    public IEnumerator PlayTilesetIntro(int level)
    {
        vsyncprevious = QualitySettings.vSyncCount;
        // A vSync count of 0 turns vSync off while the movie plays.
        QualitySettings.vSyncCount = 0;
        introImage.canvasRenderer.SetAlpha(0.0f);
        inst.gameObject.SetActive(true);
        movieIsPlaying = true;
        currLevel = level;
        float duration;
        // Only levels 1, 11, 21 up to 81 have their own clip; any other level plays the gem clip.
        if (level == 1)
        {
            GetComponentInChildren<RawImage>().texture = dungeonIntro;
            duration = 4.5f;
        }
        else if (level == 11)
        {
            GetComponentInChildren<RawImage>().texture = snowIntro;
            duration = 4.5f;
        }
        else if (level == 21)
        {
            GetComponentInChildren<RawImage>().texture = lavaIntro;
            duration = 4.5f;
        }
        else if (level == 31)
        {
            GetComponentInChildren<RawImage>().texture = sandIntro;
            duration = 4.5f;
        }
        else if (level == 41)
        {
            GetComponentInChildren<RawImage>().texture = netherIntro;
            duration = 4.5f;
        }
        else if (level == 51)
        {
            GetComponentInChildren<RawImage>().texture = swampIntro;
            duration = 4.5f;
        }
        else if (level == 61)
        {
            GetComponentInChildren<RawImage>().texture = minesIntro;
            duration = 4.5f;
        }
        else if (level == 71)
        {
            GetComponentInChildren<RawImage>().texture = jungleIntro;
            duration = 4.5f;
        }
        else if (level == 81)
        {
            GetComponentInChildren<RawImage>().texture = magicIntro;
            duration = 4.5f;
        }
        else
        {
            GetComponentInChildren<RawImage>().texture = gemIntro;
            duration = 4.5f;
        }
        // movie is updated so that Update checks the clip that is actually playing.
        movie = GetComponentInChildren<RawImage>().texture as MovieTexture;
        // Stopping first makes the clip start again from the beginning.
        movie.Stop();
        movie.Play();
        FadeIn();
        // Every clip uses 4.5 s. The fade-out starts at 3.5 s and lasts 0.8 s, so the coroutine
        // ends at 4.3 s with the image hidden.
        yield return new WaitForSeconds(duration-1);
        FadeOut();
        yield return new WaitForSeconds(0.8f);
        movieIsPlaying = false;
        QualitySettings.vSyncCount = vsyncprevious;
    }
    public bool CheckMoviePlaying()
    {
        // Returns false while a movie plays. Otherwise it marks the intro for currLevel as seen
        // and returns true, and any level not listed sets the gem flag.
        if(!movieIsPlaying)
        {
            if (currLevel == 1)
            {
                SaveManager.inst.initialSave.dungeonIntro = true;
            }
            else if (currLevel == 11)
            {
                SaveManager.inst.initialSave.snowIntro = true;
            }
            else if (currLevel == 21)
            {
                SaveManager.inst.initialSave.lavaIntro = true;
            }
            else if (currLevel == 31)
            {
                SaveManager.inst.initialSave.sandIntro = true;
            }
            else if (currLevel == 41)
            {
                SaveManager.inst.initialSave.netherIntro = true;
            }
            else if (currLevel == 51)
            {
                SaveManager.inst.initialSave.swampIntro = true;
            }
            else if (currLevel == 61)
            {
                SaveManager.inst.initialSave.minesIntro = true;
            }
            else if (currLevel == 71)
            {
                SaveManager.inst.initialSave.jungleIntro = true;
            }
            else if (currLevel == 81)
            {
                SaveManager.inst.initialSave.magicIntro = true;
            }
            else
            {
                SaveManager.inst.initialSave.gemIntro = true;
            }
            return true;
        }
        else
        {
            return false;
        }
    }

    private void FadeIn()
    {
        // Fades the image to full opacity over 0.8 s, using scaled time because ignoreTimeScale is
        // false.
        introImage.CrossFadeAlpha(1.0f, 0.8f, false);
    }

    private void FadeOut()
    {
        introImage.CrossFadeAlpha(0.0f, 0.8f, false);
    }
}
