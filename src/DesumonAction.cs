/*
 * Removes a summoned minion from play. It clears the minion from its boss master's minion list,
 * sinks it into the ground with a soul effect, and refunds mana and a summon charge to the
 * master's matching skill. After a second it removes the minion from room and dungeon lists, frees
 * its collision tiles and zeroes its health. After another second it destroys the object and
 * refreshes the player's path highlight if needed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DesumonAction : BaseAction{

    public DesumonAction(Character source, BaseEntity target = null, params object[] actionParameters) : base(source, target, actionParameters){}

    public override IEnumerator Coroutine(){
        if (sourceCharacter.behavior.master != null && sourceCharacter.behavior.master.behavior is BossBehavior) {
            BossBehavior tempBossBehaviour = sourceCharacter.behavior.master.behavior as BossBehavior;

            if (tempBossBehaviour.minions != null) {
                // Only the first slot holding this minion is cleared; the slot is set to null
                // rather than removed, so the array length is unchanged.
                for (int i = 0; i < tempBossBehaviour.minions.Length; i++) {
                    if (tempBossBehaviour.minions[i] == sourceCharacter) {
                        tempBossBehaviour.minions[i] = null;
                        break;
                    }
                }
            }
        }

        Global.characterSound.PlayDesumonSound();
        // The desumoning flag stays true for the whole two-second removal and is cleared just
        // before the object is destroyed.
        sourceCharacter.desumoning = true;
        LeanTween.moveLocalY(sourceCharacter.chip.gameObject, -1f, 1.0f);

        GameObject effect = (GameObject)GameObject.Instantiate(ResourceManager.GetObject<GameObject>("CFX2_Soul"));
        effect.transform.position = sourceCharacter.gameObject.transform.position;
        // Parenting the soul effect keeps it with the minion while it sinks and destroys it with
        // the minion.
        effect.transform.parent = sourceCharacter.gameObject.transform;

        if (sourceCharacter.behavior.master != null)
        {
            BaseSkill[] masterSkills = sourceCharacter.behavior.master.skills;
            for (int i = 0; i < masterSkills.Length; i++)
            {
                // The master skill is matched by its name containing the minion's type name; only
                // the first match is used, because of the break below.
                if (masterSkills[i] != null && masterSkills[i].name.Contains(sourceCharacter.type.ToString()))
                {
                    int index;

                    // Chooses which action parameter holds the summon count. For Skeleton it is 1
                    // by default, 2 if the skill is gold or max level, and 3 if both. For Imp it
                    // is 2 at max level, else 1. For other types it is 2 if gold, else 1.
                    if (sourceCharacter.type == CharactersEnums.Skeleton)
                    {
                        index = 1;

                        if (masterSkills[i].isGoldSkill && masterSkills[i].maxLevel)
                        {
                            index = 3;
                        }
                        else if (masterSkills[i].isGoldSkill || masterSkills[i].maxLevel)
                        {
                            index = 2;
                        }
                    }
                    else if (sourceCharacter.type == CharactersEnums.Imp)
                    {
                        index = masterSkills[i].maxLevel ? 2 : 1;
                    }
                    else
                    {
                        index = masterSkills[i].isGoldSkill ? 2 : 1;
                    }


                    // Refunds mana in proportion to remaining health, capped at the master's max.
                    // For example, 30 of 60 health and a mana cost of 10 gives round(0.5 × 10) = 5
                    // mana. A minion at 0 health refunds nothing.
                    if (sourceCharacter.health.current > 0)
                    {
                        int something = Mathf.RoundToInt(((float)sourceCharacter.health.current / (float)sourceCharacter.health.max) * (float)masterSkills[i].manaCost);
                        Resource masterMana = sourceCharacter.behavior.master.mana;
                        if (masterMana.current + something <= sourceCharacter.behavior.master.mana.max)
                        {
                            masterMana.current = masterMana.current + something;
                        }
                        else
                        {
                            masterMana.current = masterMana.max;
                        }
                    }

                    // Gives the master back one summon in the chosen slot, then clamps it. An Imp
                    // is capped at 2 + index. A Skeleton is capped at index, so at index 3 a value
                    // of 3 becomes 4 and is set back to 3.
                    masterSkills[i].actionParams[index] = (int)masterSkills[i].actionParams[index] + 1;


                    if (sourceCharacter.type == CharactersEnums.Imp && ((int)masterSkills[i].actionParams[index] > 2 + index))
                    {
                        masterSkills[i].actionParams[index] = 2 + index;
                    }
                    else if (sourceCharacter.type == CharactersEnums.Skeleton && (int)masterSkills[i].actionParams[index] > index)
                    {
                        masterSkills[i].actionParams[index] = index;
                    }

                    break;
                }
                else if (masterSkills[i] != null && masterSkills[i].name == "Summon Minions" && sourceCharacter.type == CharactersEnums.WanderingEyesSummonedMinion)
                {
                    masterSkills[i].actionParams[1] = (int)masterSkills[i].actionParams[1] + 1;
                }
            }
        }

        yield return new WaitForSeconds(1f);

        // If the mouse-over range highlight is showing this minion's tile, it is cleared before
        // the minion disappears.
        if (Global.isHighlightMonsterRangeCurrentTile != null && sourceCharacter.location == Global.isHighlightMonsterRangeCurrentTile.entity.location) {
            Global.isHighlightMonsterRangeCurrentTile.HighlightMonstersAttackRangeMouseExit();
        }

        sourceCharacter.room.characters.Remove(sourceCharacter);
        Global.dungeonController.characters.Remove(sourceCharacter);

        // Marks the minion's tiles, sized by gridSize, as not blocked so others can path through
        // them.
        PathController.ChangeCollisionMapTileState(
            new CollisionElement[] { new CollisionElement(sourceCharacter.location, false, sourceCharacter.gridSize) });

        sourceCharacter.health.current = 0;

        yield return new WaitForSeconds(1f);

        sourceCharacter.desumoning = false;
        GameObject.Destroy(sourceCharacter.gameObject);

        // Recomputes the player's movement highlight only while in combat with movement left,
        // since the freed tiles may open new paths.
        if (Global.player.distanceLeft > 0 && Global.player.inCombat) {
            PathHighlight playerHighlight = Global.player.gameObject.GetComponentInChildren<PathHighlight>();
            playerHighlight.ClearHighlight();
            playerHighlight.UpdateHighlight();
        }
    }

    public override void ActionLog ()
    {
    }
}
