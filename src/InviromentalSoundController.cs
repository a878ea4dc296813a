/*
 * Plays environmental audio on a child AudioSource found in Awake: room reveal one-shots,
 * world-level and cloud one-shots, a looping tavern ambience and a random ambient playlist run by
 * SoundController. Awake loads the clip data and fade settings from a container asset in
 * Resources, so every play method relies on Awake having run first. The volume setter spreads one
 * value over the torch, drain, skill and tavern fire sources at fixed fractions, and gives this
 * controller's own source half of it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class InviromentalSoundController : SoundController {
    public AudioSource tavernFire;
    public List<AudioSource> lightSources = new List<AudioSource>();
    public List<AudioSource> drainfloor = new List<AudioSource>();
    public List<AudioSource> skills = new List<AudioSource>();

    /// <summary>
    /// Each linked source gets a fixed fraction of the value. With value 0.8, the torches, skill
    /// fire, tavern fire and own source get 0.4, and the drain sources get 0.2. Null entries in the
    /// lists are skipped. The getter returns the own source's volume, which is half of the last
    /// value set.
    /// </summary>
    public override float volume {
        get { return audioSource.volume; }
        set {
            // Update the volume for the torches in the "world"
            for (int i = 0; i < lightSources.Count; i++) {
                if (lightSources[i] != null) {
                    lightSources[i].volume = value / 2;
                } 
            }

            // Update the volume for the sound coming from the drain
            for (int i = 0; i < drainfloor.Count; i++) {
                if( drainfloor[i] != null ) {
                     drainfloor[i].volume = value / 4;
                }
            }

            // Update the volume from the fire sound effecst coming when using the skills
            for (int i = 0; i < skills.Count; i++) {
                if (skills[i] != null) {
                    skills[i].volume = value / 2;
                } 
            }

            // Update the volume in the tavern
            if (SceneManager.GetActiveScene().name == "Tavern") {
                // Late instantiation since the gameobject is not created at first
                if (tavernFire == null) {
                    // The found source is stored in the field, so the name lookup runs only on the
                    // first call in the tavern, or again after the stored object has been
                    // destroyed.
                    GameObject tavernFireSource = GameObject.Find("FireSource");
                    tavernFire = tavernFireSource.GetComponent<AudioSource>();
                }
                tavernFire.volume = value / 2;
            }


            audioSource.volume = value / 2;
        }
    }

    protected InviromentalSoundContainer soundContainer {
        get;
        private set;
    }
    /// <summary>
    /// Copies the fade duration and attenuation level from the container into the base fields that
    /// PlayTrack and PlayTracks use for cross-fades. It then takes the AudioSource from the first
    /// direct child named InviromentalAudioSource. If no child has that name, audioSource stays
    /// unset.
    /// </summary>
    protected override void Awake() {
        base.Awake();

        // Load the container.
        this.soundContainer = Resources.Load("Sound/InviromentalSounds/InviromentalSoundContainer") as InviromentalSoundContainer;

        this.transitionLenght = this.soundContainer.transitionLenght;
        this.fadeLevel = this.soundContainer.attenuationVolume;

        for (int i = 0; i < this.transform.childCount; i++) {
            Transform child = this.transform.GetChild(i);
            if (child.name == "InviromentalAudioSource") {
                this.audioSource = child.gameObject.GetComponent<AudioSource>();
                break;
            }
        }
    }

    /// <summary>
    /// Picks a clip at random from roomRevealSounds and plays it as a one-shot at sound volume
    /// times master volume times 5; for example, 0.5 and 0.8 give 2.0. With first true, a coroutine
    /// waits the length of that clip and then starts the ambient playlist.
    /// </summary>
    public void PlayRoomRevealSound(bool first = false) {
        float volume = optionsScreenView.soundVolume.value;
        float master = optionsScreenView.masterVolume.value;

        // Boost the volume of the track since it's really low
        float finalVolume = (volume * master) * 5;

        if (first) {
            int clipid = UnityEngine.Random.Range(0, this.soundContainer.roomRevealSounds.Length);
            StartCoroutine(Coroutine(this.soundContainer.roomRevealSounds[clipid].length));
            this.audioSource.PlayOneShot(this.soundContainer.roomRevealSounds[clipid], finalVolume);
        } else {
            int clipid = UnityEngine.Random.Range(0, this.soundContainer.roomRevealSounds.Length);
            this.audioSource.PlayOneShot(this.soundContainer.roomRevealSounds[clipid], finalVolume);
        }
    }

    /// <summary>
    /// Waits the given number of seconds and then starts the ambient playlist. PlayRoomRevealSound
    /// passes the reveal clip's length here.
    /// </summary>
    public IEnumerator Coroutine(float time) {
        yield return new WaitForSeconds(time);
        PlayAmbientSound();
    }

    public void PlayWorldLevelReveal() {
        this.audioSource.PlayOneShot(this.soundContainer.worldLevelReveal);
    }

    /// <summary>
    /// Goes through PlayTrack, which cross-fades unless nothing is playing and clears the playlist,
    /// so Update does not replace the ambience when it ends.
    /// </summary>
    public void PlayTavernAmbientSound() {
        PlayTrack(this.soundContainer.tavernAmbient, false, true);
        this.audioSource.loop = true;
    }

    public void PlayCloudSound() {
        this.audioSource.PlayOneShot(this.soundContainer.cloudRemoval);
    }

    /// <summary>
    /// PlayTracks picks one ambient clip at random and stores the array as the playlist that Update
    /// draws from each time a clip ends.
    /// </summary>
    public void PlayAmbientSound() {
        PlayTracks(this.soundContainer.ambientsounds, false);
    }

    /// <summary>
    /// Stopping leaves any stored playlist in place, so Update may start another clip on the next
    /// frame.
    /// </summary>
    public void StopPlaying() {
        audioSource.Stop();
    }
}
