/*
 * Plays short interface and dungeon interaction sounds as one-shots on a child AudioSource named
 * OncePlayAudioSource. Awake loads the UI sound container, and each public method then plays one
 * clip from it, choosing a random entry where the container holds an array. Door sounds pick their
 * clip set from the tier of the current level index. One-shots layer over each other on the same
 * source, and the two stop methods halt that source.
 */
using UnityEngine;

public class UISoundController : SoundController {
    // Override to change types.
    protected UISoundContainer soundContainer;


    /// <summary>
    /// Does not set transitionLenght or fadeLevel. Every method here plays through PlayOneShot,
    /// either directly or through PlayTrackOnce, and neither uses them.
    /// </summary>
    protected override void Awake() {
        base.Awake();

        // Load the container.
        this.soundContainer = Resources.Load("Sound/UISounds/UISoundContainer") as UISoundContainer;

        for (int i = 0; i < this.transform.childCount; i++) {
            Transform child = this.transform.GetChild(i);
            if (child.name == "OncePlayAudioSource") {
                this.audioSource = child.gameObject.GetComponent<AudioSource>();
                break;
            }
        }
    }

    /// <summary>
    /// Tiers span ten levels each, with inclusive upper bounds: level 10 gets simple, 11 gets snow,
    /// 25 gets lava and 100 gets gem. Levels above 100, and indices of 0 or below, fall back to
    /// simple. A random clip is picked from the chosen tier's array.
    /// </summary>
    public void PlayDoorSound() {
        // Just play a simple sound for each tier 
        int level = Global.GetCurrentLevelIndex;
        if (level <= 10) {
            audioSource.PlayOneShot(soundContainer.simpleDoorSounds[Random.Range(0, soundContainer.simpleDoorSounds.Length)]);
        } else if (level <= 20) {
            audioSource.PlayOneShot(soundContainer.snowDoorSounds[Random.Range(0, soundContainer.snowDoorSounds.Length)]);
        } else if (level <= 30) {
            audioSource.PlayOneShot(soundContainer.lavaDoorSounds[Random.Range(0, soundContainer.lavaDoorSounds.Length)]);
        } else if (level <= 40) {
            audioSource.PlayOneShot(soundContainer.sandDoorSounds[Random.Range(0, soundContainer.sandDoorSounds.Length)]);
        } else if (level <= 50) {
            audioSource.PlayOneShot(soundContainer.netherDoorSounds[Random.Range(0, soundContainer.netherDoorSounds.Length)]);
        } else if (level <= 60) {
            audioSource.PlayOneShot(soundContainer.swampDoorSounds[Random.Range(0, soundContainer.swampDoorSounds.Length)]);
        } else if (level <= 70) {
            audioSource.PlayOneShot(soundContainer.mineDoorSounds[Random.Range(0, soundContainer.mineDoorSounds.Length)]);
        } else if (level <= 80) {
            audioSource.PlayOneShot(soundContainer.jungleDoorSounds[Random.Range(0, soundContainer.jungleDoorSounds.Length)]);
        } else if (level <= 90) {
            audioSource.PlayOneShot(soundContainer.magicDoorSounds[Random.Range(0, soundContainer.magicDoorSounds.Length)]);
        } else if (level <= 100) {
            audioSource.PlayOneShot(soundContainer.gemDoorSounds[Random.Range(0, soundContainer.gemDoorSounds.Length)]);
        } else {
            audioSource.PlayOneShot(soundContainer.simpleDoorSounds[Random.Range(0, soundContainer.simpleDoorSounds.Length)]);
        }
    }

    /// <summary>
    /// Exit doors use the simple set whatever the level is.
    /// </summary>
    public void PlayExitDoorSound() {
        audioSource.PlayOneShot(soundContainer.simpleDoorSounds[Random.Range(0, soundContainer.simpleDoorSounds.Length)]);
    }

    /// <summary>
    /// Stops the shared source. The base playlist is not involved, because nothing in this
    /// controller stores one.
    /// </summary>
    public void StopPlaying() {
        audioSource.Stop();
    }

    /// <summary>
    /// Prison doors have their own open set and no close set.
    /// </summary>
    public void PlayPrisonDoorSound() {
        audioSource.PlayOneShot(soundContainer.prisonDoorSounds[Random.Range(0, soundContainer.prisonDoorSounds.Length)]);
    }


