/*
 * Asset of music clips for MusicManager; fade length and attenuation come from inherited fields.
 */
using UnityEngine;

public class MusicContainer : BaseSoundContainer {
    public AudioClip[] combatMusic;
    public AudioClip menuMusic;
    public AudioClip bossFight;
    public AudioClip worldMapMusic;
    public AudioClip combatStart;
    public AudioClip outroMusic;

    public AudioClip[] music;
}
