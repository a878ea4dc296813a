/*
 * Maps the options screen's volume values onto the sound controllers on the same GameObject. Music
 * goes to MusicManager, sound effects go to the UI, character and base controllers, and
 * environment goes to the environmental controller. OnEnable caches the components, so the
 * properties work only after it has run.
 */
using UnityEngine;

[RequireComponent(typeof(SoundController))]
[RequireComponent(typeof(MusicManager))]
public class VolumeController : MonoBehaviour, IVolumeController {
    CharacterSoundController characterSound;
    UISoundController uiSounds;
    SoundController soundManager;
    MusicManager musicManager;
    InviromentalSoundController inviromentalSoundController;

    public void OnEnable() {
        DontDestroyOnLoad(this.gameObject);

        // GetComponent returns the first SoundController-derived component, so soundManager may be
        // the same instance as one of the other fields.
        this.soundManager = this.GetComponent<SoundController>();
        this.musicManager = this.GetComponent<MusicManager>();
        this.characterSound = this.GetComponent<CharacterSoundController>();
        this.uiSounds = this.GetComponent<UISoundController>();
        this.inviromentalSoundController = this.GetComponent<InviromentalSoundController>();
    }

    /// <summary>
    /// The getter reports the larger of the sound and music volumes; for example, 0.3 and 0.7 give
    /// 0.7. The setter only lowers volumes: each group at or above the new value is set to it, so
    /// setting 0.5 with music at 0.8 and sound at 0.2 changes only music.
    /// </summary>
    public float masterSoundVolume {
        get {
            // Just get the highest master volume
            float returnValue = soundManager.volume;
                returnValue = musicManager.volume > returnValue ? musicManager.volume : returnValue;
                return returnValue;
        } set {
            if (musicVolume >= value) {
                musicVolume = value;
            }
            if (soundVolume >= value) {
                soundVolume = value;
            }
            if (inviromentalSound >= value) {
                inviromentalSound = value;
            }
        }
    }

    public float musicVolume {
        get { return this.musicManager.volume; }
        set {
            this.musicManager.volume = value;
        }
    }

    public float soundVolume {
        get { return this.soundManager.volume; }
        set {
            this.uiSounds.volume = value;
            this.characterSound.volume = value;
            this.soundManager.volume = value;
        }
    }

    public float inviromentalSound {
        get { return this.inviromentalSoundController.volume; }
        set {
            this.inviromentalSoundController.volume = value;
        }
    }
}
