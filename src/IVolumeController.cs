/*
 * Readable and writable float volumes for master, sound, music and environmental audio.
 */
using UnityEngine;

public interface IVolumeController
{
    float masterSoundVolume { get; set; }
    float soundVolume { get; set; }
    float musicVolume { get; set; }
    float inviromentalSound { get; set; }
}
