/*
 * Asset holding environment clips: room-reveal and fireplace variants, level reveal, cloud
 * removal, and ambients.
 */
using UnityEngine;

public class InviromentalSoundContainer : BaseSoundContainer
{
    public AudioClip[] roomRevealSounds;
    public AudioClip[] firePlaceSound;

    public AudioClip worldLevelReveal;
    public AudioClip cloudRemoval;

    public AudioClip tavernAmbient;

    public AudioClip[] ambientsounds;
}
