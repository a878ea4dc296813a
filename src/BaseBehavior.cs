/*
 * Drives one character's turn-by-turn AI. It chooses a target or a damaged ally, fires skills, and
 * moves the character by queueing MoveAction and IdleAction objects on it. Decide is the virtual
 * entry point: it fills nearbyAlly, through GetNearbyAlly when a ready Regeneration skill is
 * found, or target, through GetTarget. The protected helpers for skills, kiting, fleeing, backing
 * up, returning to agroPoint and idling then read that target. They share the mutable fields
 * target, path, distance, previousCoordinates and targetPreviousCoordinates, so the order in which
 * a subclass calls them matters. A skill that gets used is rotated to the end of the character's
 * skill array, so other skills are tried first on later turns.
 */
using System;
using System.Collections.Generic;
using FullSerializer;
using UnityEngine;

public abstract class BaseBehavior
{
    /// <summary>
    /// Kept out of FullSerializer output like every fsIgnore field; characterID exposes the ID, and
    /// the int constructor resolves the character from an ID.
    /// </summary>
    [fsIgnore]
    public Character character;
    /// <summary>
    /// When set, GetTarget skips every character sharing the master's entityType, so a controlled
    /// or summoned unit never picks its master's side as a target.
    /// </summary>
    [fsIgnore]
    public Character master;
    public int phase = 1;
    public int transformationTimer = 1;
    public float enterCombatRange;
    public int respawnCap;
    /// <summary>
    /// GetTarget returns null when the chosen target's path distance exceeds this; zero turns that
    /// limit off. MoveToAgroPoint uses half of it as the "close enough" threshold.
    /// </summary>
    public float endCombatRange;
    /// <summary>
    /// Scratch value overwritten by each distance check in GetTarget, GetNearbyAlly and
    /// BackupMovement; RunAway compares whatever value is left here against its argument.
    /// </summary>
    public float distance;
    /// <summary>
    /// Vector2.zero means "no point set"; IdleNonCombatAction and MoveToAgroPoint reset it to that.
    /// </summary>
    public Vector2 agroPoint;
    [fsIgnore]
    private Character _target;
    [fsIgnore]
    private Character _nearbyAlly;
    public bool isPatrolling;
    /// <summary>
    /// Gates both Kite and RunAway; neither does anything while this is false.
    /// </summary>
    public bool isKiting;
    /// <summary>
    /// Set to true once Kite or RunAway has queued a retreat; nothing in this class clears it.
    /// </summary>
    public bool kited;
    public bool targetAttackable = true;
    private List<bool> stateList;
    /// <summary>
    /// Holds the runtime type's full name, so serialized data records which subclass was in use.
    /// </summary>
    public string behaviourType;
    public bool tryToAttack;
    [fsIgnore]
    public List<Vector2> path = new List<Vector2>();
    /// <summary>
    /// BackupMovement refuses to step onto this tile while the target stays still, which keeps a
    /// backing-up character from bouncing between two tiles.
    /// </summary>
    protected Vector2 previousCoordinates = Vector2.zero;
    /// <summary>
    /// Target location recorded at the last backup step; Decide and BackupMovement compare it with
    /// the target's current location to decide whether previousCoordinates still applies.
    /// </summary>
    protected Vector2 targetPreviousCoordinates = Vector2.zero;
    [fsIgnore]
    protected List<BaseAction> actions = new List<BaseAction>();

    public BaseBehavior(Character character)
    {
        this.behaviourType = this.GetType().ToString();
        this.character = character;
    }

    /// <summary>
    /// Used when only an ID is available, for example after deserialization: the character is
    /// looked up through the dungeon controller, and tryToAttack starts false.
    /// </summary>
    public BaseBehavior(int characterID)
    {
        this.behaviourType = this.GetType().ToString();
        this.character = Global.dungeonController.GetCharacterByID(characterID);
        this.tryToAttack = false;
    }

    [fsIgnore]
    public Character target
    {
        get
        {
            return this._target;
        }
        set
        {
            this._target = value;

            if (this._target == this.character)
            {
                this._target = null;
            }
        }
    }

    [fsIgnore]
    public Character nearbyAlly
    {
        get
        {
            return this._nearbyAlly;
        }
        set
        {
            this._nearbyAlly = value;

            if (this._nearbyAlly == this.character)
            {
                this._nearbyAlly = null;
            }
        }
    }

    /// <summary>
    /// Null when no character is attached; otherwise the character's ID, which lets the serialized
    /// form refer to it without storing the object.
    /// </summary>
    public int? characterID
    {
        get
        {
            if (this.character != null)
            {
                return this.character.ID;
            }

            return null;
        }
    }

    /// <summary>
    /// Null when the behaviour has no master; otherwise the master's ID.
    /// </summary>
    public int? masterID
    {
        get
        {
            if (this.master != null)
            {
                return this.master.ID;
            }

            return null;
        }
    }

