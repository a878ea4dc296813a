/*
 * Drives the background music on a child AudioSource: combat, boss, world map, menu and outro
 * tracks, plus a random dungeon playlist. Awake loads the music container and its fade settings,
 * which PlayTrack and PlayTracks in SoundController use for cross-fades. Combat music starts with
 * a start clip. After that clip's length, it moves on to the battle loop only if the player is
 * still in combat.
 */
using UnityEngine;
using System;

public class MusicManager : SoundController {
    // Override to change types.
    protected MusicContainer soundContainer;

    protected override void Awake() {
        base.Awake();

        // Load the container.
        this.soundContainer = Resources.Load("Sound/Music/MusicContainer") as MusicContainer;
        this.transitionLenght = this.soundContainer.transitionLenght;
        this.fadeLevel = this.soundContainer.attenuationVolume;

        for (int i = 0; i < this.transform.childCount; i++) {
            Transform child = this.transform.GetChild(i);
            if (child.name == "MusicAudioSource") {
                this.audioSource = child.gameObject.GetComponent<AudioSource>();
                break;
            }
        }
    }

    /// <summary>
    /// With value true, the combat start clip plays at once and loops. A coroutine waits for its
    /// length and, if the player is still in combat, runs the action. The action plays the boss
    /// track for boss fights, or otherwise a random entry of combatMusic. With value false, the
    /// dungeon playlist is forced in, fading out the combat track.
    /// </summary>
    public void PlayCombatMusic(bool value, bool isBossFight) {
        if (value) {
            this.PlayTrack(this.soundContainer.combatStart, true, true);

            // Just a simple action
            Action action = null;
            if (isBossFight) {
                action = () => {
                    if (Global.player.inCombat) {
                        this.PlayTrack(this.soundContainer.bossFight, true, true);
                    } else {
                        this.PlayDungeonMusicMusic(false, false);
                    }
                };
            } else {
                action = () => {
                    if (Global.player.inCombat) {
                        this.PlayTrack(this.soundContainer.combatMusic[UnityEngine.Random.Range(0, this.soundContainer.combatMusic.Length)], true, true);
                    } else {
                        this.PlayDungeonMusicMusic(false, false);
                    }
                };
            }

            StartCoroutine(DelayedAction(action, this.soundContainer.combatStart.length));
        } else {
            this.PlayDungeonMusicMusic(true, false);
        }
    }

    /// <summary>
    /// Plays the outro at once without looping. PlayTrack clears the playlist, so Update starts
    /// nothing after it.
    /// </summary>
    public void PlayOutroMusic() {
        this.PlayTrack(this.soundContainer.outroMusic, true, false);
    }

    /// <summary>
    /// Does nothing without an AudioSource. Unless forced, it leaves any clip that is already
    /// playing alone. instantPlay skips the fade.
    /// </summary>
    public void PlayWorldMapMusic(bool forcePlayMusic = false, bool instantPlay = false) {
        if (this.audioSource != null) {
            if (forcePlayMusic || !this.audioSource.isPlaying) {
                this.PlayTrack(this.soundContainer.worldMapMusic, instantPlay, true);
            }
        }
    }

    public void PlayMenuMusic(bool forcePlayMusic = false) {
        if (this.audioSource != null) {
            if (forcePlayMusic || !this.audioSource.isPlaying) {
                this.PlayTrack(this.soundContainer.menuMusic, false, true);
            }
        }
    }

    /// <summary>
    /// Starts a random clip from the music array as a playlist that Update keeps going. With
    /// forcePlayMusic false, it acts only when nothing is playing.
    /// </summary>
    public void PlayDungeonMusicMusic(bool forcePlayMusic = false, bool instantPlay = false) {
        if (this.audioSource != null) {
            if (forcePlayMusic || !this.audioSource.isPlaying) {
                this.PlayTracks(this.soundContainer.music, false);
            }
        }
    }
}
