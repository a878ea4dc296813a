/*
 * Drops an ice storm on a target spot. At max gold level a meteorite first falls on the target,
 * hitting nearby enemies for a share of the caster's damage and leaving ice-flame hazards on free
 * floor tiles, which it records in freeTiles. DoAction then picks random floor tiles and enemies
 * within the skill radius, skips the recorded hazard tiles, and drops one shard on each through
 * SingleFireball. A shard hits the character on its tile and, at max level for a caster that isn't
 * a monster, splashes nearby enemies. The coroutine stops the caster's act 1.8 seconds after
 * DoAction.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BlizzardAction : SingleTargetSkillAction
{
    private Character target;
    private int tileCount;
    private int skillArea;
    private List<Vector3> freeTiles = new List<Vector3>();

    public BlizzardAction(Character source = null,
        BaseEntity target = null,
        params object[] actionParameters)
        : base(source, target, actionParameters)
    {
        targetEntity = target;
        // The use is logged when the action is built, before the coroutine runs.
        CombatLog.inst.AddText(TargetlessSkillLog());
    }

    public override IEnumerator Coroutine()
    {
        Global.characterSound.PlayBlizzardSound();

        tileCount = 0;
        // skillArea is the skill's radius, used as the half-extent of DoAction's search box.
        skillArea = SkillBook.inst.GetSkill(damageData.skillName).radius;

        // The first effect's first parameter caps how many shards fall.
        tileCount = (int)damageData.effects[0].parameters[0]; //give the tileCount

        if (currentSkill.maxLevel && currentSkill.isGoldSkill)
        {
            // The fall time is random between 1 and 1.8 seconds.
            float rndTime = UnityEngine.Random.Range(1f, 1.8f);
            GameObject meteorite;
            meteorite = GameObject.Instantiate(ResourceManager.GetObject<GameObject>("CFX3_Ice_Meteorite")) as GameObject;
            meteorite.transform.parent = Global.levelGeometry.transform;
            // The meteorite starts 5 units back on x, 5 forward on z and 10 up, then falls
            // diagonally to just below floor level.
            meteorite.transform.position = new Vector3(targetEntity.gameObject.transform.position.x - 5.0f, 10.0f, targetEntity.gameObject.transform.position.z + 5.0f);

            LeanTween.move(meteorite, new Vector3(targetEntity.gameObject.transform.position.x, -0.1f, targetEntity.gameObject.transform.position.z), rndTime).setEase(LeanTweenType.easeInSine).onComplete = (() =>
            {
                GameObject.Destroy(meteorite);
                GameObject itemToSpawn;
                itemToSpawn = GameObject.Instantiate(ResourceManager.GetObject<GameObject>("CFX3_Blizzard3")) as GameObject;
                itemToSpawn.transform.parent = Global.levelGeometry.transform;
                itemToSpawn.transform.position = new Vector3(targetEntity.gameObject.transform.position.x, 0.2f, targetEntity.gameObject.transform.position.z);

                // Half-extents of 2 reach 2 units from the target on every axis.
                Collider[] colliders = Physics.OverlapBox(new Vector3(targetEntity.gameObject.transform.position.x, targetEntity.gameObject.transform.position.y, targetEntity.gameObject.transform.position.z), new Vector3(2, 2, 2));

                for (int i = 0; i < colliders.Length; i++)
                {
                    if (colliders[i].gameObject.GetComponentInChildren<UpdateCharacterRoom>() != null)
                    {
                        UpdateCharacterRoom characterScript = colliders[i].gameObject.GetComponentInChildren<UpdateCharacterRoom>();
                        target = characterScript.thisCharacter;

                        // Characters of the caster's entity type and prisoners are skipped.
                        if (this.sourceCharacter.entityType != target.entityType && !(target.behavior is PrisonerBehavior))
                        {
                            target = characterScript.thisCharacter;

                            // Meteor damage is 40 percent of the caster's current weapon damage,
                            // rounded; for example, 25 damage gives 10.
                            BuffEffect eff = new BuffEffect("Blizzard", 0.4f, BuffEffectType.Health, ElementType.Water, BuffEffectSource.Skill, "Meteorite", 0, true, false);
                            DamageData tempDamage = new DamageData(ElementType.Water, "Blizzard", true, false, false);
                            eff.effectValue = Mathf.RoundToInt(this.sourceCharacter.GetDamage(this.sourceCharacter.weaponDamageType, this.sourceCharacter is Player).damageValue * eff.modifier);
                            tempDamage.effects.Add(eff);

                            tempDamage.skill = this.currentSkill;
                            tempDamage.sourceCharacter = this.sourceCharacter; 
                            target.AddDamage(tempDamage);

                            CheckTargetCharacterHp(target);

                            if (!target.reflected)
                            {
                                CombatLog.inst.AddText(UseAoESkill(sourceCharacter, target, tempDamage));
                            }
                        }
                    }
                    // Floors are checked on every collider, whether or not a character stood
                    // there. Only revealed floor with nothing above it gets a hazard.
                    FloorScript tempFloor = colliders[i].gameObject.GetComponentInChildren<FloorScript>();
                    if (tempFloor != null && tempFloor.entityAbove == null && tempFloor.entity.isRevealed)
                    {
                        freeTiles.Add(tempFloor.gameObject.transform.position);

                        var itemPrefab = ResourceManager.GetObject<GameObject>("CFX_IceFlame");
                        var firestorm = GameObject.Instantiate(itemPrefab) as GameObject;
                        firestorm.name = "Blizzard";

                        firestorm.transform.parent = Global.levelGeometry.transform;
                        firestorm.transform.position = tempFloor.gameObject.transform.position;
                        firestorm.transform.localScale = new Vector3(1, 1, 1);

                        // A small trigger box is added, offset 0.4 along local z, and
                        // SetOnFireControl gets a duration of 3, the caster as master and water
                        // damage.
                        firestorm.AddComponent<BoxCollider>();
                        firestorm.GetComponent<BoxCollider>().size = new Vector3(0.1f, 0.1f, 0.1f);
                        firestorm.GetComponent<BoxCollider>().center = new Vector3(0, 0, -0.4f);
                        firestorm.GetComponent<BoxCollider>().isTrigger = true;

                        firestorm.AddComponent<SetOnFireControl>();
                        firestorm.GetComponent<SetOnFireControl>().duration = 3;
                        firestorm.GetComponent<SetOnFireControl>().master = sourceCharacter;
                        firestorm.GetComponent<SetOnFireControl>().damage = new DamageData(ElementType.Water, "Meteorite", true, false, false);
                    }
                }
            });
            // The coroutine waits the meteor's flight time before DoAction, which reads the
            // freeTiles that the landing fills.
            yield return new WaitForSeconds(rndTime);
        }

        DoAction();

        yield return new WaitForSeconds(1.8f);
        sourceCharacter.StopAct();
        status = ActionStatus.Finished;
    }

    private void DoAction()
    {
        Collider[] colliders = Physics.OverlapBox(new Vector3(targetEntity.gameObject.transform.position.x, targetEntity.gameObject.transform.position.y, targetEntity.gameObject.transform.position.z), new Vector3(skillArea, skillArea, skillArea));
        Vector2 pos;
        List<GameObject> areaObjects = new List<GameObject>();

        for (int i = 0; i < colliders.Length; i++)
        {
            // Candidates are colliders whose name contains Floor, or characters of another entity
            // type; && binds tighter than ||.
            if (colliders[i].gameObject.name.Contains("Floor") || colliders[i].gameObject.GetComponentInChildren<UpdateCharacterRoom>() != null && colliders[i].gameObject.GetComponentInChildren<UpdateCharacterRoom>().thisCharacter.entityType != sourceCharacter.entityType)
            {
                pos = new Vector2(Mathf.Abs(colliders[i].gameObject.transform.position.x), colliders[i].gameObject.transform.position.z);

                // Floors count only when the collision map check passes, while characters always
                // count.
                if (!PathController.GetColisionMapState(pos, 1) || colliders[i].gameObject.GetComponentInChildren<UpdateCharacterRoom>() != null)
                {
                    areaObjects.Add(colliders[i].gameObject);
                }
            }
        }

        // Each tile that already holds an ice flame removes one matching candidate, so shards fall
        // elsewhere.
        for (int i = 0; i < freeTiles.Count; i++)
        {
            for (int j = 0; j < areaObjects.Count; j++)
            {
                if (freeTiles[i] == areaObjects[j].transform.position)
                {
                    areaObjects.RemoveAt(j);
                    break;
                }
            }
        }

        List<GameObject> tempList = new List<GameObject>();

        // The shard count is clamped to the number of candidates; for example, a tileCount of 5
        // with 3 candidates gives 3 shards.
        if (areaObjects.Count < tileCount)
        {
            tileCount = areaObjects.Count;
        }

        for (int i = 0; i < tileCount; i++)
        {
            // Picks are made without replacement, so no candidate gets two shards.
            int x = UnityEngine.Random.Range(0, areaObjects.Count);
            tempList.Add(areaObjects[x]);
            areaObjects.RemoveAt(x);
        }

        for (int i = 0; i < tempList.Count; i++)
        {
            SingleFireball(tempList[i].gameObject.transform.position);
        }
    }

    private void SingleFireball(Vector3 coor)
    {
        var itemPrefab = ResourceManager.GetObject<GameObject>("CFX3_Blizzard1");
        var firestorm1 = GameObject.Instantiate(itemPrefab) as GameObject;
        firestorm1.transform.parent = Global.levelGeometry.transform;
        // Shards start from the same offset as the meteorite: 5 back, 10 up and 5 forward of their
        // tile.
        firestorm1.transform.position = new Vector3(coor.x - 5.0f, 10.0f, coor.z + 5.0f);
        float rndTime = UnityEngine.Random.Range(1f, 1.8f);

        LeanTween.move(firestorm1, new Vector3(coor.x, -0.1f, coor.z), rndTime).setEase(LeanTweenType.easeInSine).onComplete = (() =>
        {
            GameObject.Destroy(firestorm1);
            target = null;

            GameObject itemToSpawn;
            itemToSpawn = GameObject.Instantiate(ResourceManager.GetObject<GameObject>("CFX3_Blizzard2")) as GameObject;
            itemToSpawn.transform.parent = Global.levelGeometry.transform;
            itemToSpawn.transform.position = new Vector3(coor.x, 0.2f, coor.z);

            // A tiny box at floor height catches only a character standing on this tile.
            Collider[] colliders = Physics.OverlapBox(new Vector3(coor.x, 0f, coor.z), new Vector3(0.1f, 0.1f, 0.1f));

            for (int i = 0; i < colliders.Length; i++)
            {
                if (colliders[i].gameObject.GetComponentInChildren<UpdateCharacterRoom>() != null)
                {
                    UpdateCharacterRoom characterScript = colliders[i].gameObject.GetComponentInChildren<UpdateCharacterRoom>();
                    target = characterScript.thisCharacter;

                    if (sourceCharacter.entityType != target.entityType && !(target.behavior is PrisonerBehavior))
                    {
                        // Every direct hit reuses the first damage effect object rather than a
                        // copy.
                        BuffEffect eff = damageData.effects[0];
                        DamageData tempDamage = new DamageData(ElementType.Water, "Blizzard", true, false, false);
                        tempDamage.effects.Add(eff);
                        tempDamage.skill = currentSkill;
                        tempDamage.sourceCharacter = sourceCharacter;
                        target.AddDamage(tempDamage);

                        CheckTargetCharacterHp(target);

                        if (!target.reflected)
                        {
                            CombatLog.inst.AddText(UseAoESkill(sourceCharacter, target, tempDamage));
                        }
                        Global.characterSound.PlayBlizzardHitSound();
                    }
                }
            }

            // The splash box reaches 1 unit on x and z around the tile.
            colliders = Physics.OverlapBox(new Vector3(coor.x, 0f, coor.z), new Vector3(1f, 0.1f, 1f));

            if (currentSkill.maxLevel && !(sourceCharacter is Monster))
            {
                // The splash value is the negative rounded product of the second effect's modifier
                // and the first effect's value; for example, 0.5 and 20 give -10.
                damageData.effects[1].effectValue = -Mathf.RoundToInt(damageData.effects[1].modifier * damageData.effects[0].effectValue);
                Character splashTarget = null;

                for (int i = 0; i < colliders.Length; i++)
                {
                    if (colliders[i].gameObject.GetComponentInChildren<UpdateCharacterRoom>() != null)
                    {
                        UpdateCharacterRoom characterScript = colliders[i].gameObject.GetComponentInChildren<UpdateCharacterRoom>();
                        splashTarget = characterScript.thisCharacter;

                        // target is cleared for each shard and set by this shard's direct-hit check,
                        // so that character is excluded from this splash.
                        if (sourceCharacter.entityType != splashTarget.entityType
                            && (target == null || splashTarget != target)
                            && !(splashTarget.behavior is PrisonerBehavior))
                        {
                            BuffEffect eff = damageData.effects[1];
                            DamageData tempDamage = new DamageData(ElementType.Water, "Blizzard", true, false, false);
                            tempDamage.effects.Add(eff);
                            tempDamage.skill = currentSkill;
                            tempDamage.sourceCharacter = sourceCharacter;
                            splashTarget.AddDamage(tempDamage);

                            CheckTargetCharacterHp(splashTarget);

                            if (!splashTarget.reflected)
                            {
                                CombatLog.inst.AddText(UseAoESkill(sourceCharacter, splashTarget, tempDamage));
                            }
                            Global.characterSound.PlayBlizzardHitSound();
                        }
                    }
                }
            }
        });
    }

    public override void ActionLog()
    {

    }
}