    /// <summary>
    /// Returns early while the character is silenced or its room is not yet revealed. In combat it
    /// first looks for a ready Regeneration skill to heal an ally, and picks an enemy target only
    /// when no ally was chosen. Out of combat it drops the target and clears queued actions.
    /// </summary>
    public virtual void Decide()
    {
        if (this.character.characterStatus.Contains(CharacterStatus.Silence))
        {
            return;
        }

        if (this.character == null || this.character.room.roomRevealed == false)
        {
            return;
        }

        if (this.character.inCombat)
        {
            this.nearbyAlly = null;
            // int.MinValue is the "no skill used" sentinel that later decides whether the skill
            // array is rotated.
            int skillIndex = int.MinValue;
            if (this.character.currentAction == null && this.character.skills != null)
            {
                for (int i = 0; i < this.character.skills.Length; i++)
                {
                    if (this.character.skills[i] != null)
                    {
                        if (this.character.skills[i].currentCooldown == 0)
                        {
                            // Only the first off-cooldown Regeneration is considered; the break
                            // below ends the scan whether or not it was cast.
                            if (this.character.skills[i].name == "Regeneration")
                            {
                                // Assigned before the health check, so an ally at full health
                                // still leaves nearbyAlly non-null; the target search below is
                                // then skipped and target keeps its old value.
                                this.nearbyAlly = this.GetNearbyAlly(this.character);

                                if (this.nearbyAlly != null)
                                {
                                    if (this.nearbyAlly.health.current < this.nearbyAlly.health.max)
                                    {
                                        skillIndex = i;
                                        this.character.skills[i].CreateAction(this.character, this.nearbyAlly);
                                    }
                                }

                                break;
                            }
                        }
                    }
                }

                // Moves the used skill to the end and shifts the later skills left one place.
                // Example: [A,B,C,D] with skillIndex 1 becomes [A,C,D,D] after the loop, and then
                // [A,C,D,B].
                if (skillIndex != int.MinValue)
                {
                    BaseSkill tempSkill = this.character.skills[skillIndex];
                    int length = this.character.skills.Length;

                    for (int i = 0; i < length; i++)
                    {
                        if (i >= skillIndex && i + 1 < length)
                        {
                            this.character.skills[i] = this.character.skills[i + 1];
                        }
                    }

                    this.character.skills[length - 1] = tempSkill;
                }
            }

            if (this.nearbyAlly == null)
            {
                this.target = this.GetTarget(this.character);

                // Keeps targetPreviousCoordinates only while the new target still stands on it;
                // otherwise it is zeroed, which also makes BackupMovement forget
                // previousCoordinates.
                this.targetPreviousCoordinates = this.target != null && this.target.location == this.targetPreviousCoordinates ? this.targetPreviousCoordinates : Vector2.zero;
            }
        }
        else
        {
            // Leaving combat drops the target and every queued action, so no stale attack
            // survives.
            this.target = null;
            this.character.ClearActions();
        }
    }

