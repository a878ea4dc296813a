/*
 * Asset of clips for UISoundController: single clips for interface and interaction events, and
 * arrays from which one entry is picked at random.
 */
using UnityEngine;

public class UISoundContainer : BaseSoundContainer {
    public AudioClip clickBtn;
    public AudioClip switchBtn;
    public AudioClip upgradeSkill;
    public AudioClip itemEquip;
    public AudioClip itemUnequip;
    public AudioClip drinkPotion;
    public AudioClip levelPointAdd;
    public AudioClip levelPointRemove;
    /// <summary>
    /// Every array here is indexed by a random pick in UISoundController, so each one needs at
    /// least one entry.
    /// </summary>
    public AudioClip[] levelComplete;
    public AudioClip[] trade;
    public AudioClip fortuneWheel;

    public AudioClip openUI;
    public AudioClip closeUI;
    public AudioClip equipSkill;
    public AudioClip unequipSkill;
    public AudioClip newSkill;

    public AudioClip[] repair;
    public AudioClip[] identify;

    public AudioClip chest;
    public AudioClip skillShrine;
    public AudioClip armory;
    public AudioClip anvil;
    public AudioClip eat;
    public AudioClip lever;
    public AudioClip rescue;
    public AudioClip forgeLegacy;
    public AudioClip drainFloorOneShot;

    // Sound for within the dungeon
    public AudioClip[] simpleDoorSounds;
    public AudioClip[] simpleDoorCloseSounds;
    public AudioClip[] snowDoorSounds;
    public AudioClip[] snowDoorCloseSounds;
    public AudioClip[] lavaDoorSounds;
    public AudioClip[] lavaDoorCloseSounds;
    public AudioClip[] sandDoorSounds;
    public AudioClip[] sandDoorCloseSounds;
    public AudioClip[] netherDoorSounds;
    public AudioClip[] netherDoorCloseSounds;
    public AudioClip[] swampDoorSounds;
    public AudioClip[] swampDoorCloseSounds;
    public AudioClip[] mineDoorSounds;
    public AudioClip[] mineDoorCloseSounds;
    public AudioClip[] jungleDoorSounds;
    public AudioClip[] jungleDoorCloseSounds;
    public AudioClip[] magicDoorSounds;
    public AudioClip[] magicDoorCloseSounds;
    public AudioClip[] gemDoorSounds;
    public AudioClip[] gemDoorCloseSounds;
    public AudioClip[] prisonDoorSounds;
}
