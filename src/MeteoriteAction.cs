/*
 * Drops a meteor onto the target and resolves all hits when it lands. On impact, a box whose
 * half-size equals the skill radius gathers colliders around the target. Quest entities on those
 * tiles are damaged only if the path from the caster is clear, and characters other than the
 * caster and prisoners are damaged and logged. At max level, revealed tiles are set on fire. The
 * usage line is logged at cast and per-target lines at impact, so ActionLog stays empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class MeteoriteAction : SingleTargetSkillAction
{
	/// <summary>
	/// Reused for each character hit inside the impact callback.
	/// </summary>
	Character target;
	/// <summary>
	/// Filled during impact; entries without a clear path from the caster are removed before damage
	/// is applied.
	/// </summary>
	List<QuestInteractableEntity> questItems = new List<QuestInteractableEntity>();
	public MeteoriteAction(Character source = null, BaseEntity target = null, params object[] actionParameters) : base(source, target, actionParameters)
	{
		animationTime = 2;
	}

	public override IEnumerator Coroutine()
	{
		Global.characterSound.PlayMeteoriteSound();
		UsageLog();

		GameObject meteorite = GameObject.Instantiate(ResourceManager.GetObject<GameObject>("CFX3_Meteorite"));
		meteorite.transform.parent = Global.levelGeometry.transform;
		// Starts 5 units back on x, 5 forward on z and 10 units up. It then falls to just below
		// the target's position over animationTime with an ease-in, speeding up as it drops.
		meteorite.transform.position = new Vector3(targetEntity.gameObject.transform.position.x - 5, 10, targetEntity.gameObject.transform.position.z + 5);

		LeanTween.move(meteorite, new Vector3(targetEntity.gameObject.transform.position.x, -0.1f, targetEntity.gameObject.transform.position.z), animationTime).setEase(LeanTweenType.easeInSine).onComplete = delegate ()
		{
			Global.characterSound.PlayMeteoriteHitSound();

			GameObject.Destroy(meteorite);
			//Creating exploding effect
			GameObject hit = GameObject.Instantiate(ResourceManager.GetObject<GameObject>("CFX3_MeteoriteHit"));
			hit.transform.parent = Global.levelGeometry.transform;
			hit.transform.position = new Vector3(targetEntity.gameObject.transform.position.x, 0.2f, targetEntity.gameObject.transform.position.z);

			//Calculating vicinity characters
			Collider[] surrounding = Physics.OverlapBox(new Vector3(targetEntity.gameObject.transform.position.x, targetEntity.gameObject.transform.position.y, targetEntity.gameObject.transform.position.z), new Vector3((float)currentSkill.radius, (float)currentSkill.radius, (float)currentSkill.radius));
			FloorScript[] landScripts = new FloorScript[surrounding.Length];

			//Retrieving floor scripts
			for (int i = 0; i < landScripts.Length; i++)
			{
				landScripts[i] = surrounding[i].gameObject.GetComponentInChildren<FloorScript>();
			}

			for (int i = 0; i < landScripts.Length; i++)
			{
				if (landScripts[i] != null)
				{
					var landTarget = landScripts[i].entityAbove;
					if (landTarget != null && landTarget is QuestInteractableEntity)
					{
						questItems.Add(landTarget as QuestInteractableEntity);
					}
				}
			}

			//Removing those that are not visible
			for (int i = 0; i < questItems.Count; i++)
			{
				FloorScript[] tiles = currentSkill.GetTilesBetweenTarget(sourceCharacter, questItems[i]);

				if (tiles != null)
				{
					for (int j = 0; j < tiles.Length; j++)
					{
						if (tiles[j].entityAbove != null)
						{
							if (tiles[j].entityAbove != questItems[i])
							{
								questItems.RemoveAt(i);
								i--;
								break;
							}
						}
					}
				}
				else
				{
					questItems.RemoveAt(i);
					i--;
				}
			}

			for (int i = 0; i < questItems.Count; i++)
			{
				IQuestInteractableEntityController controller = questItems[i].gameObject.GetComponentInChildren<IQuestInteractableEntityController>();
				controller.AddDamage(damageData);
				CombatLog.inst.AddText(UseAoESkill(sourceCharacter, questItems[i], damageData));
			}
			//Iterating the characters
			for (int i = 0; i < surrounding.Length; i++)
			{
				//Checking if the current surrounding objects are a character
				if (surrounding[i].gameObject.GetComponentInChildren<UpdateCharacterRoom>() != null)
				{
					UpdateCharacterRoom room = surrounding[i].gameObject.GetComponentInChildren<UpdateCharacterRoom>();
					target = room.thisCharacter;

					// The caster is never hit by its own meteor, and characters with
					// PrisonerBehavior are spared.
					if (sourceCharacter != target && !(target.behavior is PrisonerBehavior))
					{
						target = room.thisCharacter;

					
						target.AddDamage(damageData);
						CheckTargetCharacterHp(target);

						// A dodged hit still goes through AddDamage and the health check but
						// writes no log line.
						if (!damageData.isDodged)
						{
							CombatLog.inst.AddText(UseAoESkill(sourceCharacter, target, damageData));
						}
					}
				}

				FloorScript tile = surrounding[i].gameObject.GetComponentInChildren<FloorScript>();
				//Ignite ground on max level
				if (currentSkill.maxLevel && tile != null)
				{
					if(tile.entity.isRevealed)
                    {
						// Because && binds tighter than ||, a tile qualifies if nothing stands on
						// it or a non-prisoner character stands on it; any other entity above the
						// tile stops the fire.
						if (tile.entityAbove == null || (tile.entityAbove != null && tile.entityAbove is Character) && (!(((Character)tile.entityAbove).behavior is PrisonerBehavior)))
						{
							GameObject fire = GameObject.Instantiate(ResourceManager.GetObject<GameObject>("CFX_MeteorFire"));

							DamageData fireDmg = new DamageData(ElementType.Fire, "Set on fire", true);

							BuffEffect setOnFire = new BuffEffect("Meteorite", .2f, BuffEffectType.Health, ElementType.Fire, BuffEffectSource.Skill, "Set on Fire");
							fireDmg.effects.Add(setOnFire);

							fire.name = "Meteorite";
							fire.transform.parent = Global.levelGeometry.transform;
							fire.transform.position = tile.gameObject.transform.position;

							fire.transform.localScale = new Vector3(1, 1, 1);
							// The fire gets a small trigger collider and a SetOnFireControl
							// holding its duration, the caster as master, a Fire damage with one
							// 0.2 health effect, and this action.
							fire.AddComponent<BoxCollider>();
							fire.GetComponent<BoxCollider>().size = new Vector3(0.1f, 0.1f, 0.1f);
							fire.GetComponent<BoxCollider>().center = new Vector3(0, 0, 0);
							fire.GetComponent<BoxCollider>().isTrigger = true;
							fire.AddComponent<SetOnFireControl>();
							fire.GetComponent<SetOnFireControl>().duration = currentSkill.maxLevel ? 4 : 5;
							fire.GetComponent<SetOnFireControl>().master = sourceCharacter;
							fire.GetComponent<SetOnFireControl>().damage = fireDmg;
							fire.GetComponent<SetOnFireControl>().meteoriteAction = this;
						}
					}
				}
			}
		};

		// Waits the same animationTime as the fall, then stops the caster and finishes.
		yield return new WaitForSeconds(animationTime);

		//Stop action of source and end
		sourceCharacter.StopAct();


		// Set status to finished
		status = ActionStatus.Finished;
	}

	void UsageLog()
	{
		List<CombatLogText> combatLogText = new List<CombatLogText>();

		//source.name + " uses " + damage.skillName
		combatLogText.Add(new CombatLogText((sourceCharacter == Global.player) ? "You" : sourceCharacter.name, CombatLog.inst.casterColor));
		combatLogText.Add(new CombatLogText((sourceCharacter == Global.player) ? "use " : "uses "));
		combatLogText.Add(new CombatLogText(damageData.skillName, CombatLog.inst.skillNameColor));

		CombatLog.inst.AddText(combatLogText);
	}

	/// <summary>
	/// Public wrapper around CheckTargetCharacterHp; the fire objects created above hold this
	/// action through meteoriteAction.
	/// </summary>
	public void CheckTargetHP(Character character)
    {
		CheckTargetCharacterHp(character);
    }

	/// <summary>
	/// Empty because UsageLog and the impact callback already write the log entries.
	/// </summary>
	public override void ActionLog()
	{
	}
}
