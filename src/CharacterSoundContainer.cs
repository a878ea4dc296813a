/*
 * Asset holding the clips the character sound controller plays, loaded in each controller's Awake
 * from Resources. Single-clip fields are played as is. Array fields are variant pools: the
 * controller picks one clip per call, at random for most of them and by a caller-given index for
 * cleaveHit.
 */
using UnityEngine;

public class CharacterSoundContainer : BaseSoundContainer
{
    #region Character SFX
    //Leveling Up
    public AudioClip levelUp;

    //Movment of a character sound
    public AudioClip[] walk;

    //Projectile Sounds
    public AudioClip[] shot;
    public AudioClip[] magicShot;
    public AudioClip[] punch;

    //Attack Sounds
    public AudioClip[] swordAttack;
    public AudioClip[] enemyAttack;

    //Death Sounds
    public AudioClip[] enemyDeathSounds;
    public AudioClip[] playerDeathSounds;

    //Eating Sounds
    public AudioClip[] eatSounds;

    //Drinking Sounds
    public AudioClip[] drinkSounds;

    //Character Hurt Sounds
    public AudioClip[] hurt;
    /// <summary>
    /// PlayPlayerHurtSound chooses between hurt and femaleHurt by player class. Mage, Archer and
    /// Paladin use femaleHurt, and the other four listed classes use hurt.
    /// </summary>
    public AudioClip[] femaleHurt;
    /// <summary>
    /// Played through the pitch-randomized source, like enemy deaths and player hurt sounds.
    /// </summary>
    public AudioClip[] monsterHurt;

    public AudioClip[] dragonFireBreath;
    #endregion

    #region Skill Sounds
    public AudioClip[] bearTrapStepOn;
    public AudioClip[] poisonPuddle;
    public AudioClip[] dynamiteExplosion;
    public AudioClip[] teleportBoss;
    public AudioClip werewolfSummon;
    public AudioClip energyBeam;
    public AudioClip fireBreath;
    public AudioClip scorch;

    public AudioClip bigSwing;
    public AudioClip poisonPuddleStepOn;
    public AudioClip dynamiteThrow;
    public AudioClip bifuraction;
    public AudioClip iceGiantAttack;

    public AudioClip giantJump;
    public AudioClip giantStomp;
    public AudioClip bossThrow;
    public AudioClip bossKick;
    public AudioClip frostBolt;
    public AudioClip iceSlab;
    
    public AudioClip powerShot;
    public AudioClip fortitude;
    public AudioClip daggerThrow;
    public AudioClip buckleUp;
    public AudioClip piercingShot;
    public AudioClip leap;
    public AudioClip whirlwind;

    public AudioClip thunderstorm;
    public AudioClip fireBall;
    public AudioClip blizzardHit;

    public AudioClip desumon;

    public AudioClip charge;
    public AudioClip targetedQuake;

    public AudioClip slow;
    public AudioClip thornDefence;
    public AudioClip poisonTrap;
    public AudioClip stomp;
    public AudioClip poisonousStrike;
    public AudioClip boneWall;

    public AudioClip summonImp;

    public AudioClip poisonCloud;

    public AudioClip summonSkeleton;
    /// <summary>
    /// Played by PlayMeteoriteSound; the impact variants are in meteoriteHit.
    /// </summary>
    public AudioClip meterite;

    public AudioClip summonDemon;

    public AudioClip crystalSummon;

    public AudioClip teleportEnemy;
    public AudioClip silencingStrike;

    public AudioClip heal;

    public AudioClip mindControl;
    public AudioClip leechLife;
    public AudioClip leechMana;
    public AudioClip teleport;

    public AudioClip magicShield;
    public AudioClip magic;

    public AudioClip arcaneBlast;

    public AudioClip haunt;
    public AudioClip iceNova;
    public AudioClip blizzard;
    #endregion

    #region Burst Skill Sounds
    public AudioClip execution;
    public AudioClip tonguePull;
    public AudioClip spikeTrap;
    public AudioClip warCry;
    public AudioClip kick;
    public AudioClip counterAttack;
    public AudioClip parry;
    public AudioClip netTrap;
    public AudioClip riposte;
    public AudioClip suddenStrike;
    public AudioClip bleedingStrike;
    public AudioClip shieldBash;
    public AudioClip piercingAttack;
    public AudioClip bearTrap;
    public AudioClip weaponStrike;
    public AudioClip fireStorm;
    public AudioClip summonWanderingEyeMinion;
    public AudioClip ignoreArmor;
    public AudioClip cleaveSwing;

    /// <summary>
    /// Arrays in this region are picked at random on each call, so repeated uses of the same skill
    /// vary in sound.
    /// </summary>
    public AudioClip[] meteoriteHit;
    public AudioClip[] multiAttack;
    public AudioClip[] multiShot;
    public AudioClip[] arcaneMissiles;
    public AudioClip[] chainLightning;
    public AudioClip[] ricochetingThrow;
    public AudioClip[] webshoot;
    public AudioClip[] trollSummon;
    public AudioClip[] icicleDrop;
    /// <summary>
    /// The caller of PlayCleaveHitSound indexes this directly, so callers must pass 0 to Length -
    /// 1. For example, three clips accept 0, 1 or 2.
    /// </summary>
    public AudioClip[] cleaveHit;
    #endregion
}
