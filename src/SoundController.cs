/*
 * Shared base for the sound controllers. It holds one main AudioSource, which subclasses assign in
 * Awake, and offers single-track and playlist playback that fades out, switches the clip and fades
 * back in through LeanTween. Start finds the options screen through a persistent UI camera so
 * volume sliders can be read later. Update starts another random clip from the stored playlist
 * whenever the source stops, provided no fade-out is running and the app is focused or allowed to
 * run in the background. The object survives scene loads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class SoundController : MonoBehaviour {
    /// <summary>
    /// Main source, assigned by subclasses from a named child in Awake. Most play methods
    /// dereference it without a check.
    /// </summary>
    [HideInInspector]
    protected AudioSource audioSource;
    /// <summary>
    /// Only the base volume setter uses this source, and only when it is set.
    /// </summary>
    [HideInInspector]
    protected AudioSource pitchAudioSource;
    /// <summary>
    /// This is the current playlist, which Update draws from when the source stops. PlayTrack
    /// clears it, so a single track is not replaced afterwards.
    /// </summary>
    AudioClip[] clips;

    // These are set in the child classes
    protected float transitionLenght;
    /// <summary>
    /// fadeLevel is the volume the track falls to before playback restarts. transitionLenght is the
    /// length in seconds of each half of the fade, so a full switch takes twice that.
    /// </summary>
    protected float fadeLevel;
    /// <summary>
    /// True from the start of a fade-out until its completion callback starts the new clip. Update
    /// does not refill the playlist during that time, so it cannot cut into a switch.
    /// </summary>
    bool fading = false;
    /// <summary>
    /// Set by the focus and pause callbacks below, and read by Update.
    /// </summary>
    bool isPaused = false;
    protected OptionsScreenView optionsScreenView;

    /// <summary>
    /// Sets the main source and, when it exists, the pitch source to the same value.
    /// </summary>
    public virtual float volume {
        get { return this.audioSource.volume; }
        set {
            this.audioSource.volume = value;

            if (this.pitchAudioSource != null) {
                this.pitchAudioSource.volume = value;
            }
        }
    }

    /// <summary>
    /// Keeps the controller across scene loads. Subclasses call this before loading their
    /// container.
    /// </summary>
    protected virtual void Awake() {
        DontDestroyOnLoad(this.gameObject);
    }

    /// <summary>
    /// Looks up the OptionsScreen view on the camera object. A missing view or component only logs
    /// a warning, so optionsScreenView can stay null, which PlayTrack checks for.
    /// </summary>
    private void Start() {

        // Load the camera
        DoNotDestroyObject cameraObj = GameObject.Find("UserInterfaceCamera").GetComponent<DoNotDestroyObject>();
        if (cameraObj.views.Count == 0) {
            Debug.LogWarning("Couldn't find an object inside UserInferfaceCamera!");
        }

        // Load the optionscreenview
        optionsScreenView = cameraObj.views["OptionsScreen"].GetComponent<OptionsScreenView>();
        if (optionsScreenView == null) {
            Debug.LogWarning("Couldn't find OptionsScreen!");
        }
    }

    /// <summary>
    /// Returns early if this clip is already playing. It switches at once when asked to, when no
    /// clip is set, or when the source is silent. Otherwise it fades to fadeLevel over
    /// transitionLenght, plays in the completion callback and fades back to the saved volume. Both
    /// paths clear the playlist.
    /// </summary>
    protected void PlayTrack(AudioClip clip, bool instantPlay = false, bool loop = true) {
        if (this.audioSource.clip == clip && this.audioSource.isPlaying) {
            return;
        }

        // If we're instantPlaying the song or there's currently no song playing then simply play the song directly
        if (instantPlay || this.audioSource.clip == null || this.audioSource.isPlaying == false) {
            this.audioSource.clip = clip;
            clips = null;
            this.audioSource.loop = loop;
            this.audioSource.Play();
        } else {
            // Before the fade, the volume is reset from the sliders. If master is above music, the
            // music value is used; for example, master 0.9 and music 0.6 give 0.6. Otherwise the
            // master value is used, unless music is 0.
            if (optionsScreenView != null) {
                float master = optionsScreenView.masterVolume.value;
                float sound = optionsScreenView.musicVolume.value;
                if (master > sound) {
                    this.audioSource.volume = optionsScreenView.musicVolume.value;
                } else {
                    if (optionsScreenView.musicVolume.value != 0) {
                        this.audioSource.volume = optionsScreenView.masterVolume.value;
                    }
                }
            }

            // Saved here so the fade-in returns to this level rather than staying at fadeLevel.
            float originalVolume = this.audioSource.volume;

            // Otherwise we're transitioning to a new song
            this.audioSource.clip = clip;
            clips = null;
            this.audioSource.loop = loop;

            this.fading = true;
            LeanTween.value(this.gameObject, val => {
                this.audioSource.volume = val;
            }, this.audioSource.volume, this.fadeLevel, this.transitionLenght).onComplete = () => {
                this.audioSource.Play();
                LeanTween.value(this.gameObject, val => {
                    this.audioSource.volume = val;
                }, this.fadeLevel, originalVolume, this.transitionLenght);

                this.fading = false;
            };
        }
    }

    /// <summary>
    /// Reads the options screen itself, because it can run before Start has set optionsScreenView.
    /// It returns without playing when the views are empty, when master volume is 0, or when the
    /// source is playing and ContainsOne matches the current clip. Otherwise it picks a random
    /// clip, turns looping off so the clip ends and Update picks the next, and stores the array as
    /// the playlist.
    /// </summary>
    protected void PlayTracks(AudioClip[] clip, bool instantPlay = false) {
        // The options menu is not yet initialized!
        // Load the camera
        DoNotDestroyObject cameraObj = GameObject.Find("UserInterfaceCamera").GetComponent<DoNotDestroyObject>();
        if (cameraObj.views.Count == 0) {
            return;
        }

        // Load the optionscreenview
        OptionsScreenView _optionsScreenView = cameraObj.views["OptionsScreen"].GetComponent<OptionsScreenView>();

        if (_optionsScreenView != null) {
            if (_optionsScreenView.masterVolume.value == 0) {
                return;
            }
        }

        if (this.audioSource.isPlaying && clip.ContainsOne(this.audioSource.clip)) {
            return;
        }

        // If we're instantPlaying the song or there's currently no song playing then simply play the song directly
        if (instantPlay || this.audioSource.clip == null || this.audioSource.isPlaying == false) {
            this.audioSource.clip = clip[UnityEngine.Random.Range(0, clip.Length)];
            this.audioSource.loop = false;
            clips = clip;

            this.audioSource.Play();
        } else {
            if (_optionsScreenView != null) {
                float master = _optionsScreenView.masterVolume.value;
                if (master > this.audioSource.volume) {
                    this.audioSource.volume = this.audioSource.volume;
                } else {
                    if (this.audioSource.volume != 0) {
                        this.audioSource.volume = _optionsScreenView.masterVolume.value;
                    }
                }
            }
            // As in PlayTrack, the fade-in returns to this saved volume.
            float originalVolume = this.audioSource.volume;

            // Otherwise we're transitioning to a new song
            this.audioSource.clip = clip[UnityEngine.Random.Range(0, clip.Length)];
            this.audioSource.loop = false;
            clips = clip;


            this.fading = true;
            LeanTween.value(this.gameObject, val => {
                this.audioSource.volume = val;
            }, this.audioSource.volume, this.fadeLevel, this.transitionLenght).onComplete = () => {
                this.audioSource.Play();
                LeanTween.value(this.gameObject, val => {
                    this.audioSource.volume = val;
                }, this.fadeLevel, originalVolume, this.transitionLenght);

                this.fading = false;
            };
        }
    }

    /// <summary>
    /// When the source has stopped, a playlist is stored and no fade-out is running, this hands the
    /// playlist back to PlayTracks for another random clip. While the app is unfocused or paused it
    /// waits, unless the saved options allow running in the background.
    /// </summary>
    private void Update() {
        if (this.audioSource != null && this.audioSource.isPlaying == false && clips != null) {
            if (fading == false) {
                if (isPaused == false || SaveManager.inst.gameOptions.runInBackground == true) {
                    this.PlayTracks(clips);
                }
            }
        }
    }

    /// <summary>
    /// Losing focus and pausing both set isPaused.
    /// </summary>
    void OnApplicationFocus(bool hasFocus) {
        isPaused = !hasFocus;
    }

    void OnApplicationPause(bool pauseStatus) {
        isPaused = pauseStatus;
    }

    /// <summary>
    /// Plays a one-shot on the main source and skips it if no source was found. The clip and the
    /// playlist are left unchanged.
    /// </summary>
    protected void PlayTrackOnce(AudioClip clip) {
        if (this.audioSource != null) {
            this.audioSource.PlayOneShot(clip);
        }
    }

    /// <summary>
    /// Runs the action after the delay only if the player is in combat at that moment; otherwise
    /// nothing happens.
    /// </summary>
    protected IEnumerator DelayedAction(System.Action action, float delay) {
        yield return new WaitForSeconds(delay);
        if (Global.player.inCombat) {
            action();
        }
    }
}
