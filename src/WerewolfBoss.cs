/*
 * Controls a werewolf boss that summons up to two minions during combat and otherwise chases,
 * attacks, walks to an aggro point or patrols. Its first combat turn with a target sets slot
 * cooldowns of 0 and 4 and subscribes CooldownCounter to the turn-change event, which OnDestroy
 * removes. An empty slot whose cooldown has run out freezes every cooldown and queues a summon on
 * the free same-room tile closest to the target. The summon is logged in Monstropedia and the turn
 * ends there. A frozen empty slot restarts at 4.
 */
using System;

using UnityEngine;
using System.Collections.Generic;

public class WerewolfBoss : BossBehavior
{
    private bool previousCombatState;
    CharactersEnums minionType = CharactersEnums.WerewolfMinion;
    int[] cooldowns = new int[2]; // max 2 minions
    /// <summary>
    /// Set on the first combat turn with a target, so the setup and the event subscription happen
    /// only once per instance.
    /// </summary>
    private bool cooldownCounterSubscribed;

    public WerewolfBoss(Monster character) : base(character)
    {
        enterCombatRange = 10;
        endCombatRange = 15;
        previousCombatState = character.inCombat;
        minions = new Character[2];
    }

    public WerewolfBoss(int characterID) : base(characterID)
    {
        enterCombatRange = 10;
        endCombatRange = 15;
        minions = new Character[2];
    }