    /// <summary>
    /// Works like PlayDoorSound but with the close arrays: the same ten-level tiers, so level 47
    /// gets nether, and the same simple fallback above 100.
    /// </summary>
    public void PlayCloseDoorSound() {
        // Just play a simple sound for each tier 
        int level = Global.GetCurrentLevelIndex;
        if (level <= 10) {
            audioSource.PlayOneShot(soundContainer.simpleDoorCloseSounds[Random.Range(0, soundContainer.simpleDoorCloseSounds.Length)]);
        } else if (level <= 20) {
            audioSource.PlayOneShot(soundContainer.snowDoorCloseSounds[Random.Range(0, soundContainer.snowDoorCloseSounds.Length)]);
        } else if (level <= 30) {
            audioSource.PlayOneShot(soundContainer.lavaDoorCloseSounds[Random.Range(0, soundContainer.lavaDoorCloseSounds.Length)]);
        } else if (level <= 40) {
            audioSource.PlayOneShot(soundContainer.sandDoorCloseSounds[Random.Range(0, soundContainer.sandDoorCloseSounds.Length)]);
        } else if (level <= 50) {
            audioSource.PlayOneShot(soundContainer.netherDoorCloseSounds[Random.Range(0, soundContainer.netherDoorCloseSounds.Length)]);
        } else if (level <= 60) {
            audioSource.PlayOneShot(soundContainer.swampDoorCloseSounds[Random.Range(0, soundContainer.swampDoorCloseSounds.Length)]);
        } else if (level <= 70) {
            audioSource.PlayOneShot(soundContainer.mineDoorCloseSounds[Random.Range(0, soundContainer.mineDoorCloseSounds.Length)]);
        } else if (level <= 80) {
            audioSource.PlayOneShot(soundContainer.jungleDoorCloseSounds[Random.Range(0, soundContainer.jungleDoorCloseSounds.Length)]);
        } else if (level <= 90) {
            audioSource.PlayOneShot(soundContainer.magicDoorCloseSounds[Random.Range(0, soundContainer.magicDoorCloseSounds.Length)]);
        } else if (level <= 100) {
            audioSource.PlayOneShot(soundContainer.gemDoorCloseSounds[Random.Range(0, soundContainer.gemDoorCloseSounds.Length)]);
        } else {
            audioSource.PlayOneShot(soundContainer.simpleDoorCloseSounds[Random.Range(0, soundContainer.simpleDoorCloseSounds.Length)]);
        }
    }

    /// <summary>
    /// These interaction sounds call PlayOneShot directly, so they need audioSource to have been
    /// found in Awake.
    /// </summary>
    public void PlayEatSound() {
        audioSource.PlayOneShot(soundContainer.eat);
    }

    public void PlayForgeLegacySound() {
        audioSource.PlayOneShot(soundContainer.forgeLegacy);
    }

    /// <summary>
    /// Plays on this UI source and does not depend on the drainfloor sources whose volume
    /// InviromentalSoundController sets.
    /// </summary>
    public void PlayDrainFloorOneShot() {
        audioSource.PlayOneShot(soundContainer.drainFloorOneShot);
    }

    public void PlayOpenChestSound() {
        audioSource.PlayOneShot(soundContainer.chest);
    }

    public void PlayOpenArmorySound() {
        audioSource.PlayOneShot(soundContainer.armory);
    }

    public void PlayOpenSkillShrineSound() {
        audioSource.PlayOneShot(soundContainer.skillShrine);
    }

    public void PlayAnvilHitSound() {
        audioSource.PlayOneShot(soundContainer.anvil);
    }

    public void PlayLeverPullSound() {
        audioSource.PlayOneShot(soundContainer.lever);
    }

    public void PlayRescueSound() {
        audioSource.PlayOneShot(soundContainer.rescue);
    }

    /// <summary>
    /// From here on, methods go through PlayTrackOnce, which skips the call when no source was
    /// found.
    /// </summary>
    public void ButtonClick() {
        this.PlayTrackOnce(this.soundContainer.clickBtn);
    }

    public void SkillEquipSound() {
        this.PlayTrackOnce(this.soundContainer.equipSkill);
    }

    public void SkillUnEquipSound() {
        this.PlayTrackOnce(this.soundContainer.unequipSkill);
    }

    public void OpenUISound() {
        this.PlayTrackOnce(this.soundContainer.openUI);
    }

    public void CloseUISound() {
        this.PlayTrackOnce(this.soundContainer.closeUI);
    }

    public void PlayNewSkillSound() {
        this.PlayTrackOnce(this.soundContainer.newSkill);
    }

    /// <summary>
    /// The wheel clip plays as a one-shot, so StopWheelOfFortuneSound stops the whole source to end
    /// it early.
    /// </summary>
    public void PlayWheelOfFortuneSound() {
        this.PlayTrackOnce(this.soundContainer.fortuneWheel);
    }

    /// <summary>
    /// Does the same as StopPlaying.
    /// </summary>
    public void StopWheelOfFortuneSound() {
        this.audioSource.Stop();
    }

    /// <summary>
    /// Repair, identify, level complete and trade each pick from their arrays with Random.Range's
    /// exclusive upper bound, so every entry can be chosen.
    /// </summary>
    public void RepairSound() {
        this.PlayTrackOnce(this.soundContainer.repair[UnityEngine.Random.Range(0, this.soundContainer.repair.Length)]);
    }

    public void IdentifySound() {
        this.PlayTrackOnce(this.soundContainer.identify[UnityEngine.Random.Range(0, this.soundContainer.identify.Length)]);
    }

    public void LevelComplete() {
        this.PlayTrackOnce(this.soundContainer.levelComplete[UnityEngine.Random.Range(0, this.soundContainer.levelComplete.Length)]);
    }

    public void DrinkPotion() {
        this.PlayTrackOnce(this.soundContainer.drinkPotion);
    }

    public void UpgradeSound() {
        this.PlayTrackOnce(this.soundContainer.upgradeSkill);
    }

    public void ButtonSwitch() {
        this.PlayTrackOnce(this.soundContainer.switchBtn);
    }

    public void ItemEquip() {
        this.PlayTrackOnce(this.soundContainer.itemEquip);
    }

    public void ItemUnequip() {
        this.PlayTrackOnce(this.soundContainer.itemUnequip);
    }

    public void LevelPointAdd() {
        this.PlayTrackOnce(this.soundContainer.levelPointAdd);
    }

    public void LevelPointRemove() {
        this.PlayTrackOnce(this.soundContainer.levelPointRemove);
    }

    public void TradingSound() {
        this.PlayTrackOnce(this.soundContainer.trade[UnityEngine.Random.Range(0, this.soundContainer.trade.Length)]);
    }
}
