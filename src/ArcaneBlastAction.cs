/// <summary>
/// Hits everything around the caster within a radius taken from the skill parameters. Colliders
/// found by a sphere overlap are mapped to floor tiles, and the entities on them are split into
/// character victims and quest items. Any entity whose tile path from the caster is blocked by
/// another entity is then dropped. A particle effect sized to the radius is spawned, quest items
/// and every victim of a different entityType than the caster are damaged and logged, and after 0.5
/// s the particle loops stop and the action finishes. Setting status then runs the base class's
/// desummon pass over victims.
/// </summary>
public class ArcaneBlastAction : AoeSkillAction
{

    private int radius;
    private System.Collections.Generic.List<QuestInteractableEntity> questItems = new System.Collections.Generic.List<QuestInteractableEntity>();
    public ArcaneBlastAction(Character source = null, BaseEntity target = null, params object[] actionParameters)
        : base(source, target, actionParameters)
    {
        // This value is overwritten at the start of Coroutine from actionParams.
        radius = currentSkill.radius;
    }

    public override System.Collections.IEnumerator Coroutine()
    {
        Global.characterSound.PlayArcaneBlastSound();
        // Max level reads parameter index 2, otherwise index 1; the value is cast to int and used
        // as the sphere radius.
        if (currentSkill.maxLevel)
        {
            radius = (int)currentSkill.actionParams[2];
        }
        else
        {
            radius = (int)currentSkill.actionParams[1];
        }

        // The third argument is passed to OverlapSphere as the layer mask.
        UnityEngine.Collider[] hitColliders = UnityEngine.Physics.OverlapSphere(sourceCharacter.position, radius, 4352);

        // floors is parallel to hitColliders; an entry stays null when that collider has no
        // FloorScript child.
        FloorScript[] floors = new FloorScript[hitColliders.Length];

        for (int i = 0; i < floors.Length; i++)
        {
            floors[i] = hitColliders[i].GetComponentInChildren<FloorScript>();
        }
        for (int i = 0; i < floors.Length; i++)
        {
            if (floors[i] != null)
            {
                BaseEntity tempEntity = floors[i].entityAbove;
                if (tempEntity != null)
                {
                    // Only the caster is excluded here; allies are kept and are filtered out by
                    // entityType when damage is applied.
                    if (tempEntity is Character && tempEntity != sourceCharacter)
                    {
                        victims.Add(tempEntity as Character);
                    }
                    else if (tempEntity is QuestInteractableEntity)
                    {
                        questItems.Add(tempEntity as QuestInteractableEntity);
                    }
                }
            }
        }

        for (int i = 0; i < questItems.Count; i++)
        {
            // A null path, or any tile on it holding an entity other than this item, removes the
            // item; the i-- keeps the loop on the element that shifted into slot i.
            FloorScript[] floorBetweenTarget = currentSkill.GetTilesBetweenTarget(sourceCharacter, questItems[i]);
            if (floorBetweenTarget != null)
            {
                for (int j = 0; j < floorBetweenTarget.Length; j++)
                {
                    if (floorBetweenTarget[j].entityAbove != null && floorBetweenTarget[j].entityAbove != questItems[i])
                    {
                        questItems.RemoveAt(i);
                        i--;
                        break;
                    }
                }
            }
            else
            {
                questItems.RemoveAt(i);
                i--;
            }
        }

        // Same blocking test for characters, so a victim standing behind another entity takes no
        // damage.
        for (int i = 0; i < victims.Count; i++)
        {
            FloorScript[] floorBetweenTarget = currentSkill.GetTilesBetweenTarget(sourceCharacter, victims[i]);
            if (floorBetweenTarget != null)
            {
                for (int j = 0; j < floorBetweenTarget.Length; j++)
                {
                    if (floorBetweenTarget[j].entityAbove != null && floorBetweenTarget[j].entityAbove != victims[i])
                    {
                        victims.RemoveAt(i);
                        i--;
                        break;
                    }
                }
            }
            else
            {
                victims.RemoveAt(i);
                i--;
            }
        }

        UnityEngine.GameObject arcaneBlast = UnityEngine.Object.Instantiate(ResourceManager.GetObject<UnityEngine.GameObject>("ArcaneBlastEffect"));
        arcaneBlast.transform.position = new UnityEngine.Vector3(sourceCharacter.position.x, 0.4f, sourceCharacter.position.z);
        UnityEngine.ParticleSystem arcaneBlastStars = null;
        UnityEngine.Transform[] ch = arcaneBlast.GetComponentsInChildren<UnityEngine.Transform>();
        for (int i = 0; i < ch.Length; i++)
        {
            if (ch[i].name == "CFX3 Stars")
            {
                arcaneBlastStars = ch[i].gameObject.GetComponent<UnityEngine.ParticleSystem>();
            }
        }
        UnityEngine.ParticleSystem particleSystem = arcaneBlast.GetComponent<UnityEngine.ParticleSystem>();
        // A radius of 2 gives a start size of 8.
        particleSystem.startSize = radius * 4;

        for (int i = 0; i < questItems.Count; i++)
        {
            IQuestInteractableEntityController controller = questItems[i].gameObject.GetComponentInChildren<IQuestInteractableEntityController>();
            controller.AddDamage(damageData);
        }

        for (int i = 0; i < victims.Count; i++)
        {
            Character vic = victims[i];
            if (victims[i].entityType != sourceCharacter.entityType)
            {
                // damageData is reassigned on each hit, so every later victim receives the data
                // returned by the previous one.
                damageData = victims[i].AddDamage(damageData);
                CheckTargetCharacterHp(victims[i]);
                CheckTargetCombat(victims[i]);
                // Each coordinate is truncated to int before subtracting, so x values of 3.7 and
                // 1.2 give 3 - 1 = 2.
                int positionX = (int)(victims[i].gameObject.transform.position.x) - (int)(sourceCharacter.gameObject.transform.position.x);
                int positionZ = (int)(victims[i].gameObject.transform.position.z) - (int)(sourceCharacter.gameObject.transform.position.z);
                HitAnimation(victims[i], positionX, positionZ);
                CombatLog.inst.AddText(UseAoESkill(sourceCharacter, victims[i], damageData));
            }
        }
        yield return new UnityEngine.WaitForSeconds(0.5f);
        // Turning off looping lets the particles already emitted play out instead of cutting them
        // off.
        particleSystem.loop = false;
        arcaneBlastStars.loop = false;
        sourceCharacter.StopAct();
        // Setting status triggers the desummon check in AoeSkillAction over the victims gathered
        // above.
        status = ActionStatus.Finished;

        yield return new UnityEngine.WaitForEndOfFrame();
    }
    public override void ActionLog()
    {
        // Each hit is logged inside Coroutine, so there is nothing to add here.
        return;
    }

   
}
