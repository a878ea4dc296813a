/*
 * Plays character sound effects from one shared clip asset through two child audio sources. Awake
 * loads the asset, copies its transition and attenuation settings into the base controller, and
 * looks up the child sources by name; every Play method relies on that having run. Most methods
 * send a fixed clip, or a random pick from a variant array, to the one-shot source. The
 * enemy-death, player-hurt and monster-hurt methods use the pitch source instead. ChangePitch
 * randomizes the pitch source before many plays, so only clips routed through that source come out
 * with a varied pitch.
 */
using UnityEngine;

public class CharacterSoundController : SoundController {

    /// <summary>
    /// Assigned once in Awake and read by every Play method.
    /// </summary>
    protected CharacterSoundContainer soundContainer;

    /// <summary>
    /// Calls the base Awake first, so base setup runs before these fields are assigned and cannot
    /// overwrite them afterwards.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        // Resources.Load resolves this path inside a Resources folder, without an extension. It
        // returns null if no CharacterSoundContainer asset is there, and the next line then
        // throws.
        soundContainer = Resources.Load<CharacterSoundContainer>("Sound/CharacterSounds/CharacterSoundContainer");

        // Copies the asset's 0–1 tuning into inherited fields; attenuationVolume becomes
        // fadeLevel.
        transitionLenght = soundContainer.transitionLenght;
        fadeLevel = soundContainer.attenuationVolume;
        // Takes the first direct child named exactly OncePlayAudioSource and does not search
        // grandchildren. If no child matches, audioSource keeps whatever value it had.
        for (int i = 0; i < this.transform.childCount; i++) 
		{
			Transform child = this.transform.GetChild (i);
			if (child.name=="OncePlayAudioSource") 
			{
				// GetComponent returns null if the matched child has no AudioSource, and every
				// Play method using audioSource would then throw.
				audioSource = child.gameObject.GetComponent<AudioSource> ();
				break;
			}
		}
		// A separate scan for the source whose pitch ChangePitch varies, with the same first-match
		// rule on direct children.
		for (int i = 0; i < this.transform.childCount; i++) 
		{
			Transform child = this.transform.GetChild (i);
			if(child.name=="PitchAudioSource")
			{
				pitchAudioSource = child.gameObject.GetComponent<AudioSource> ();
				break;
			} 
		}
	}

    #region Burst Skill Play Sound Methods
    public void PlaySpikeTrapSound()
    {
        // PlayOneShot lets clips overlap on the one source without cutting each other off.
        audioSource.PlayOneShot(soundContainer.spikeTrap);
    }

    public void PlayTonguePullSound()
    {
        audioSource.PlayOneShot(soundContainer.tonguePull);
    }

    public void PlayExecutionSound()
    {
        audioSource.PlayOneShot(soundContainer.execution);
    }
    #endregion

    #region Skill Play Sound Methods
    public void PlayBifuractionSound()
    {
        // Single-clip methods like this one play the same fixed clip on every call, with no pitch
        // change.
        audioSource.PlayOneShot(soundContainer.bifuraction);
    }

    public void PlayDynamiteThrowSound()
    {
        audioSource.PlayOneShot(soundContainer.dynamiteThrow);
    }

    public void PlayDynamiteExplosionSound()
    {
        // Random.Range with int arguments excludes the maximum, so Length 4 yields indices 0 to 3
        // and each variant is equally likely.
        audioSource.PlayOneShot(soundContainer.dynamiteExplosion[Random.Range(0, soundContainer.dynamiteExplosion.Length)]);
    }

    public void PlayPoisonPuddleStepOnSound()
    {
        audioSource.PlayOneShot(soundContainer.poisonPuddleStepOn);
    }

    public void PlayPoisonPuddleSound()
    {
        // This pool is for the puddle itself and is separate from the single poisonPuddleStepOn
        // clip played by the method above.
        audioSource.PlayOneShot(soundContainer.poisonPuddle[Random.Range(0, soundContainer.poisonPuddle.Length)]);
    }

    public void PlayBossThrowSound()
    {
        audioSource.PlayOneShot(soundContainer.bossThrow);
    }

    /// <summary>
    /// Plays giantStomp; the next two methods play giantJump and iceGiantAttack.
    /// </summary>
    public void PlayBigStompSound()
    {
        audioSource.PlayOneShot(soundContainer.giantStomp);
    }

    public void PlayBigJumpSound()
    {
        audioSource.PlayOneShot(soundContainer.giantJump);
    }

    public void PlayIceBigSwingSound()
    {
        audioSource.PlayOneShot(soundContainer.iceGiantAttack);
    }

    public void PlayBigSwingSound()
    {
        audioSource.PlayOneShot(soundContainer.bigSwing);
    }

    public void PlayIcicleDropSound()
    {
        audioSource.PlayOneShot(soundContainer.icicleDrop[Random.Range(0, soundContainer.icicleDrop.Length)]);
    }

    public void PlayFireBreathSound()
    {
        audioSource.PlayOneShot(soundContainer.fireBreath);
    }

    public void PlayScorchSound()
    {
        audioSource.PlayOneShot(soundContainer.scorch);
    }

    public void PlayTrollsummonSound()
    {
        audioSource.PlayOneShot(soundContainer.trollSummon[Random.Range(0, soundContainer.trollSummon.Length)]);
    }

    public void PlayWebShootSound()
    {
        audioSource.PlayOneShot(soundContainer.webshoot[Random.Range(0, soundContainer.webshoot.Length)]);
    }

    public void PlayEnergyBeamSound()
    {
        audioSource.PlayOneShot(soundContainer.energyBeam);
    }
    #endregion
    #region Skill Play Sound Methods
    public void PlayLevelUpSound()
    {
		audioSource.PlayOneShot (soundContainer.levelUp);
	}

	public void PlayMultiShotSound()
	{
		// Draws once per call. A skill that fires several shots gets a fresh variant only if it
		// calls this method for each shot.
		audioSource.PlayOneShot (soundContainer.multiShot[Random.Range(0,soundContainer.multiShot.Length)]);
	}

	public void PlayMultiAttackSound()
	{
		audioSource.PlayOneShot (soundContainer.multiAttack [Random.Range (0, soundContainer.multiAttack.Length)]);
	}

	public void PlayMeteoriteHitSound()
	{
		audioSource.PlayOneShot (soundContainer.meteoriteHit[Random.Range(0,soundContainer.meteoriteHit.Length)]);
	}

	//Bear Trap
	public void PlayBearTrapStepOnSound()
	{
		audioSource.PlayOneShot (soundContainer.bearTrapStepOn [Random.Range (0, soundContainer.bearTrapStepOn.Length)]);
	}

	public void PlayDragonFireBreathSound()
	{
		audioSource.PlayOneShot (soundContainer.dragonFireBreath [Random.Range (0, soundContainer.dragonFireBreath.Length)]);
	}

	/// <summary>
	/// There is no random pick here: the caller chooses the variant. An index outside 0 to
	/// cleaveHit.Length - 1 throws IndexOutOfRangeException.
	/// </summary>
	public void PlayCleaveHitSound(int index)
	{
		audioSource.PlayOneShot (soundContainer.cleaveHit [index]);
	}

	public void PlayCleaveSwingSound()
	{
		audioSource.PlayOneShot (soundContainer.cleaveSwing);
	}

	public void PlayWerewolfSummonSound()
	{
		audioSource.PlayOneShot (soundContainer.werewolfSummon);
	}

	public void PlayIceNovaSound()
	{
		audioSource.PlayOneShot (soundContainer.iceNova);
	}

	public void PlayFirestormSound()
	{
		audioSource.PlayOneShot (soundContainer.fireStorm);
	}

	public void PlayBossKickSound()
	{
		audioSource.PlayOneShot (soundContainer.bossKick);
	}

	public void PlayKickSound()
	{
		audioSource.PlayOneShot (soundContainer.kick);
	}

	public void PlaywanderingEyeSummonSound()
	{
		audioSource.PlayOneShot (soundContainer.summonWanderingEyeMinion);
	}

	public void PlayCounterAttackSound()
	{
		audioSource.PlayOneShot (soundContainer.counterAttack);
	}

	public void PlayParrySound()
	{
		audioSource.PlayOneShot (soundContainer.parry);
	}

	public void PlayRiposteSound()
	{
		audioSource.PlayOneShot (soundContainer.riposte);
	}

	public void PlaySuddenStrikeSound()
	{
		audioSource.PlayOneShot (soundContainer.suddenStrike);
	}

	public void PlayBleedingStrikeSound()
	{
		audioSource.PlayOneShot (soundContainer.bleedingStrike);
	}

	public void PlayShieldBashSound()
	{
		audioSource.PlayOneShot (soundContainer.shieldBash);
	}

	public void PlayPiercingAttackSound()
	{
		audioSource.PlayOneShot (soundContainer.piercingAttack);
	}

	public void PlayNetTrapSound()
	{
		audioSource.PlayOneShot (soundContainer.netTrap);
	}

	/// <summary>
	/// Plays the single bearTrap clip; PlayBearTrapStepOnSound draws from the separate
	/// bearTrapStepOn pool.
	/// </summary>
	public void PlayBearTrapSound()
	{
		audioSource.PlayOneShot (soundContainer.bearTrap);
	}

	public void PlayWeaponStrikeSound()
	{
		audioSource.PlayOneShot (soundContainer.weaponStrike);
	}

    public void PlayWarCrySound()
    {
        audioSource.PlayOneShot(soundContainer.warCry);
    }

	public void PlayHauntSound()
	{
		audioSource.PlayOneShot (soundContainer.haunt);
	}

	public void PlayArcaneMissileSound()
	{
		audioSource.PlayOneShot (soundContainer.arcaneMissiles [Random.Range (0, soundContainer.arcaneMissiles.Length)]);
	}

	public void PlayArcaneBlastSound()
	{
		audioSource.PlayOneShot (soundContainer.arcaneBlast);
	}

	public void PlayMagicShieldSound()
	{
		audioSource.PlayOneShot (soundContainer.magicShield);
	}

	public void PlayMagicSound()
	{
		audioSource.PlayOneShot (soundContainer.magic);
	}

	public void PlayBossTeleportSound()
	{
		// Boss teleport draws from a variant pool, while PlayTeleportSound and
		// PlayTeleportEnemySound each use one fixed clip.
		audioSource.PlayOneShot (soundContainer.teleportBoss[Random.Range(0,soundContainer.teleportBoss.Length)]);
	}

	public void PlayTeleportSound()
	{
		audioSource.PlayOneShot (soundContainer.teleport);
	}

	public void PlayLeechManaSound()
	{
		audioSource.PlayOneShot (soundContainer.leechMana);
	}

	public void PlayLeechLifeSound()
	{
		audioSource.PlayOneShot (soundContainer.leechLife);
	}

	public void PlayBlizzardSound()
	{
		audioSource.PlayOneShot (soundContainer.blizzard);
	}

	public void PlayBlizzardHitSound()
	{
		audioSource.PlayOneShot (soundContainer.blizzardHit);
	}

	public void PlayMindControlSound()
	{
		audioSource.PlayOneShot (soundContainer.mindControl);
	}

	public void PlayHealSound()
	{
		// ChangePitch only touches pitchAudioSource, so the heal clip, played on audioSource,
		// keeps that source's own pitch.
		ChangePitch ();

		audioSource.PlayOneShot (soundContainer.heal);
	}

	public void PlaySilencingStrikeSound()
	{
		audioSource.PlayOneShot (soundContainer.silencingStrike);
	}

	public void PlayTeleportEnemySound()
	{
		audioSource.PlayOneShot (soundContainer.teleportEnemy);
	}

    public void PlayIgnoreArmorSound()
    {
        audioSource.PlayOneShot(soundContainer.ignoreArmor);
    }

    //Summoner
    public void PlaySummonDemonSound()
	{
		audioSource.PlayOneShot (soundContainer.summonDemon);
	}

	public void PlayCrystalSummonSound()
	{
		audioSource.PlayOneShot (soundContainer.crystalSummon);
	}

	public void PlaySummonSkeletonSound()
	{
		audioSource.PlayOneShot (soundContainer.summonSkeleton);
	}

	public void PlayMeteoriteSound()
	{
		// Plays the single meterite clip; impact variants come from PlayMeteoriteHitSound.
		audioSource.PlayOneShot (soundContainer.meterite);
	}

	public void PlayPoisonCloudSound()
	{
		audioSource.PlayOneShot (soundContainer.poisonCloud);
	}

	public void PlaySummonImpSound()
	{
		audioSource.PlayOneShot (soundContainer.summonImp);
	}

	public void PlayBoneWallSound()
	{
		audioSource.PlayOneShot (soundContainer.boneWall);
	}

	//Rogue
	public void PlayPoisonousStrikeSound()
	{
		audioSource.PlayOneShot (soundContainer.poisonousStrike);
	}

	public void PlayStompSound()
	{
		// As with heal, the random pitch lands on pitchAudioSource while the stomp clip plays on
		// audioSource.
		ChangePitch ();

		audioSource.PlayOneShot (soundContainer.stomp);
	}

	public void PlayPoisonTrapSound()
	{
		ChangePitch ();

		audioSource.PlayOneShot (soundContainer.poisonTrap);
	}

	public void PlayThornDefenceSound()
	{
		audioSource.PlayOneShot (soundContainer.thornDefence);
	}

	public void PlaySlowSound()
	{
		audioSource.PlayOneShot (soundContainer.slow);
	}

	//Paladin
	public void PlayTargetedQuakeSound()
	{
		audioSource.PlayOneShot (soundContainer.targetedQuake);
	}

	public void PlayFortitudeSound()
	{
		ChangePitch ();

		audioSource.PlayOneShot (soundContainer.fortitude);
	}

	public void PlayThunderStormSound()
	{
		audioSource.PlayOneShot (soundContainer.thunderstorm);
	}

	public void PlayFireBallSound()
	{
		ChangePitch ();

		audioSource.PlayOneShot (soundContainer.fireBall);
	}

	public void PlayChargeSound()
	{
		audioSource.PlayOneShot (soundContainer.charge);
	}

	//Warlock
	public void PlayChainlightningSound()
	{
		ChangePitch ();

		audioSource.PlayOneShot (soundContainer.chainLightning[Random.Range(0,soundContainer.chainLightning.Length)]);
	}

	public void PlayDesumonSound()
	{
		audioSource.PlayOneShot (soundContainer.desumon);
	}

	public void PlayWhirlwindSound()
	{
		audioSource.PlayOneShot (soundContainer.whirlwind);
	}

	//Archer
	public void PlayLeapSound()
	{
		audioSource.PlayOneShot (soundContainer.leap);
	}

	public void PlayPiercingShotSound()
	{
		ChangePitch ();

		audioSource.PlayOneShot (soundContainer.piercingShot);
	}

	public void PlayBuckleUpSound()
	{
		ChangePitch ();

		audioSource.PlayOneShot (soundContainer.buckleUp);
	}

	public void PlayDaggerThrowSound()
	{
		ChangePitch ();

		audioSource.PlayOneShot (soundContainer.daggerThrow);
	}

	public void PlayRicochetingThrowSound()
	{
		ChangePitch ();

		audioSource.PlayOneShot (soundContainer.ricochetingThrow[Random.Range(0,soundContainer.ricochetingThrow.Length)]);
	}

	public void PlayPowerShotSound()
	{
		ChangePitch ();

		audioSource.PlayOneShot (soundContainer.powerShot);
	}

	public void PlayFrostBoltSound()
	{
		ChangePitch ();

		audioSource.PlayOneShot (soundContainer.frostBolt);
	}

	public void PlayIceSlabSound()
	{
		ChangePitch ();

		audioSource.PlayOneShot (soundContainer.iceSlab);
	}

	public void PlayMoveSound()
	{
		ChangePitch ();

		// Picks one walk variant per call; with two clips, each call has a 50% chance of either.
		audioSource.PlayOneShot (soundContainer.walk [Random.Range (0, soundContainer.walk.Length)]);
	}

	public void PlayEatSound()
	{
		ChangePitch ();

		audioSource.PlayOneShot (soundContainer.eatSounds [Random.Range (0, soundContainer.eatSounds.Length)]);
	}

	public void PlayDrinkSound()
	{
		ChangePitch ();

		// Eat and drink follow the move pattern: randomize the pitch source, then play a random
		// variant. With one clip in the pool, that clip always plays.
		audioSource.PlayOneShot (soundContainer.drinkSounds [Random.Range (0, soundContainer.drinkSounds.Length)]);
	}

	public void PlayAttackSound()
	{
		ChangePitch ();

		// Plays from the punch pool; sword and enemy attacks have their own methods below.
		audioSource.PlayOneShot (soundContainer.punch [Random.Range (0, soundContainer.punch.Length)]);
	}

	public void PlayEnemyAttackSound()
	{
		ChangePitch ();
		// The enemy, sword, shot and magic-shot methods follow the same pattern: randomize the
		// pitch source, then play one random variant on audioSource.
		audioSource.PlayOneShot (soundContainer.enemyAttack [Random.Range (0, soundContainer.enemyAttack.Length)]);
	}

	public void PlaySwordAttackSound()
	{
		ChangePitch ();
		audioSource.PlayOneShot (soundContainer.swordAttack [Random.Range (0, soundContainer.swordAttack.Length)]);
	}

	public void PlayShootSound()
	{
		ChangePitch ();
		audioSource.PlayOneShot (soundContainer.shot [Random.Range (0, soundContainer.shot.Length)]);
	}

	public void PlayMagicShootSound()
	{
		ChangePitch ();
		audioSource.PlayOneShot (soundContainer.magicShot [Random.Range (0, soundContainer.magicShot.Length)]);
	}

	public void PlayEnemyDeathSound()
	{
		ChangePitch ();
		// Routed through pitchAudioSource, so the pitch just drawn by ChangePitch applies here. A
		// draw of 0.9, for example, plays this clip slightly slower and lower.
		pitchAudioSource.PlayOneShot (soundContainer.enemyDeathSounds [Random.Range (0, soundContainer.enemyDeathSounds.Length)]);
	}

	public void PlayPlayerDeathSound()
	{
		// There is no ChangePitch call, so the player death clip plays at audioSource's current
		// pitch.
		audioSource.PlayOneShot(soundContainer.playerDeathSounds [Random.Range (0, soundContainer.playerDeathSounds.Length)]); 
	}

	public void PlayPlayerHurtSound()
	{
		ChangePitch ();
		// Picks the hurt pool by Global.player.type. Mage, Archer and Paladin use femaleHurt;
		// Warlock, Rogue, Warrior and Summoner use hurt. Any other value matches no case and plays
		// nothing.
		switch (Global.player.type) 
		{
		case CharactersEnums.Mage:
			pitchAudioSource.PlayOneShot (soundContainer.femaleHurt[Random.Range(0,soundContainer.femaleHurt.Length)]);
			break;
		case CharactersEnums.Archer:
			pitchAudioSource.PlayOneShot (soundContainer.femaleHurt[Random.Range(0,soundContainer.femaleHurt.Length)]);
			break;
		case CharactersEnums.Paladin:
			pitchAudioSource.PlayOneShot (soundContainer.femaleHurt[Random.Range(0,soundContainer.femaleHurt.Length)]);
			break;
		case CharactersEnums.Warlock:
			pitchAudioSource.PlayOneShot (soundContainer.hurt[Random.Range(0,soundContainer.hurt.Length)]);
			break;
		case CharactersEnums.Rogue:
			pitchAudioSource.PlayOneShot (soundContainer.hurt[Random.Range(0,soundContainer.hurt.Length)]);
			break;
		case CharactersEnums.Warrior:
			pitchAudioSource.PlayOneShot (soundContainer.hurt[Random.Range(0,soundContainer.hurt.Length)]);
			break;
		case CharactersEnums.Summoner:
			pitchAudioSource.PlayOneShot (soundContainer.hurt[Random.Range(0,soundContainer.hurt.Length)]);
			break;
		}

	}

	public void PlayMonsterHurtSound()
	{
		ChangePitch ();
		// Uses the same pitch source as enemy deaths, so monster hurt sounds vary in pitch too.
		pitchAudioSource.PlayOneShot (soundContainer.monsterHurt [Random.Range (0, soundContainer.monsterHurt.Length)]);
	}

	private void ChangePitch()
	{
		// The final pitch is drawn from 0.8 to 1.2, both ends inclusive for float Random.Range.
		// Since 1 is normal speed, 1.2 plays 20% faster and higher.
		pitchAudioSource.pitch = 1f;
		pitchAudioSource.pitch = Random.Range (0.8f, 1.2f);
	}

	private void SetPitchBack()
	{
		// Restores normal pitch on pitchAudioSource. ChangePitch does not call this, so the last
		// random pitch stays until the next ChangePitch or a call to this method.
		pitchAudioSource.pitch = 1f;
	}
	#endregion
}
