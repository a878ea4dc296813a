/*
 * Runs the turn-based AI of a gem-wielding boss and, while it is in combat, drops a gem near the
 * player every few turns. Decide is the entry point: it subscribes GemTimer to the dungeon's
 * turn-change event once, calls GemSpawn, and then, unless a gem is still falling, either changes
 * form, loses a turn to incapacity, attacks a "Power" crystal, fights the player, walks back to an
 * aggro point or patrols. GetSkill picks the action against the current target and rotates the
 * skill used to the back of the array. GemTimer counts turns down for GemSpawn, which uses
 * DoAction to choose the tile and animates the gem onto it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Combat ranges: the boss gives up a target farther away than 15 units, and leaves an aggro point
/// once within half that, 7.5 units.
/// </summary>
public class WizardOfGemsBoss : BossBehavior
{
    /// <summary>
    /// World position of the tile picked for the latest gem; Vector3.zero means no tile was found.
    /// </summary>
    private Vector3 coor = Vector3.zero;
    /// <summary>
    /// Starts at 0, so the first Decide in combat drops a gem at once; GemSpawn resets it to 6 and
    /// GemTimer lowers it by one per turn change.
    /// </summary>
    private int gemSpawnTimer;
    /// <summary>
    /// Keeps GemTimer subscribed at most once; GemTimer clears it when it unsubscribes.
    /// </summary>
    private bool gemSpawnerAdded;
    /// <summary>
    /// DoAction replaces this with a fresh empty GameObject, which sits at the world origin, so a
    /// search that finds no tile leaves a zero position that GemSpawn treats as "no tile".
    /// </summary>
    private GameObject freeFloorTile = new GameObject();
    /// <summary>
    /// False only while a gem tween is running; Decide skips all of its AI until the tween's
    /// completion callback sets it back.
    /// </summary>
    private bool gemDroped = true;
    /// <summary>
    /// Makes the half-health form change happen only once.
    /// </summary>
    private bool meshChanged = false;
    private int _currentIncapacity;
    public WizardOfGemsBoss(Character character) : base(character)
    {
        enterCombatRange = 10.0f;
        endCombatRange = 15.0f;
        phase = 1;
        actions = new List<BaseAction>();
    }

    public WizardOfGemsBoss(int characterID) : base(characterID)
    {
        enterCombatRange = 10.0f;
        endCombatRange = 15.0f;
        phase = 1;
        actions = new List<BaseAction>();
    }

    /// <summary>
    /// Declared with new, so it hides the base member: code that reads currentIncapacity through a
    /// BossBehavior reference sees the base value, not this backing field.
    /// </summary>
    public new int currentIncapacity
    {
        get
        {
            return _currentIncapacity;
        }
        set
        {
            _currentIncapacity = value;
        }
    }
    /// <summary>
    /// playerAttacked is set false when a player target is chosen and true when GetSkill queues an
    /// action against it. A crystal run starts only while it is true. crystalAttacked stays false
    /// from the start of a crystal run until the crystal is in line of sight and attacked.
    /// </summary>
    bool crystalAttacked = true;
    bool playerAttacked = true;
    public Character[] minions;
    BaseEntity crystal;

    /// <summary>
    /// Chooses this turn's action; the early returns make form change, incapacity and a crystal run
    /// each use up the whole turn.
    /// </summary>
    public override void Decide()
    {
        if (!gemSpawnerAdded)
        {
            Global.dungeonController.onTurnChange += GemTimer;
            gemSpawnerAdded = true;
        }
        // Called every turn, before gemDroped is checked; because the timer was reset to 6, it
        // does not drop a second gem while the first is falling.
        GemSpawn();
        if (gemDroped)
        {
            // For example, with max 200 health the form change fires at 100 or less; it executes
            // at once rather than waiting in the queue.
            if (character.health.current <= character.health.max / 2 && !meshChanged)
            {
                FormChangeAction ac = new FormChangeAction(character);
                character.AddAction(ac);
                ac.Execute();
                meshChanged = true;
                return;
            }
            // Each incapacitated turn uses up one point; the character gets no movement and is
            // marked as having acted offensively.
            if (currentIncapacity != 0)
            {
                currentIncapacity--;
                character.distanceLeft = 0;
                character.OffensiveAction = true;
                return;
            }
            if (character != null && character.room.roomRevealed)
            {
                if (character.inCombat)
                {
                    // Takes the first quest entity in the room whose name contains "Power";
                    // dropped gems are named "Gemstone", so they are never picked.
                    crystal = null;
                    for (int i = 0; i < character.room.interactableEntities.Count; i++)
                    {
                        if (character.room.interactableEntities[i] is QuestInteractableEntity && character.room.interactableEntities[i].name.Contains("Power"))
                        {
                            crystal = character.room.interactableEntities[i];
                            break;
                        }
                    }
                    if (crystal != null)
                    {
                        // Range with int bounds excludes the maximum, giving 1 to 4, so a new
                        // crystal run has a 1-in-4 chance; an unfinished run (crystalAttacked
                        // false) carries on without a roll.
                        int number = UnityEngine.Random.Range(1, 5);
                        if (number == 1 || crystalAttacked == false)
                        {
                            // The boss heads for the crystal only after its last player-targeted
                            // turn ended in an action; otherwise it falls through to pick a player
                            // target.
                            if (playerAttacked == true)
                            {
                                crystalAttacked = false;
                                // When no path comes back, the boss auto-attacks the crystal from
                                // where it stands.
                                path = PathController.GetPathToAgropoint(character, crystal.location);
                                if (path == null)
                                {
                                    character.autoAttack.CreateAction(character, crystal);
                                }
                                else if (path.Count > 1 && PathController.CheckLineOfSide(character, crystal) == false)
                                {
                                    // Moves a single step and executes it right away, so the
                                    // line-of-sight check below sees the new position in the same
                                    // turn.
                                    character.AddAction(new MoveAction(character, null, MathHelper.TranslateVector(path[0])));
                                    character.GetAction(character.GetActionCount - 1).Execute();
                                }
                                // Only an attack with line of sight ends the run. Otherwise
                                // crystalAttacked stays false and the next Decide keeps walking
                                // without a new roll.
                                if (PathController.CheckLineOfSide(character, crystal) == true)
                                {
                                    character.autoAttack.CreateAction(character, crystal);
                                    crystalAttacked = true;
                                }
                                return;
                            }
                        }
                        // Reached when the roll fails or no player action was queued since the
                        // last crystal run.
                        target = GetTarget(character);
                        if (target != null)
                        {
                            playerAttacked = false;
                        }
                    }
                    else
                    {
                        target = GetTarget(character);
                        if (target != null)
                        {
                            playerAttacked = false;
                        }
                    }
                }
                else
                {
                    // Out of combat the queued actions are cleared; the aggro-point or patrol
                    // branch below then decides what to do.
                    target = null;
                    character.ClearActions();
                }
                if (target != null)
                {
                    distance = PathController.GetDistance(character, target);
                    if (distance <= endCombatRange)
                    {
                        GetSkill();
                        // && binds tighter than ||. The boss moves when it has no action but
                        // movement left, or when the chosen action is not an attack action.
                        if (character.currentAction == null && character.distanceLeft > 0 || (character.currentAction != null && !character.currentAction.GetType().IsSubclassOf(typeof(BaseAttackAction))))
                        {
                            // Steps one tile toward the target. An empty or one-tile path means it
                            // is already adjacent, so it tries a skill again and idles if nothing
                            // was queued.
                            path = PathController.GetPathToCharacter(character, target);
                            if (path == null)
                            {
                                character.AddAction(new IdleAction(character));
                            }
                            else if (path.Count > 1)
                            {
                                character.AddAction(new MoveAction(character, null, MathHelper.TranslateVector(path[0])));
                            }
                            else
                            {
                                GetSkill();
                                character.OffensiveAction = true;
                                if (character.currentAction == null)
                                {
                                    character.AddAction(new IdleAction(character));
                                }
                            }
                        }
                        else
                        {
                            GetSkill();
                            character.OffensiveAction = true;
                        }
                    }
                    else
                    {
                        // Beyond 15 units the target is dropped and the boss leaves combat; the
                        // next Decide takes the patrol branch.
                        target = null;
                        character.inCombat = false;
                    }
                }
                else if (agroPoint != Vector2.zero)
                {
                    // With endCombatRange 15, the boss walks one step per turn toward the aggro
                    // point until it is under 7.5 units away, then clears the point and looks for
                    // a target.
                    if (Vector2.Distance(agroPoint, character.location) >= endCombatRange / 2)
                    {
                        path = PathController.GetPathToAgropoint(character, agroPoint);
                        if (path != null)
                        {
                            character.AddAction(new MoveAction(character, null, MathHelper.TranslateVector(path[0])));
                        }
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
                    character.inCombat = false;
                    // A new random patrol path is computed only when nothing is queued; Range with
                    // int bounds picks any index of the free-tile array.
                    if (isPatrolling && actions.Count == 0)
                    {
                        Vector2[] freeLocations = FindFreeTileInRoom();
                        path = PathController.PatrolInRoom(character, freeLocations[UnityEngine.Random.Range(0, freeLocations.Length)]);
                    }
                    // With no patrol path the boss idles; otherwise MoveCharacter follows the
                    // stored path.
                    if (path == null || path.Count == 0)
                    {
                        character.AddAction(new IdleAction(character));
                    }
                    else
                    {
                        MoveCharacter(character);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns true when an action is queued after the search. Nothing is chosen if an action
    /// already exists. Skills are scanned in array order, and the loop stops at the first one that
    /// sets currentAction. The auto-attack is the fallback, including when the boss is silenced or
    /// has no skills.
    /// </summary>
    protected virtual bool GetSkill()
    {
        // Holds the index of the last skill asked to create an action; int.MinValue means none
        // was.
        int indexLastWorked = int.MinValue;
        if (character.currentAction == null)
        {
            if (character.skills != null && !character.characterStatus.Contains(CharacterStatus.Silence))
            {
                for (int i = 0; i < character.skills.Length; i++)
                {
                    if (character.currentAction != null) { break; }
                    // The three named healing skills are tried while the boss is hurt and not
                    // restricted from healing, without checking cooldown.
                    if (character.characterStatus.Contains(CharacterStatus.RestrictHeal) == false && character.health.current != character.health.max)
                    {
                        if (character.skills[i].name == "Leech Life" || character.skills[i].name == "Heal Wounds" || character.skills[i].name == "Fortitude")
                        {
                            indexLastWorked = i;
                            character.skills[i].CreateAction(character, target);
                            playerAttacked = true;
                            continue;
                        }
                    }
                    if (character.skills[i].skillTypes.Contains(SkillType.Summon))
                    {
                        // Because && binds tighter than ||, any summon skill qualifies except
                        // "Summon Minions" while its second action parameter is zero or less.
                        if (character.skills[i].name != "Summon Minions" || character.skills[i].name == "Summon Minions" && (int)character.skills[i].actionParams[1] > 0)
                        {
                            character.skills[i].initialCooldown = 4;
                            SimpleDoor door = null;
                            // Layer mask (1 << 8 | 1 << 12) searches floor colliders on layers 8
                            // and 12 within a radius of 1 around the boss.
                            Collider[] cols = Physics.OverlapSphere(character.position, 1, (1 << 8 | 1 << 12));
                            List<FloorScript> floorscripts = new List<FloorScript>();
                            for (int j = 0; j < cols.Length; j++)
                            {
                                FloorScript floorScript = cols[j].GetComponentInChildren<FloorScript>();
                                if (floorScript.entityAbove != null)
                                {
                                    if (floorScript.entityAbove is SimpleDoor)
                                    {
                                        door = floorScript.entityAbove as SimpleDoor;
                                    }
                                }
                                // A tile counts as free when nothing stands on it, or when an open
                                // door was found and the player is not at that door's location; a
                                // skill entity on it rules it out either way.
                                if (floorScript.entityAbove == null || door != null && door.doorState == true && Global.player.location != door.location)
                                {
                                    if (floorScript.skillEntityAbove == null)
                                    {
                                        floorscripts.Add(floorScript);
                                    }
                                }
                            }
                            // Ascending distance from the boss, so the nearest free tile not
                            // blocked on the collision map and not holding a character gets the
                            // summon.
                            floorscripts.Sort((x, y) => Vector3.Distance(x.transform.position, character.position).CompareTo(Vector3.Distance(y.transform.position, character.position)));
                            indexLastWorked = i;
                            var freeFloorsList = floorscripts;
                            FloorScript freeFloor = null;
                            if (freeFloorsList != null)
                            {
                                for (int j = 0; j < freeFloorsList.Count; j++)
                                {
                                    // Collision-map coordinates are built as (|x|, z) from the
                                    // tile's world position.
                                    Vector2 location = new Vector2(Mathf.Abs(freeFloorsList[j].gameObject.transform.position.x), freeFloorsList[j].gameObject.transform.position.z);
                                    if (PathController.GetColisionMapState(location) == false && !(freeFloorsList[j].entityAbove is Character))
                                    {
                                        freeFloor = freeFloorsList[j];
                                        break;
                                    }
                                }
                            }
                            if (freeFloor != null)
                            {
                                character.skills[i].CreateAction(character, freeFloor.entity);
                            }
                            // The summon skill ends this iteration even when no tile was found,
                            // and it still counts as the last skill used.
                            continue;
                        }
                    }
                    // Only skills off cooldown reach these branches.
                    if (character.currentAction == null && character.skills[i] != null && character.skills[i].currentCooldown == 0)
                    {
                        //Targets self defensively
                        if ((character.skills[i].skillTypes.Contains(SkillType.SelfTarget) && character.skills[i].name != "Arcane Blast" && character.skills[i].skillTypes.Contains(SkillType.DefensiveSingleTarget)))
                        {
                            indexLastWorked = i;
                            bool MACast = true;
                            // The self-cast defensive skill is used only when neither a "Magic
                            // Armor" nor a "Magic Shield" buff is present.
                            for (int j = 0; j < character.buffs.Count; j++)
                            {
                                if (character.buffs[j].skillName == "Magic Armor" || character.buffs[j].skillName == "Magic Shield")
                                {
                                    MACast = false;
                                    break;
                                }
                            }
                            if (MACast == true)
                            {
                                character.skills[i].CreateAction(character, target);
                                playerAttacked = true;
                            }
                        }
                        //AoE Range Attack Targets the player
                        else if (character.skills[i].skillTypes.Contains(SkillType.OffensiveAoe) && character.skills[i].name != "Targeted Quake")
                        {
                            // Measures from the boss's tile nearest the target. For example, a
                            // distance of 3.4 rounds to 3 and fits a range of 3, while 3.6 rounds
                            // to 4 and does not.
                            GameObject[] targetTiles = character.GetTilesUnderCharacter;
                            Array.Sort(targetTiles, (x, y) => Vector3.Distance(x.transform.position, target.position).CompareTo(Vector3.Distance(y.transform.position, target.position)));
                            float dist = Vector3.Distance(targetTiles[0].transform.position, target.position);
                            if (Mathf.RoundToInt(dist) <= character.skills[i].range)
                            {
                                indexLastWorked = i;
                                character.skills[i].CreateAction(character, target);
                                playerAttacked = true;
                            }
                        }
                        else
                        {
                            //Attacks
                            if (character.skills[i].skillTypes.Contains(SkillType.MeleeAttack)
                            || (character.skills[i].skillTypes.Contains(SkillType.SelfTarget) && character.skills[i].name != "Bifurcation" && !character.skills[i].skillTypes.Contains(SkillType.DefensiveSingleTarget))
                            || (character.skills[i].skillTypes.Contains(SkillType.RequiredTarget) && !character.skills[i].skillTypes.Contains(SkillType.Trap) && !character.skills[i].skillTypes.Contains(SkillType.Teleport)))
                            {
                                // Healing skills are kept out of the attack branches; they are
                                // only cast through the hurt-boss check above.
                                if (character.skills[i].name != "Leech Life" && character.skills[i].name != "Heal Wounds" && character.skills[i].name != "Fortitude")
                                {
                                    indexLastWorked = i;
                                    character.skills[i].CreateAction(character, target);
                                    playerAttacked = true;
                                    continue;
                                }

                            }
                            // Catches required-target skills that the attack test above turned
                            // away, such as traps and teleports.
                            if (character.skills[i].skillTypes.Contains(SkillType.RequiredTarget))
                            {
                                if (character.skills[i].name != "Leech Life" && character.skills[i].name != "Heal Wounds" && character.skills[i].name != "Fortitude")
                                {
                                    indexLastWorked = i;
                                    character.skills[i].CreateAction(character, target);
                                    playerAttacked = true;
                                }
                            }
                        }
                    }
                }
                // Rotates the skill used to the end and shifts the later ones left by one. For
                // example, [A,B,C,D] with index 1 becomes [A,C,D,B], so other skills are scanned
                // first next time.
                if (indexLastWorked != int.MinValue)
                {
                    BaseSkill temp = character.skills[indexLastWorked];
                    int count = character.skills.Length;
                    for (int i = 0; i < count; i++)
                    {
                        if (i >= indexLastWorked)
                        {
                            if (i + 1 < count)
                            {
                                character.skills[i] = character.skills[i + 1];
                            }
                        }
                    }
                    character.skills[count - 1] = temp;
                }
            }
            // The auto-attack also counts as attacking the player for the crystal logic in Decide.
            if (character.currentAction == null)
            {
                character.autoAttack.CreateAction(character, target);
                playerAttacked = true;
            }
        }
        return character.currentAction == null ? false : true;
    }

    private void GemTimer()
    {
        // Stops counting once the boss is gone, dead or out of combat. gemSpawnerAdded is cleared,
        // so the next Decide subscribes it again.
        if (character == null || character.health.current <= 0 || !character.inCombat)
        {
            Global.dungeonController.onTurnChange -= GemTimer;
            gemSpawnerAdded = false;
            return;
        }
        else
        {
            // One decrement per turn-change event; GemSpawn drops a gem once this reaches 0.
            gemSpawnTimer--;
        }
    }


    /// <summary>
    /// Sets freeFloorTile to the tile where the next gem lands. By default it is the nearest open
    /// floor of this room near the player. It is replaced by the first step of the path from the
    /// player to the boss, unless that step is one of the boss's own tiles.
    /// </summary>
    private void DoAction()
    {
        // OverlapBox takes half extents, so this is a 2×2×2 box centered on the player.
        Collider[] boardList = Physics.OverlapBox(new Vector3(Global.player.gameObject.transform.position.x, Global.player.gameObject.transform.position.y, Global.player.gameObject.transform.position.z), new Vector3(1, 1, 1));
        List<Vector2> possibleTiles = PathController.GetPathToCharacter(Global.player, character);
        Array.Sort(boardList, (x, z) => Vector3.Distance(Global.player.position, x.transform.position).CompareTo(Vector3.Distance(Global.player.position, z.transform.position)));
        // Reset first, so a failed search leaves an object at the origin rather than the previous
        // gem's tile.
        freeFloorTile = new GameObject();
        for (int i = 0; i < boardList.Length; i++)
        {
            if (boardList[i].gameObject.name.Contains("Floor"))
            {
                Vector2 location = new Vector2(Mathf.Abs(boardList[i].gameObject.transform.position.x), boardList[i].gameObject.transform.position.z);
                if (PathController.GetColisionMapState(location) == false)
                {
                    bool FoundGood = false;
                    for (int j = 0; j < character.room.noninteractableEnties.Count; j++)
                    {
                        // A floor collider counts only if one of this room's non-interactable
                        // entities has the same x and z.
                        if (character.room.noninteractableEnties[j].gameObject.transform.position.x == boardList[i].gameObject.transform.position.x &&
                        character.room.noninteractableEnties[j].gameObject.transform.position.z == boardList[i].gameObject.transform.position.z)
                        {
                            FoundGood = true;
                            break;
                        }
                    }
                    if (!FoundGood) { continue; }
                    freeFloorTile = boardList[i].gameObject;
                    break;
                }
            }
        }
        // A path that exists overrides the nearby-floor choice with the tile one step from the
        // player toward the boss.
        if (possibleTiles != null)
        {
            bool check = false;
            for (int i = 0; i < character.GetCharacterGridCoordinates.Count; i++)
            {
                if (possibleTiles[0] == character.GetCharacterGridCoordinates[i])
                {
                    check = true;
                    break;
                }
            }
            if (!check)
            {
                NoninteractableEntity pt = Global.dungeonController.FindTileByLocation(possibleTiles[0]);
                freeFloorTile = pt.gameObject;
            }
        }
    }

    /// <summary>
    /// Public and called from Decide every turn. It drops a gem only when the turn counter has run
    /// out and the boss is alive and in combat.
    /// </summary>
    public void GemSpawn()
    {
        if (character == null || character.health.current <= 0 || !character.inCombat)
        {
            Global.dungeonController.onTurnChange -= GemSpawn;
            return;
        }
        else
        {
            List<FloorScript> freeFloorsList = new List<FloorScript>();
            // For example, the timer was set to 6 and six turn changes bring it to 0; the spawn
            // below then runs and sets it back to 6.
            if (gemSpawnTimer <= 0)
            {
                DoAction();
                coor = freeFloorTile.transform.position;
                // A zero position from DoAction means no landing tile was found, so nothing
                // spawns, but the timer is still reset below.
                if (coor != Vector3.zero)
                {
                    float time = UnityEngine.Random.Range(1.0f, 1.8f);
                    GameObject gem;
                    // The actor is built at the origin so that movable.position is just the
                    // child's offset when the effect is placed; the actor moves to the tile
                    // afterwards.
                    GameObject actor = UnityEngine.Object.Instantiate(ResourceManager.GetObject<GameObject>("Actor"));
                    actor.transform.position = Vector3.zero;
                    Transform movable = actor.transform.GetChild(0);
                    GameObject particle = UnityEngine.Object.Instantiate(ResourceManager.GetObject<GameObject>("CFX_DynamiteShowUp"));
                    particle.transform.position = movable.position + new Vector3(coor.x - 0.5f, 1.5f, coor.z - 0.5f);
                    // Range with int bounds yields 1 to 6, one value per gem prefab; the
                    // completion callback uses the same value to pick the matching entity type.
                    int rnd = UnityEngine.Random.Range(1, 7);
                    if (rnd == 1)
                    {
                        gem = UnityEngine.Object.Instantiate(ResourceManager.GetObject<GameObject>("Gem1"));
                    }
                    else if (rnd == 2)
                    {
                        gem = UnityEngine.Object.Instantiate(ResourceManager.GetObject<GameObject>("Gem2"));
                    }
                    else if (rnd == 3)
                    {
                        gem = UnityEngine.Object.Instantiate(ResourceManager.GetObject<GameObject>("Gem3"));
                    }
                    else if (rnd == 4)
                    {
                        gem = UnityEngine.Object.Instantiate(ResourceManager.GetObject<GameObject>("Gem4"));
                    }
                    else if (rnd == 5)
                    {
                        gem = UnityEngine.Object.Instantiate(ResourceManager.GetObject<GameObject>("Gem5"));
                    }
                    else
                    {
                        gem = UnityEngine.Object.Instantiate(ResourceManager.GetObject<GameObject>("Gem6"));
                    }
                    // The gem starts 1.5 units above the movable child, then the whole actor is
                    // moved onto the chosen tile.
                    gem.transform.parent = movable;
                    gem.transform.localPosition = new Vector3(0, 1.5f, 0);
                    actor.transform.parent = Global.geometryLevel;
                    actor.transform.position = coor;
                    // From here until the tween finishes, Decide does nothing beyond calling
                    // GemSpawn.
                    gemDroped = false;
                    // Over half a second, the gem falls to just above the floor at the tile's x
                    // and z; everything that makes it part of the level happens when the fall
                    // completes.
                    LeanTween.move(gem, new Vector3(coor.x, 0.005f, coor.z), 0.5f).setEase(LeanTweenType.easeInSine).onComplete = () =>
                    {
                        // Turns off every enabled MeshRenderer found under the actor hierarchy,
                        // the gem's children included.
                        MeshRenderer[] meshes = actor.gameObject.GetComponentsInChildren<MeshRenderer>();
                        for (int j = 0; j < meshes.Length; j++)
                        {
                            meshes[j].GetComponent<Renderer>().enabled = false;
                        }
                        Props props = Props.Chest;
                        InteractableEntity interactableEntity = null;
                        if (rnd == 1)
                        {
                            props = (Props)Enum.Parse(typeof(Props), "Gem1");
                            interactableEntity = new QuestInteractableEntity(gem, (InteractableEntityType)Enum.Parse(typeof(InteractableEntityType), "Gem1"));
                        }
                        else if (rnd == 2)
                        {
                            props = (Props)Enum.Parse(typeof(Props), "Gem2");
                            interactableEntity = new QuestInteractableEntity(gem, (InteractableEntityType)Enum.Parse(typeof(InteractableEntityType), "Gem2"));
                        }
                        else if (rnd == 3)
                        {
                            props = (Props)Enum.Parse(typeof(Props), "Gem3");
                            interactableEntity = new QuestInteractableEntity(gem, (InteractableEntityType)Enum.Parse(typeof(InteractableEntityType), "Gem3"));
                        }
                        else if (rnd == 4)
                        {
                            props = (Props)Enum.Parse(typeof(Props), "Gem4");
                            interactableEntity = new QuestInteractableEntity(gem, (InteractableEntityType)Enum.Parse(typeof(InteractableEntityType), "Gem4"));
                        }
                        else if (rnd == 5)
                        {
                            props = (Props)Enum.Parse(typeof(Props), "Gem5");
                            interactableEntity = new QuestInteractableEntity(gem, (InteractableEntityType)Enum.Parse(typeof(InteractableEntityType), "Gem5"));
                        }
                        else
                        {
                            props = (Props)Enum.Parse(typeof(Props), "Gem6");
                            interactableEntity = new QuestInteractableEntity(gem, (InteractableEntityType)Enum.Parse(typeof(InteractableEntityType), "Gem6"));
                        }
                        // Through the EntityId component, the gem's GameObject is linked to its
                        // new entity and the boss's room and marked as interactable.
                        EntityId id = gem.AddComponent<EntityId>();
                        id.entity = interactableEntity;
                        id.room = character.room;
                        id.state = EntityState.IsInteractable;
                        gem.AddComponent<HighlightScriptInteractable>();
                        // Registering the gem in the room's interactable list puts it in the list
                        // Decide scans for crystals, where its "Gemstone" name keeps it from
                        // matching "Power".
                        character.room.interactableEntities.Add(interactableEntity);
                        interactableEntity.isRevealed = true;
                        interactableEntity.movable = movable.gameObject;
                        interactableEntity.name = "Gemstone";
                        // Marks the gem's tiles as blocked on the collision map, so path and
                        // free-tile checks treat them as occupied.
                        PathController.ChangeCollisionMapTileState(new CollisionElement(interactableEntity.location, true, interactableEntity.gridSize));
                        // Requires the gem prefab to carry a GemHandler component.
                        gem.gameObject.GetComponent<GemHandler>().OnDrop();
                        // Lets Decide run its full AI again on the next turn.
                        gemDroped = true;
                        // Records the spawn for the monster statistics as an Air event named "Gem
                        // Spawn", with a zero-duration Nature effect attached to a new skill.
                        DamageData damageData = new DamageData(ElementType.Air, "Gem Spawn", true);
                        damageData.sourceCharacter = character;
                        damageData.skill = new BaseSkill();
                        damageData.skill.enemyEffects = new List<BuffEffect>();
                        damageData.skill.enemyEffects.Add(new BuffEffect("Gem Spawn", 0.0f, BuffEffectType.None, ElementType.Nature, BuffEffectSource.Skill));
                        damageData.skill.enemyEffects[damageData.skill.enemyEffects.Count - 1].intitialDuration = 0;
                        damageData.skill.name = damageData.skillName;
                        damageData.skill.iconName = "Gem Spawn";
                        Monstropedia.inst.AccumulateDungeonMonsterDataCombat(damageData, character, true);
                    };
                }
                // Reset whether or not a gem was placed, so the next attempt comes six turn
                // changes later.
                gemSpawnTimer = 6;
            }
        }
    }
}