    public override void Decide()
    {
        if (currentIncapacity != 0)
        {
            currentIncapacity--;
            character.distanceLeft = 0;
            character.OffensiveAction = true;
            return;
        }
        if (character == null)
            return;
        if (!character.room.roomRevealed)
            return;
        if (character.inCombat)
            target = GetTarget(character);
        else
        {
            target = null;
            character.ClearActions();
        }

        if (target != null)
        {
            // spawn minion
            if (character.inCombat)
            {
                if (!cooldownCounterSubscribed)
                {
                    cooldownCounterSubscribed = true;
                    enterCombatRange = 10;
                    endCombatRange = 15;
                    minions = new Character[2]; // max 2 minions
                    minionType = CharactersEnums.WerewolfMinion;
                    // Slot 0 is ready at once; slot 1 becomes ready after four turn changes.
                    cooldowns = new int[2] { 0, 4 };
                    Global.dungeonController.onTurnChange += CooldownCounter;
                }
                // Slots are checked in order, and queuing a summon for a ready empty slot ends the
                // whole Decide through the return below.
                for (int i = 0; i < minions.Length; i++)
                {
                    if (minions[i] == null && cooldowns[i] <= 0)
                    {
                        for (int a = 0; a < minions.Length; a++)
                        {
                            // Freezing every slot at int.MaxValue stops CooldownCounter from
                            // counting any of them, so no second summon fires before the slots are
                            // restarted.
                            cooldowns[a] = int.MaxValue; // anti blinking
                        }
                        FloorScript[] tiles = PathController.GetEmptyTiles(character.position, 3);
                        // If no free tile is found, the turn goes on to normal combat; later slots
                        // in this loop, and earlier ones on the next Decide, are restarted at 4 by
                        // the branch below.
                        if (tiles != null && tiles.Length > 0)
                        {

                            // Sorts the free tiles within 3 of the boss by straight-line distance
                            // to the target, nearest first.
                            Array.Sort(tiles, (FloorScript x, FloorScript y) => Vector2.Distance(x.entity.location, target.location).CompareTo(Vector2.Distance(y.entity.location, target.location)));
                            int a = 0;
                            for (; a < tiles.Length; a++)
                            {
                                // The first tile in the boss's own room is used; tiles in other
                                // rooms are skipped, and if none qualifies no summon is queued.
                                if (tiles[a].room == character.room)
                                {
                                    character.AddAction(new SummonMonster(character, tiles[a].entity, minionType, 2));
                                    if (character is Monster)
                                    {
                                        // Only for Monster characters, a damage record carrying a
                                        // zero-duration Summon buff effect is built and passed to
                                        // Monstropedia's combat accumulation.
                                        var summonEffect = new DamageData(ElementType.Air, "Werewolf Summon", true);
                                        summonEffect.sourceCharacter = character;
                                        summonEffect.skill = new BaseSkill();
                                        summonEffect.skill.enemyEffects = new List<BuffEffect>();
                                        summonEffect.skill.enemyEffects.Add(new BuffEffect("Werewolf Summon", 0, BuffEffectType.Summon, ElementType.Nature, BuffEffectSource.Skill));
                                        summonEffect.skill.enemyEffects[summonEffect.skill.enemyEffects.Count - 1].intitialDuration = 0;
                                        summonEffect.skill.name = summonEffect.skillName;
                                        summonEffect.skill.iconName = "Werewolf Summon";
                                        Monstropedia.inst.AccumulateDungeonMonsterDataCombat(summonEffect, character, true);
                                    }
                                    return;
                                }
                            }
                        }
                    }
                    else if (minions[i] == null && cooldowns[i] == int.MaxValue)
                    {
                        // An empty slot left frozen by an earlier summon restarts its countdown at
                        // 4 turn changes.
                        cooldowns[i] = 4;
                    }
                }
            }
            distance = PathController.GetDistance(character, target);
            if (distance <= endCombatRange)
            {

                GetPossibleSkill();
                // Movement is tried when nothing is queued but movement remains, or when the
                // current action is not an attack.
                if (character.currentAction == null && character.distanceLeft > 0 || (character.currentAction != null && !character.currentAction.GetType().IsSubclassOf(typeof(BaseAttackAction))))
                {
                    path = PathController.GetPathToCharacter(character, target);
                    if (path == null)
                    {
                        character.AddAction(new IdleAction(character, null));
                    }
                    else
                    {
                        if (path.Count > 1)
                            character.AddAction(new MoveAction(character, null, MathHelper.TranslateVector(path[0])));
                        else
                        {
                            GetPossibleSkill();
                            character.OffensiveAction = true;
                            if (character.currentAction == null)
                            {
                                character.AddAction(new IdleAction(character, null));
                            }
                        }
                    }
                }
                else
                {
                    GetPossibleSkill();
                    character.OffensiveAction = true;
                }
            }
            else
            {
                // Leaving range only clears the target; inCombat stays set, so the next Decide
                // calls GetTarget again.
                target = null;
            }
        }
        else if (agroPoint != Vector2.zero)
        {
            // Approaches the aggro point until closer than half the end range, then clears it and
            // retargets.
            if (Vector2.Distance(agroPoint, character.location) >= endCombatRange / 2)
            {
                path = PathController.GetPathToAgropoint(character, agroPoint);
                if (path != null)
                    character.AddAction(new MoveAction(character, null, MathHelper.TranslateVector(path[0])));
            }
            else
            {
                agroPoint = Vector2.zero;
                target = GetTarget(character);
            }
        }
        else
        {
            target = null;
            agroPoint = Vector2.zero;
            if (actions == null)    // this is here because it crashes
                actions = new List<BaseAction>();
            // A new patrol destination is picked at random from the free room tiles only while the
            // behavior's action list is empty.
            if (isPatrolling && actions.Count == 0)
            {
                Vector2[] tile = FindFreeTileInRoom();
                path = PathController.PatrolInRoom(character, tile[UnityEngine.Random.Range(0, tile.Length)]);
            }
            if (path == null || path.Count == 0)
            {
                character.AddAction(new IdleAction(character, null));
            }
            else
            {
                MoveCharacter(character);
            }

        }
    }

    /// <summary>
    /// Removes the turn-change subscription added on the first combat turn.
    /// </summary>
    private void OnDestroy()
    {
        Global.dungeonController.onTurnChange -= CooldownCounter;
    }


    /// <summary>
    /// Runs on every turn change after subscription; slots at int.MaxValue are skipped, and the
    /// rest count down by one and may go below zero, which still counts as ready.
    /// </summary>
    private void CooldownCounter()
    {
        for (int i = 0; i < cooldowns.Length; i++)
        {
            if (cooldowns[i] < int.MaxValue)
            {
                cooldowns[i]--;
            }
        }
    }
}