    /// <summary>
    /// Looks for a tile within the remaining move distance that keeps the character away from the
    /// target but still able to hit it. Candidates are colliders on the layer mask used throughout
    /// this class, inside a sphere of radius distanceLeft. The first candidate whose path is short
    /// enough and passes both the sight and auto-attack checks is queued, and the method returns.
    /// </summary>
    protected void Kite()
    {
        if (this.isKiting && this.character.currentAction == null && this.character.distanceLeft > 0)
        {
            var sourceList = new List<Collider>(Physics.OverlapSphere(this.character.gameObject.transform.position, this.character.distanceLeft, 4352));

            for (int i = 0; i < sourceList.Count; i++)
            {
                // Drops tiles with no line of vision to the target and tiles already blocked in
                // the collision map.
                if (!PathController.OnLineVision(sourceList[i].gameObject.transform.position, this.target.gameObject.transform.position) || PathController.GetColisionMapState(sourceList[i].gameObject.transform.position, 1))
                {
                    sourceList.RemoveAt(i);
                    // Steps back after RemoveAt so the element that slid into index i is not
                    // skipped.
                    i--;
                }
            }

            // Sorting ascending and then reversing puts the tiles farthest from the target first.
            // With two or fewer candidates the OverlapSphere order is kept.
            if (sourceList.Count > 2)
            {
                sourceList.Sort(delegate (Collider x, Collider y)
                {
                    return Vector3.Distance(x.gameObject.transform.position, this.target.gameObject.transform.position).CompareTo(Vector3.Distance(y.gameObject.transform.position, this.target.gameObject.transform.position));
                });

                sourceList.Reverse();
            }

            for (int i = 0; i < sourceList.Count; i++)
            {
                this.path = PathController.CreatePath(this.character.gameObject.transform.position, sourceList[i].gameObject.transform.position, this.character);

                // The waypoint count serves as the path length and must fit within the movement
                // the character has left this turn.
                if (this.path != null && this.path.Count <= this.character.distanceLeft)
                {
                    // The end tile is accepted when it can see the target and is no closer to it
                    // than the current position, or unconditionally when the character currently
                    // has no line of sight to the target.
                    if ((PathController.CheckLineOfSide(null, this.target, this.character.GetProbableGridCoordinates(this.path[this.path.Count - 1]), null) && Vector2.Distance(this.path[this.path.Count - 1], this.target.location) >= Vector2.Distance(this.character.location, this.target.location)) || !PathController.CheckLineOfSide(this.character, this.target, null, null))
                    {
                        // Also requires that the auto-attack would be valid from the end tile
                        // against the target's occupied cells, so kiting never lands the character
                        // out of its attack reach.
                        if (this.character.autoAttack.CheckSkillValidation(this.character.GetProbableGridCoordinates(this.path[this.path.Count - 1]), this.target.GetCharacterGridCoordinates.ToArray()))
                        {
                            // Clears queued actions before queueing one MoveAction per waypoint,
                            // so the retreat replaces rather than extends the current plan.
                            this.character.ClearActions();

                            for (int j = 0; j < this.path.Count; j++)
                            {
                                this.character.AddAction(new MoveAction(this.character, null, MathHelper.TranslateVector(this.path[j])));
                            }

                            this.kited = true;
                            return;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// A simpler flee than Kite. It uses the same candidate search and far-first ordering, with no
    /// sight or attack checks, and takes the first tile with a path short enough.
    /// </summary>
    protected void RunAway(float runAwayDistance)
    {
        if (this.isKiting && this.character.currentAction == null && this.character.distanceLeft > 0)
        {
            var sourceList = new List<Collider>(Physics.OverlapSphere(this.character.gameObject.transform.position, this.character.distanceLeft, 4352));

            if (sourceList.Count > 2)
            {
                sourceList.Sort(delegate (Collider x, Collider y)
                {
                    return Vector3.Distance(x.gameObject.transform.position, this.target.gameObject.transform.position).CompareTo(Vector3.Distance(y.gameObject.transform.position, this.target.gameObject.transform.position));
                });

                sourceList.Reverse();
            }

            for (int i = 0; i < sourceList.Count; i++)
            {
                this.path = PathController.CreatePath(this.character.gameObject.transform.position, sourceList[i].gameObject.transform.position, this.character);

                if (this.path != null && this.path.Count <= this.character.distanceLeft)
                {
                    this.character.ClearActions();

                    for (int j = 0; j < this.path.Count; j++)
                    {
                        // Compares the distance field, left by the last target or ally search,
                        // with runAwayDistance. When it is not smaller, no moves are queued, but
                        // actions are still cleared and kited is still set.
                        if (this.distance < runAwayDistance)
                        {
                            this.character.AddAction(new MoveAction(this.character, null, MathHelper.TranslateVector(this.path[j])));
                        }
                    }

                    this.kited = true;
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Returns the free tiles orthogonally next to the character, or just its own location when
    /// there are none, so the result is never empty. Callers index into it directly.
    /// </summary>
    protected Vector2[] FindFreeTileInRoom()
    {
        List<Vector2> options = new List<Vector2>();

        Collider[] colliders = Physics.OverlapSphere(this.character.movable.transform.position, this.character.gridSize, 4352);

        // Temporarily mark self as passable
        PathController.ChangeCollisionMapTileState(new CollisionElement(this.character, false));
        for (int i = 0; i < colliders.Length; i++)
        {
            // A tile qualifies when it is not the character's location, lies within grid distance
            // 1 of some occupied cell, and is free in the collision map.
            if (MathHelper.TranslateVector(colliders[i].transform.position) != this.character.location &&
                MathHelper.GetNearestDistance(new Vector2[] { MathHelper.TranslateVector(colliders[i].transform.position) }, this.character.GetCharacterGridCoordinates.ToArray()) <= 1 &&
                    !PathController.GetColisionMapState(colliders[i].transform.position, this.character.gridSize))
            {
                options.Add(MathHelper.TranslateVector(colliders[i].transform.position));
            }
        }
        PathController.ChangeCollisionMapTileState(new CollisionElement(this.character, true));

        if (options.Count > 0)
        {
            for (int i = 0; i < options.Count; i++)
            {
                // Keeps only tiles at straight-line distance of at most 1. Example: from (3,3),
                // (4,3) at 1.0 stays, while (4,4) at about 1.41 is removed, so diagonals never
                // survive.
                if (Vector2.Distance(options[i], this.character.location) > 1)
                {
                    options.RemoveAt(i);
                    i--;
                }
            }

            if (options.Count > 0)
            {
                return options.ToArray();
            }

            return new Vector2[] { this.character.location };
        }

        return new Vector2[] { this.character.location };
    }

    /// <summary>
    /// Issues one step per call, and only when the character's action queue is empty: the first
    /// waypoint becomes a MoveAction and is removed from path. The caller must make sure path is
    /// non-empty.
    /// </summary>
    protected void MoveCharacter(Character character)
    {
        if (character != null)
        {
            if (character.GetActionCount == 0)
            {
                MoveAction moveAction = new MoveAction(character, null, MathHelper.TranslateVector(this.path[0]));
                character.AddAction(moveAction);
                this.path.RemoveAt(0);
            }
        }
    }

    /// <summary>
    /// Picks the enemy to fight. Candidates are in-combat characters of a different entityType from
    /// the source, excluding this character and anyone on the master's side. The nearest one by
    /// straight-line distance whose path distance is under 100 is taken, unless it is a summon
    /// owned by the source's own side.
    /// </summary>
    protected Character GetTarget(Character sourceCharacter)
    {
        Character target = null;

        List<Vector2> mapping = new List<Vector2>();

        float maxLength = 100f;

        List<Character> characterList = new List<Character>();

        for (int i = 0; i < Global.dungeonController.characters.Count; i++)
        {
            // entityType marks the side, so characters sharing the source's type are never
            // candidates.
            if (Global.dungeonController.characters[i].entityType != sourceCharacter.entityType && Global.dungeonController.characters[i] != this.character)
            {
                if (Global.dungeonController.characters[i].inCombat)
                {
                    if (this.master != null && Global.dungeonController.characters[i].entityType == this.master.entityType)
                    {
                        continue;
                    }

                    characterList.Add(Global.dungeonController.characters[i]);
                }
            }
        }

        if (characterList.Count != 0)
        {
            // The parameters are named (y, x) but compared as x against y, which orders the list
            // by agro from highest to lowest.
            characterList.Sort(delegate (Character y, Character x)
            {
                return x.agro.CompareTo(y.agro);
            });

            // This second sort reorders the whole list by straight-line distance, nearest first.
            // List.Sort is not stable, so equal distances don't reliably keep the agro order.
            characterList.Sort(delegate (Character y, Character x)
            {
                return Vector3.Distance(y.position, sourceCharacter.position).CompareTo(Vector3.Distance(x.position, sourceCharacter.position));
            });

            for (int i = 0; i < characterList.Count; i++)
            {
                this.distance = PathController.GetDistance(sourceCharacter, characterList[i]);

                // maxLength starts at 100 and is only lowered when a target is taken, so the first
                // candidate with a path distance under 100 that passes the summon check wins.
                if (maxLength > this.distance)
                {
                    // A summon is skipped when its master shares the source's entityType, because
                    // it is effectively an ally even though its own type differs.
                    if (characterList[i].behavior is SummonBehaviour == false || (characterList[i].behavior is SummonBehaviour && characterList[i].behavior.master.entityType != sourceCharacter.entityType))
                    {
                        maxLength = this.distance;
                        target = characterList[i];
                        break;
                    }
                }
            }
        }

        // Fallback pass with the list ordered by agro only, applying the same distance and summon
        // checks.
        if (characterList.Count != 0 && target == null)
        {
            characterList.Sort(delegate (Character y, Character x)
            {
                return x.agro.CompareTo(y.agro);
            });

            for (int i = 0; i < characterList.Count; i++)
            {
                this.distance = PathController.GetDistance(sourceCharacter, characterList[i]);

                if (maxLength > this.distance)
                {
                    if (characterList[i].behavior is SummonBehaviour == false || (characterList[i].behavior is SummonBehaviour && characterList[i].behavior.master.entityType != sourceCharacter.entityType))
                    {
                        maxLength = this.distance;
                        target = characterList[i];
                        break;
                    }
                }
            }
        }

        // maxLength is the chosen target's path distance, or 100 when none was found. Example:
        // with endCombatRange 8 and the nearest valid enemy at path distance 10, the result is
        // null; with endCombatRange 0 the target is returned unchanged.
        if (maxLength > this.endCombatRange && this.endCombatRange != 0)
        {
            return null;
        }

        return target;
    }

    /// <summary>
    /// Finds the closest same-side character for support skills such as Regeneration. The list
    /// holds every character of the source's entityType, the source included, sorted nearest first
    /// by straight-line distance.
    /// </summary>
    protected Character GetNearbyAlly(Character sourceCharacter)
    {
        Character target = null;

        float maxLength = 100f;

        List<Character> characterList = new List<Character>();

        for (int i = 0; i < Global.dungeonController.characters.Count; i++)
        {
            if (Global.dungeonController.characters[i].entityType == sourceCharacter.entityType)
            {
                characterList.Add(Global.dungeonController.characters[i]);
            }
        }

        if (characterList.Count != 0)
        {
            characterList.Sort(delegate (Character z, Character x)
            {
                return Vector3.Distance(z.position, sourceCharacter.position).CompareTo(Vector3.Distance(x.position, sourceCharacter.position));
            });

            for (int i = 0; i < characterList.Count; i++)
            {
                this.distance = PathController.GetDistance(sourceCharacter, characterList[i]);

                // The source itself is skipped here rather than when the list is built.
                if (maxLength > this.distance && characterList[i] != sourceCharacter)
                {
                    // Accepts a non-summon of the same type, or a summon whose master is of the
                    // source's type.
                    if ((characterList[i].behavior is SummonBehaviour == false && characterList[i].entityType == sourceCharacter.entityType) || (characterList[i].behavior is SummonBehaviour && characterList[i].behavior.master.entityType == sourceCharacter.entityType))
                    {
                        maxLength = this.distance;
                        target = characterList[i];
                        break;
                    }
                }
            }
        }

        // An ally farther away than the source's remaining movement is rejected. With no ally
        // found, maxLength stays 100, so null comes back unless distanceLeft is at least 100.
        if (maxLength > sourceCharacter.distanceLeft)
        {
            return null;
        }

        return target;
    }

    /// <summary>
    /// Walks the skill array in its current order and casts skills by name and type rules until one
    /// leaves an action current on the character. If no skill did, it falls back to the
    /// auto-attack. Returns whether the character now has a current action.
    /// </summary>
    protected virtual bool GetPossibleSkill()
    {
        int skillIndex = int.MinValue;

        if (this.character.currentAction == null)
        {
            if (this.character.skills != null && !this.character.characterStatus.Contains(CharacterStatus.Silence))
            {
                int skillLength = this.character.skills.Length;

                for (int i = 0; i < skillLength; i++)
                {
                    // Stops the scan as soon as an earlier CreateAction left a current action.
                    if (this.character.currentAction != null)
                    {
                        break;
                    }

                    if (this.character.skills[i] == null)
                    {
                        continue;
                    }

                    // Heal skills are tried whenever health is below max and healing isn't
                    // restricted, without a cooldown check. The continue then skips every other
                    // rule for that skill.
                    if (!this.character.characterStatus.Contains(CharacterStatus.RestrictHeal))
                    {
                        if (this.character.health.current != this.character.health.max)
                        {
                            if (this.character.skills[i].name == "Leech Life" || this.character.skills[i].name == "Heal Wounds")
                            {
                                skillIndex = i;
                                this.character.skills[i].CreateAction(this.character, this.target);
                                continue;
                            }
                        }
                    }

                    // Leech Mana is tried whenever mana is below max, also without a cooldown
                    // check. All the branches after this require cooldown zero.
                    if (this.character.mana.current != this.character.mana.max && this.character.skills[i].name == "Leech Mana")
                    {
                        skillIndex = i;
                        this.character.skills[i].CreateAction(this.character, this.target);
                    }
                    else if (this.character.currentAction == null && this.character.skills[i] != null && this.character.skills[i].currentCooldown == 0)
                    {
                        // Mind Control is only aimed at summoned characters.
                        if (this.character.skills[i].name == "Mind Control" && this.target.behavior is SummonBehaviour)
                        {
                            skillIndex = i;
                            this.character.skills[i].CreateAction(this.character, this.target);
                        }
                        else if (this.character.skills[i].skillTypes.Contains(SkillType.SelfTarget) && this.character.skills[i].name != "Arcane Blast" && this.character.skills[i].name != "Bifurcation" && this.character.skills[i].skillTypes.Contains(SkillType.DefensiveSingleTarget))
                        {
                            bool apply = true;

                            for (int j = 0; j < this.character.buffs.Count; j++)
                            {
                                if (this.character.buffs[j].skillName == this.character.skills[i].name)
                                {
                                    apply = false;
                                    break;
                                }
                            }

                            if (apply)
                            {
                                skillIndex = i;
                                this.character.skills[i].CreateAction(this.character, this.target);
                            }
                        }
                        else if (this.character.skills[i].skillTypes.Contains(SkillType.SelfTarget) && this.character.skills[i].name != "Fortitude" && this.character.skills[i].name != "Poison Cloud" && this.character.skills[i].name != "Arcane Blast" && this.character.skills[i].name != "Ice Nova" && this.character.skills[i].name != "Bifurcation")
                        {
                            bool apply = true;

                            for (int j = 0; j < this.character.buffs.Count; j++)
                            {
                                if (this.character.buffs[j].skillName == this.character.skills[i].name)
                                {
                                    apply = false;
                                    break;
                                }
                            }

                            if (apply)
                            {
                                skillIndex = i;
                                this.character.skills[i].CreateAction(this.character, this.target);
                            }
                        }
                        else if (this.character.skills[i].skillTypes.Contains(SkillType.SelfTarget) && this.character.skills[i].skillTypes.Contains(SkillType.OffensiveAoe))
                        {
                            GameObject[] sortedTiles = this.character.GetTilesUnderCharacter;

                            Array.Sort(sortedTiles, delegate (GameObject x, GameObject y) { return Vector3.Distance(x.transform.position, this.target.position).CompareTo(Vector3.Distance(y.transform.position, this.target.position)); });

                            if (sortedTiles.Length != 0)
                            {
                                float distance2 = Vector3.Distance(sortedTiles[0].transform.position, this.target.position);

                                if (Mathf.RoundToInt(distance2) <= this.character.skills[i].radius)
                                {
                                    skillIndex = i;
                                    this.character.skills[i].CreateAction(this.character, this.target);
                                }
                            }
                        }
                        else if (this.character.skills[i].skillTypes.Contains(SkillType.Teleport) && this.character.name != "Troll Shaman")
                        {
                            skillIndex = i;
                            this.character.skills[i].initialCooldown = 5;

                            FloorScript[] options = PathController.GetEmptyTiles(this.character.position, 10, false);
                            this.character.skills[i].CreateAction(this.character, options[UnityEngine.Random.Range(0, options.Length)].entity);
                        }
                        else if (this.character.skills[i].skillTypes.Contains(SkillType.OffensiveAoe) && this.character.skills[i].name != "Targeted Quake" && this.character.skills[i].name != "Poison Cloud")
                        {
                            GameObject[] sortedTiles = this.character.GetTilesUnderCharacter;

                            Array.Sort(sortedTiles, delegate (GameObject x, GameObject y) { return Vector3.Distance(x.transform.position, this.target.position).CompareTo(Vector3.Distance(y.transform.position, this.target.position)); });

                            if (sortedTiles.Length != 0)
                            {
                                float distance2 = Vector3.Distance(sortedTiles[0].transform.position, this.target.position);

                                if (Mathf.RoundToInt(distance2) <= this.character.skills[i].range)
                                {
                                    skillIndex = i;
                                    this.character.skills[i].CreateAction(this.character, this.target);
                                }
                            }
                        }
                        else if (this.character.skills[i].name == "Pull Enemy")
                        {
                            GameObject[] sortedTiles = this.character.GetTilesUnderCharacter;

                            Array.Sort(sortedTiles, delegate (GameObject x, GameObject y) { return Vector3.Distance(x.transform.position, this.target.position).CompareTo(Vector3.Distance(y.transform.position, this.target.position)); });

                            Collider[] colliders = Physics.OverlapSphere(sortedTiles[0].gameObject.transform.position, 1, 4352);

                            Array.Sort(colliders, delegate (Collider x, Collider y) { return Vector3.Distance(x.gameObject.transform.position, this.target.position).CompareTo(Vector3.Distance(y.gameObject.transform.position, this.target.position)); });

                            SimpleDoor door = null;
                            bool validLocationFound = false;

                            for (int j = 0; j < colliders.Length; j++)
                            {
                                FloorScript floorScript = colliders[j].GetComponentInChildren<FloorScript>();

                                if (floorScript == null)
                                {
                                    continue;
                                }

                                if (floorScript.entityAbove != null && floorScript.entityAbove is SimpleDoor)
                                {
                                    door = floorScript.entityAbove as SimpleDoor;
                                }

                                if (floorScript.entityAbove == null || (door != null && door.doorState && Global.player.location != door.location))
                                {
                                    if (floorScript.skillEntityAbove == null)
                                    {
                                        validLocationFound = true;
                                    }
                                }

                                break;
                            }

                            if (validLocationFound)
                            {
                                this.character.skills[i].CreateAction(this.character, this.target);
                            }
                        }
                        else
                        {
                            // Generic attack eligibility: melee skills, non-defensive self-target
                            // skills other than Bifurcation, and required-target skills that are
                            // neither traps nor teleports.
                            if (this.character.skills[i].skillTypes.Contains(SkillType.MeleeAttack) || (this.character.skills[i].skillTypes.Contains(SkillType.SelfTarget) && this.character.skills[i].name != "Bifurcation" && !this.character.skills[i].skillTypes.Contains(SkillType.DefensiveSingleTarget)) || (this.character.skills[i].skillTypes.Contains(SkillType.RequiredTarget) && !this.character.skills[i].skillTypes.Contains(SkillType.Trap) && !this.character.skills[i].skillTypes.Contains(SkillType.Teleport)))
                            {
                                // Excludes the named skills handled by their own branches, and all
                                // summons. When the skill is cast, continue moves on to the next
                                // skill.
                                if (this.character.skills[i].name != "Leech Life" && this.character.skills[i].name != "Heal Wounds" && this.character.skills[i].name != "Fortitude" && this.character.skills[i].name != "Teleport Enemy" && this.character.skills[i].name != "Mind Control" && this.character.skills[i].name != "Regeneration" && this.character.skills[i].name != "Leech Mana" && !this.character.skills[i].skillTypes.Contains(SkillType.Summon))
                                {
                                    skillIndex = i;
                                    this.character.skills[i].CreateAction(this.character, this.target);
                                    continue;
                                }
                            }

                            // Cast only if the target is within range of the character's nearest
                            // tile and the line of sight between caster and target validates; the
                            // break fires the skill at most once.
                            if (this.character.skills[i].name == "Targeted Quake")
                            {
                                GameObject[] sortedTiles = this.character.GetTilesUnderCharacter;

                                Array.Sort(sortedTiles, delegate (GameObject x, GameObject y) { return Vector3.Distance(x.transform.position, this.target.position).CompareTo(Vector3.Distance(y.transform.position, this.target.position)); });

                                float distance2 = Vector3.Distance(sortedTiles[0].transform.position, this.target.position);

                                if (Mathf.RoundToInt(distance2) <= this.character.skills[i].range)
                                {
                                    Collider[] colliders = Physics.OverlapSphere(this.character.position, 1, 4352);

                                    for (int j = 0; j < colliders.Length; j++)
                                    {
                                        FloorScript floorScript = colliders[j].GetComponentInChildren<FloorScript>();

                                        if (this.character.skills[i].ValidateLineOfSight(this.character.skills[i].GetTilesBetweenTarget(this.character, this.target, null, null)))
                                        {
                                            skillIndex = i;
                                            this.character.skills[i].CreateAction(this.character, this.target);
                                            break;
                                        }
                                    }
                                }
                            }
                            else if (this.character.skills[i].skillTypes.Contains(SkillType.Summon) && (int)this.character.skills[i].actionParams[1] > 0)
                            {
                                SimpleDoor door = null;
                                Collider[] colliders = Physics.OverlapSphere(this.character.position, 1, 4352);
                                List<FloorScript> options = new List<FloorScript>();

                                for (int j = 0; j < colliders.Length; j++)
                                {
                                    FloorScript floorScript = colliders[j].GetComponentInChildren<FloorScript>();

                                    if (floorScript == null)
                                    {
                                        continue;
                                    }

                                    if (floorScript.entityAbove != null && floorScript.entityAbove is SimpleDoor)
                                    {
                                        door = floorScript.entityAbove as SimpleDoor;
                                    }

                                    if (floorScript.entityAbove == null || (door != null && door.doorState && Global.player.location != door.location))
                                    {
                                        if (floorScript.skillEntityAbove == null)
                                        {
                                            options.Add(floorScript);
                                        }
                                    }
                                }

                                options.Sort(delegate (FloorScript x, FloorScript y)
                                {
                                    return Vector3.Distance(x.transform.position, this.character.position).CompareTo(Vector3.Distance(y.transform.position, this.character.position));
                                });

                                skillIndex = i;

                                FloorScript translatedTile = null;

                                if (options != null)
                                {
                                    for (int j = 0; j < options.Count; j++)
                                    {
                                        // The collision map is queried with the absolute x and the
                                        // world z of the tile's position.
                                        Vector2 ray = new Vector2(Mathf.Abs(options[j].gameObject.transform.position.x), options[j].gameObject.transform.position.z);

                                        if (!PathController.GetColisionMapState(ray, 1) && !(options[j].entityAbove is Character))
                                        {
                                            translatedTile = options[j];
                                            break;
                                        }
                                    }
                                }

                                if (translatedTile != null)
                                {
                                    this.character.skills[i].CreateAction(this.character, translatedTile.entity);
                                }
                            }
                            else if (this.character.skills[i].skillTypes.Contains(SkillType.Trap) && !this.character.skills[i].skillTypes.Contains(SkillType.Summon))
                            {
                                Collider[] colliders = Physics.OverlapSphere(this.character.position, 1, 4352);
                                List<FloorScript> options = new List<FloorScript>();

                                for (int j = 0; j < colliders.Length; j++)
                                {
                                    SimpleDoor door = null;
                                    FloorScript floorScript = colliders[j].GetComponentInChildren<FloorScript>();

                                    if (floorScript == null)
                                    {
                                        continue;
                                    }

                                    if (floorScript.entityAbove != null && floorScript.entityAbove is SimpleDoor)
                                    {
                                        door = floorScript.entityAbove as SimpleDoor;
                                    }

                                    if (floorScript.entityAbove == null || (door != null && door.doorState && Global.player.location != door.location))
                                    {
                                        if (floorScript.skillEntityAbove == null && !PathController.GetColisionMapState(floorScript.transform.position, 1))
                                        {
                                            options.Add(floorScript);
                                        }
                                    }
                                }

                                options.Sort(delegate (FloorScript x, FloorScript y)
                                {
                                    return Vector3.Distance(x.transform.position, this.target.position).CompareTo(Vector3.Distance(y.transform.position, this.target.position));
                                });

                                skillIndex = i;

                                if (options != null)
                                {
                                    if (options.Count > 0)
                                    {
                                        this.character.skills[i].CreateAction(this.character, options[0].entity);
                                    }
                                }
                            }
                            else if (this.character.skills[i].name == "Bifurcation" && this.character.generation <= 5)
                            {
                                skillIndex = i;
                                this.character.skills[i].CreateAction(this.character, null);
                                break;
                            }
                            else if (this.character.skills[i].skillTypes.Contains(SkillType.RequiredTarget) && this.character.skills[i].name != "Leech Life" && this.character.skills[i].name != "Heal Wounds" && this.character.skills[i].name != "Fortitude" && this.character.skills[i].name != "Mind Control" && this.character.skills[i].name != "Regeneration" && !this.character.skills[i].skillTypes.Contains(SkillType.Summon) && this.character.skills[i].name != "Teleport Enemy" && this.character.skills[i].name != "Leech Mana" && this.character.skills[i].skillTypes.Contains(SkillType.Teleport) && this.character.name != "Troll Shaman")
                            {
                                skillIndex = i;
                                this.character.skills[i].CreateAction(this.character, this.target);
                            }
                            else if (this.target != null && this.character.skills[i].name == "Teleport Enemy" && Vector3.Distance(this.character.position, this.target.position) <= 1)
                            { 
                                skillIndex = i;
                                this.character.skills[i].CreateAction(this.character, this.target);
                            }
                        }
                    }
                }

                // Same rotation as in Decide: the used skill moves to the last slot so other
                // skills get priority next time.
                if (skillIndex != int.MinValue)
                {
                    BaseSkill tempSkill = this.character.skills[skillIndex];
                    int length = this.character.skills.Length;

                    for (int i = 0; i < length; i++)
                    {
                        if (i >= skillIndex && i + 1 < length)
                        {
                            this.character.skills[i] = this.character.skills[i + 1];
                        }
                    }

                    this.character.skills[length - 1] = tempSkill;
                }
            }

            // Falls back to the auto-attack whenever the skill scan left nothing current.
            if (this.character.currentAction == null)
            {
                this.character.autoAttack.CreateAction(this.character, this.target);
            }
        }

        return this.character.currentAction == null ? false : true;
    }

    /// <summary>
    /// Resets the character to its out-of-combat state and gives it something to do: a patrol step,
    /// the next step of an existing path, or an idle action. Dying characters are left untouched.
    /// </summary>
    protected void IdleNonCombatAction()
    {
        if (this.character.isDying)
        {
            return;
        }

        this.target = null;
        this.agroPoint = Vector2.zero;
        this.character.inCombat = false;

        // A new patrol path is planned only once the action queue has drained, using a random free
        // neighbouring tile. FindFreeTileInRoom never returns an empty array, so the index is
        // always valid.
        if (this.isPatrolling && this.character.GetActionCount == 0)
        {
            Vector2[] options = FindFreeTileInRoom();

            this.path = PathController.PatrolInRoom(this.character, options[UnityEngine.Random.Range(0, options.Length)]);
        }

        if (this.path == null || this.path.Count == 0)
        {
            this.character.AddAction(new IdleAction(this.character, null));
        }
        else
        {
            this.MoveCharacter(this.character);
        }
    }

    /// <summary>
    /// Walks back toward agroPoint one step per call while the character is at least half of
    /// endCombatRange away. Example: with endCombatRange 10 it keeps returning until within 5, then
    /// clears agroPoint and searches for a new target.
    /// </summary>
    protected void MoveToAgroPoint()
    {
        if (Vector2.Distance(this.agroPoint, this.character.location) >= this.endCombatRange / 2 && this.agroPoint != this.character.location)
        {
            this.path = PathController.GetPathToAgropoint(this.character, this.agroPoint);

            if (this.path != null)
            {
                // Queues only the first waypoint; later calls replan from the new position.
                this.character.AddAction(new MoveAction(this.character, null, MathHelper.TranslateVector(this.path[0])));
            }
        }
        else
        {
            this.agroPoint = Vector2.zero;
            this.target = this.GetTarget(this.character);
        }
    }

    /// <summary>
    /// Steps to the neighbouring free tile nearest the target while avoiding the tile just left.
    /// previousCoordinates is honoured only while the target hasn't moved since the last backup;
    /// otherwise it is zeroed. The caller must ensure target is non-null.
    /// </summary>
    protected void BackupMovement()
    {
        this.previousCoordinates = this.targetPreviousCoordinates == this.target.location ? this.previousCoordinates : Vector2.zero;

        Vector2[] options = this.character.behavior.FindFreeTileInRoom();
        // Starts the distance field at float.MaxValue so the first eligible option always wins;
        // afterwards it holds the chosen tile's distance to the target.
        this.distance = float.MaxValue;
        int index = 0;
        for (int i = 0; i < options.Length; i++)
        {
            if (options[i] != this.previousCoordinates && Vector2.Distance(options[i], this.target.location) < this.distance)
            {
                this.distance = Vector2.Distance(options[i], this.target.location);
                index = i;
            }
        }

        // When no option beats the start value, index stays 0. If that tile is the character's own
        // location, the character idles instead of moving.
        if (options != null && options.Length > 0 && this.character.location != options[index])
        {
            this.character.AddAction(new MoveAction(this.character, null, MathHelper.TranslateVector(options[index])));
            // Records both positions so the next call can tell whether the target has moved since
            // this step.
            this.previousCoordinates = this.character.location;
            this.targetPreviousCoordinates = this.target.location;
        }
        else
        {
            this.character.AddAction(new IdleAction(this.character, null));
        }
    }

    protected void CheckSelfTypeSkills()
    {
        if (this.character.currentAction == null && this.character.skills != null)
        {
        }
    }
}
