/*
 * Runs the turn-based loop of a dungeon scene and builds the scene objects for tiles and props.
 * FixedUpdate waits for the level to load and fires DungeonLoaded once. It then alternates between
 * two phases, selected by oncePerTurn and currentCharacterIndex: it waits until every relevant
 * action has finished, prepares a new turn (buffs, deaths, experience), and then steps characters
 * through CharacterUpdate, PreActionValidations and DoAction until the index reaches the end of
 * the list. The Assemble methods wrap a resource prefab in an "Actor" holder, hide its renderers,
 * and attach an EntityId that links the GameObject to its entity and room. Coroutine helpers run
 * delayed win and lose transitions, floor recoloring from the collision map, and generic delayed
 * callbacks.
 */
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

/// <summary>
/// Start stores this instance in Global.dungeonController. The lookup and coroutine methods read
/// lists through that static rather than through this, so they see the same lists only while this
/// is the registered controller.
/// </summary>
public class DungeonController : MonoBehaviour
{
    /// <summary>
    /// Signature for DungeonLoaded subscribers. It takes no arguments, so handlers read whatever
    /// state they need from the scene.
    /// </summary>
    public delegate void DungeonLoadedHandler();

    public float timeStarted;
    public float timeEnded;
    /// <summary>
    /// Index into characters of the character whose slot is running. FixedUpdate, CharacterUpdate,
    /// PreActionValidations and DoAction all move it. It reaches characters.Count only briefly,
    /// because CharacterUpdate wraps it back to 0 in the same call.
    /// </summary>
    public int currentCharacterIndex;
    /// <summary>
    /// True while the controller waits for all actions to finish before starting a turn.
    /// FixedUpdate sets it false when a turn starts, and CharacterUpdate sets it true again after
    /// the last character's slot.
    /// </summary>
    public bool oncePerTurn;
    /// <summary>
    /// Start clears this flag, and FixedUpdate does nothing until something sets it true.
    /// </summary>
    public bool dungeonIsLoaded;
    /// <summary>
    /// Turn order. Start replaces it with an empty list, so characters added before Start are
    /// dropped.
    /// </summary>
    public List<Character> characters = new List<Character>();
    public List<Action> onActionEnd = new List<Action>();

    /// <summary>
    /// Raised at the end of NewTurnPreparation, and only when the player has finished an action
    /// that turn.
    /// </summary>
    public event Action onTurnChange;

    public bool combat;
    /// <summary>
    /// Scratch reference shared by both floor-color coroutines. Each tile overwrites it, so
    /// afterwards it holds only the last renderer processed.
    /// </summary>
    MeshRenderer render;

    bool _collisionMapColorUpdate;

    public event DungeonLoadedHandler DungeonLoaded;

    public List<Room> rooms = new List<Room>();

    Sprite _EXP;
    /// <summary>
    /// Loads the floating-text sprite from Resources on first read and caches it for later reads.
    /// </summary>
    Sprite EXP
    {
        get
        {
            if (_EXP == null)
            {
                _EXP = Resources.Load<Sprite>("Sprites/FloatingText/XPFloatingText");
            }

            return _EXP;
        }
    }

    /// <summary>
    /// While this is true, LateUpdate starts an UpdateColisionMapColorCoroutine every frame.
    /// Setting it to false schedules a reset pass instead.
    /// </summary>
    public bool collisionMapColorUpdate
    {
        get
        {
            return _collisionMapColorUpdate;
        }
        set
        {
            _collisionMapColorUpdate = value;
            if (!value)
            {
                // The reset waits 1.1 s, which is longer than the 1.0 s delay of the update
                // coroutines. Example: the flag is cleared at t=5.0 and the last update pass,
                // started near t=4.98, runs near t=5.98. The reset runs at t=6.1, so it overrides
                // that final tint.
                StartCoroutine(DefautColisionMapColorCoroutine(1.1f));
            }

        }
    }

    public int CurrentCharacterIndex
    {
        get
        {
            return currentCharacterIndex;
        }
    }

    /// <summary>
    /// Reading this property can change currentCharacterIndex. If the index is out of range (for
    /// example 3 with three characters), the catch clamps it to Count-1 and returns the last
    /// character. With an empty list Count-1 is -1, so the second indexing throws as well and the
    /// exception leaves the property.
    /// </summary>
    public Character currentCharacter
    {
        get
        {
            try
            {
                return characters[currentCharacterIndex];
            }
            catch (Exception)
            {
                currentCharacterIndex = characters.Count - 1;
                return characters[currentCharacterIndex];
            }
        }
    }

    /// <summary>
    /// CharacterUpdate returns immediately while this is false. Nothing in this class sets it.
    /// </summary>
    public bool dropped = true;

    /// <summary>
    /// Becomes non-null once the defeat screen exists. CheckLoseCondition then reports true on
    /// every later tick, which stops all character updates.
    /// </summary>
    GameObject defeatScreen;

    string[] _containers;
    /// <summary>
    /// Names of the prefabs in the containers resource folder. They are built on first read and
    /// cached, so Resources.LoadAll runs once. AssembleInteractableEntity uses them to create Loot
    /// entities.
    /// </summary>
    string[] containers
    {
        get
        {
            if (_containers == null)
            {
                GameObject[] containers = Resources.LoadAll<GameObject>("Prefabs/InteractableEntyties/Containers");
                _containers = new string[containers.Length];
                for (int i = 0; i < _containers.Length; i++)
                {
                    _containers[i] = containers[i].transform.name;
                }
            }

            return _containers;
        }
    }

    string[] _decoration;
    /// <summary>
    /// Names of the decoration prefabs, built on first read and cached. A prop whose name matches
    /// becomes a Decoration in AssembleInteractableEntity, and this list is checked before the
    /// container and quest-item lists.
    /// </summary>
    string[] decoration
    {
        get
        {
            if (_decoration == null)
            {
                GameObject[] decorations = Resources.LoadAll<GameObject>("Prefabs/InteractableEntyties/Decorations");
                _decoration = new string[decorations.Length];
                for (int i = 0; i < _decoration.Length; i++)
                {
                    _decoration[i] = decorations[i].transform.name;
                }
            }

            return _decoration;
        }
    }

    public CombatDirectionController combatDirectionController;

    string[] _questItems;
    /// <summary>
    /// Names of the quest-item prefabs, built on first read and cached. A prop name matched here,
    /// after decorations and containers, becomes a QuestInteractableEntity.
    /// </summary>
    string[] questItems
    {
        get
        {
            if (_questItems == null)
            {
                GameObject[] decorations = Resources.LoadAll<GameObject>("Prefabs/InteractableEntyties/QuestItems");
                _questItems = new string[decorations.Length];
                for (int i = 0; i < _questItems.Length; i++)
                {
                    _questItems[i] = decorations[i].transform.name;
                }
            }

            return _questItems;
        }
    }

    /// <summary>
    /// Resets per-scene turn state and registers this controller globally. Actual turn processing
    /// waits until dungeonIsLoaded is set.
    /// </summary>
    private void Start()
    {
        Global.player.ClearActions();
        // Input stays blocked until the end-of-turn branch of CharacterUpdate releases it.
        InputBlocker.inst.blockEnable = true;
        oncePerTurn = true;
        characters = new List<Character> { };
        combat = true;
        Global.dungeonController = this;
        dungeonIsLoaded = false;
        combatDirectionController = gameObject.GetComponent<CombatDirectionController>();
    }

    public void Update()
    {
    }

    /// <summary>
    /// Returns false only in one case: a non-player current character is within enterCombatRange
    /// while the player is out of combat, the player's current action is unfinished, and that
    /// character's initiative is lower than the player's. Example: monster initiative 3, player
    /// initiative 5, distance 2 against a range of 4, player still moving gives false. Every other
    /// case returns true.
    /// </summary>
    private bool canUpdate
    {
        get
        {
            if (currentCharacter != Global.player && !Global.player.inCombat)
            {
                if (currentCharacter.behavior.distance <= currentCharacter.behavior.enterCombatRange)
                {
                    if (Global.player.currentAction != null)
                    {
                        if (Global.player.currentAction.GetStatus != ActionStatus.Finished)
                        {
                            if (currentCharacter.initiative < Global.player.initiative)
                                return false;
                        }
                    }
                }
                return true;
            }

            return true;
        }
    }

    /// <summary>
    /// Ensures DungeonLoaded fires only once for this controller.
    /// </summary>
    bool onDungeonLoadedEventCalled;

    /// <summary>
    /// Drives the turn loop on the fixed physics step, so one tick here is one decision step,
    /// independent of the frame rate.
    /// </summary>
    private void FixedUpdate()
    {
        if (dungeonIsLoaded)
        {
            if (!onDungeonLoadedEventCalled)
            {
                onDungeonLoadedEventCalled = true;
                OnDungeonLoaded();
            }
            if (oncePerTurn)
            {
                // A new turn can start only at index 0 and only once CheckActionsComplition
                // reports that nothing is still running. The turn counter and the dungeon event
                // therefore advance exactly once per started turn.
                if (currentCharacterIndex == 0)
                {
                    if (CheckActionsComplition())
                    {
                        oncePerTurn = false;
                        NewTurnPreparation();
                        Global.turnCounter++;

                        Global.dungeonEvent.Update();
                    }
                }
            }

            // CheckLoseCondition is evaluated only while characters are acting (short-circuit on
            // oncePerTurn). Once it returns true, characters receive no further updates.
            if (!oncePerTurn && !CheckLoseCondition())
                CharacterUpdate();

            // While waiting for the next turn, the index steps back by one per tick until it
            // reaches 0, the only index at which a turn can start. Example: index 3 takes three
            // ticks to reach 0.
            if (oncePerTurn && currentCharacterIndex > 0)
            {
                currentCharacterIndex--;
            }

            // Outside combat only slot 0 is used, so any higher index is reset on every tick.
            if (!Global.player.inCombat && currentCharacterIndex > 0)
            {
                currentCharacterIndex = 0;
            }
        }
    }

    /// <summary>
    /// Invokes the subscribers. The null check covers the case with no subscribers.
    /// </summary>
    void OnDungeonLoaded()
    {
        if(DungeonLoaded != null)
        {
            DungeonLoaded();
        }
    }

    /// <summary>
    /// Returns true when no relevant character still has an action to run. Non-player characters
    /// outside combat are ignored. A character that is unrevealed, has no action, or has finished
    /// counts as done. Otherwise a NotSet action with distance left is started here and the method
    /// returns false, and an InProgress action also returns false. A NotSet action with no distance
    /// left counts as done.
    /// </summary>
    private bool CheckActionsComplition()
    {
        for (int i = 0; i < characters.Count; i++)
        {
            Character character = characters[i];

            if (character != Global.player && !character.inCombat)
                continue;

            if (!character.isRevealed || character.currentAction == null || (character.currentAction != null && character.currentAction.GetStatus == ActionStatus.Finished))
            {
                // When the player finishes an action outside combat, the player gets a combat
                // check and finishedAction is set. That flag gates the new-turn work and the
                // end-of-turn pass.
                if (character == Global.player)
                {
                    if (character.currentAction != null && character.currentAction.GetStatus == ActionStatus.Finished && !character.inCombat)
                    {
                        CombatController.CombatCheck(character);

                        Global.player.finishedAction = true;
                    }
                }
            }
            else
            {
                ActionStatus status = character.currentAction.status;

                // Starting the action here gives this check a side effect: a waiting action begins
                // on the tick that found it. The loop then stops, so characters later in the list
                // are checked on the next tick.
                if (character.distanceLeft > 0 && status == ActionStatus.NotSet)
                {
                    character.currentAction.Execute();

                    return false;
                }
                else if (status == ActionStatus.InProgress && character.currentAction != null)
                    return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Linear scan that returns the first character with a matching ID, or null if none matches.
    /// </summary>
    public Character GetCharacterByID(int ID)
    {
        for (int i = 0; i < characters.Count; i++)
        {
            if (characters[i].ID == ID)
                return characters[i];
        }
        return null;
    }

    /// <summary>
    /// Find character by his world position
    /// </summary>
    public Character FindCharacterByPosition(Vector3 position)
    {
        // Unity's Vector3 == tolerates only tiny floating-point differences, so the character must
        // stand at essentially the exact position. The first match is returned, and null if there
        // is none.
        for (int i = 0; i < Global.dungeonController.characters.Count; i++)
        {
            if (position == Global.dungeonController.characters[i].gameObject.transform.position)
            {
                return Global.dungeonController.characters[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Find non interactable tile by his world position
    /// </summary>
    public NoninteractableEntity FindTileByPosition(Vector3 position)
    {
        // Searches the rooms in list order and returns the first tile at that position, or null.
        // If rooms share a position, the earlier room's tile is returned.
        for (int r = 0; r < Global.dungeonController.rooms.Count; r++)
        {
            for (int n = 0; n < Global.dungeonController.rooms[r].noninteractableEnties.Count; n++)
            {
                if (Global.dungeonController.rooms[r].noninteractableEnties[n].gameObject.transform.position == position)
                {
                    return Global.dungeonController.rooms[r].noninteractableEnties[n];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Find non interactable tile by his location in room matrix
    /// </summary>
    public NoninteractableEntity FindTileByLocation(Vector2 location)
    {
        // Compares location values across every room in list order and returns the first match, or
        // null. If two rooms contain the same location value, the tile from the earlier room is
        // returned.
        for (int r = 0; r < Global.dungeonController.rooms.Count; r++)
        {
            for (int n = 0; n < Global.dungeonController.rooms[r].noninteractableEnties.Count; n++)
            {
                if (Global.dungeonController.rooms[r].noninteractableEnties[n].location == location)
                {
                    return Global.dungeonController.rooms[r].noninteractableEnties[n];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Find non interactable tile by his world location inside room
    /// </summary>
    public NoninteractableEntity FindTileByPosition(Room room, Vector3 position)
    {
        // Same comparison as the global position search, restricted to the tiles of one room.
        for (int n = 0; n < room.noninteractableEnties.Count; n++)
        {
            if (room.noninteractableEnties[n].gameObject.transform.position == position)
            {
                return room.noninteractableEnties[n];
            }
        }
        return null;
    }

    /// <summary>
    /// Runs once per turn from FixedUpdate, walking the list from the end. For each character it
    /// resets per-turn flags, and for revealed characters it also runs buffs, clears combat
    /// characters' queues, handles player level-ups and starts death actions for characters at zero
    /// health. It finishes by raising onTurnChange.
    /// </summary>
    void NewTurnPreparation()
    {
        Array.Sort(characters.ToArray());

        for (int i = characters.Count - 1; i >= 0; i--)
        {
            // This condition does not depend on i. When the player is out of combat and has not
            // finished an action, no character gets its per-turn reset.
            if (!Global.player.inCombat && !Global.player.finishedAction)
                continue;

            Character character = characters[i];

            // These flags are reset even for unrevealed characters, before the reveal check below
            // skips the rest.
            character.behavior.tryToAttack = true;
            character.oncePerEntityTurn = true;

            if (!character.isRevealed)
                continue;

            character.RunBuff();

            // Characters in combat start each turn with an empty queue and no target, so their
            // behavior has to choose again during the character pass.
            if (character.inCombat)
            {
                character.ClearActions();
                character.behavior.target = null;
                // Clears the player-move flag when the character processed at index 0 is in
                // combat.
                if (i == 0)
                {
                    CombatController.movePlayer = false;
                }
            }
            if ((Character)Global.player == character)
            {
                // Repeats LevelUpAction until the experience percent falls below 100, so a large
                // gain can give several levels in one turn. The loop depends on each LevelUpAction
                // lowering that percent. The level < 100 guard is checked only before the loop.
                if (Global.player.GetExperiencePercent() >= 100 && Global.player.level < 100)
                {
                    while (Global.player.GetExperiencePercent() >= 100)
                    {
                        new LevelUpAction(Global.player, null).Execute();
                    }
                    if (Global.player.GetExperiencePercent() < 100)
                    {
                        // Converts the percent to a 0–1 fraction for the bar, for example 45
                        // becomes 0.45.
                        ActionBar.inst.ExperienceUpdate(Global.player.GetExperiencePercent() / 100.0f, Global.player);
                    }
                    if (Global.player.level == 100)
                    {
                        ActionBar.inst.ExperienceUpdate(100, Global.player);
                    }
                }
            }

            // Death handling for a character at zero or less health: its queue is cleared, it is
            // marked dying, it is counted as defeated if countDefeated is set, and for non-players
            // a removal action is queued and started.
            if (character.health.current <= 0)
            {
                character.ClearActions();
                character.isDying = true;

                if (character.countDefeated)
                {
                    Global.player.enemiesDefeated++;
                }

                if (character != null)
                {
                    if (!(character is Player) && character.isDying)
                    {
                        // diedFromFloor suppresses the kill experience. It is cleared afterwards
                        // so the flag does not affect a later death check.
                        if (!character.diedFromFloor)
                        {
                            Global.player.floatingText.AddMessage(Global.player, character.GetKillExperience() + " XP", new Color(1f, 0.6f, 0f));
                            Global.player.experience += character.GetKillExperience();
                        }

                        character.diedFromFloor = false;
                        // Summons are removed with DesumonAction instead of playing a DyingAction.
                        if (character.behavior is SummonBehaviour)
                        {
                            var desumonAction = new DesumonAction(character, null);
                            character.AddAction(desumonAction);
                            desumonAction.Execute();
                        }
                        else
                        {
                            var dyingAction = new DyingAction(character, null);
                            character.AddAction(dyingAction);
                            dyingAction.Execute();
                        }
                    }
                }
            }
        }

        if (onTurnChange != null && Global.player.finishedAction)
            onTurnChange();
    }

    /// <summary>
    /// Handles a target that is already marked dying. A non-summon, or a summon under Possession,
    /// that is not already in DyingAction gets a started DyingAction, the player receives kill
    /// experience, and the defeat count is updated. The method then returns. A dying summon without
    /// Possession gets a DesumonAction. A target that is not dying gets nothing.
    /// </summary>
    public void CheckTargetHp(Character targetCharacter)
    {
        if (targetCharacter != null && !(targetCharacter is Player))
        {
            if (!(targetCharacter.behavior is SummonBehaviour) || (targetCharacter.behavior is SummonBehaviour && targetCharacter.characterStatus.Contains(CharacterStatus.Possession)))
            {
                if (targetCharacter.isDying)
                {
                    // This check keeps a second call from starting another death or giving
                    // experience twice while the DyingAction is current.
                    if (!(targetCharacter.currentAction is DyingAction))
                    {
                        Global.player.floatingText.AddMessage(Global.player, targetCharacter.GetKillExperience() + " XP", new Color(1f, 0.6f, 0f));
                        var dyingAction = new DyingAction(targetCharacter, null);
                        dyingAction.Execute();
                        targetCharacter.AddAction(dyingAction);

                        Global.player.experience += targetCharacter.GetKillExperience();
                        if (targetCharacter.countDefeated)
                        {
                            Global.player.enemiesDefeated++;
                        }
                    }
                    return;
                }
            }
        }

        if (targetCharacter != null && targetCharacter.behavior is SummonBehaviour && targetCharacter.isDying)
        {
            var desumonAction = new DesumonAction(targetCharacter, null);
            desumonAction.Execute();
            targetCharacter.AddAction(desumonAction);
        }
    }

    /// <summary>
    /// Adds value directly to health or mana and shows it as floating text. The value is added as
    /// given, so a negative value subtracts and shows, for example, "-5 HP". Any other effect type
    /// does nothing.
    /// </summary>
    public void AddFloatingTextWithDeleayForHPOrMP(Character character, int value, BuffEffectType buffEffectType)
    {
        if (buffEffectType == BuffEffectType.Health)
        {
            character.health.current += value;
            character.floatingText.AddMessage(character, value + " HP", new Color32(180, 78, 64, 0));
        }
        else if (buffEffectType == BuffEffectType.Mana)
        {
            character.mana.current += value;
            character.floatingText.AddMessage(character, value + " MP", new Color(0f, 0f, 1f));
        }
    }

    /// <summary>
    /// Runs one slot of the acting phase per tick. In combat it processes currentCharacter and
    /// advances the index when that character cannot act or is done. Out of combat it processes
    /// only the player and jumps the index to the end. When the index reaches characters.Count, it
    /// runs a pass over the revealed non-player characters and closes the turn.
    /// </summary>
    private void CharacterUpdate()
    {
        // Waits while the action bar does not exist or dropped is false.
        if (ActionBar.inst == null || !dropped)
        {
            return;
        }

        // A character with no action gets a combat check first, which can change inCombat before
        // the branches below read it.
        if (currentCharacter.currentAction == null)
        {
            CombatController.CombatCheck(currentCharacter);
        }

        if (Global.player.inCombat)
        {
            // Prisoners never act in combat; their slot is passed at once.
            if (currentCharacter.behavior is PrisonerBehavior)
            {
                currentCharacterIndex++;
            }
            else if (PreActionValidations(currentCharacter))
            {
                // After acting, the camera is moved to a character in combat that is not already
                // the camera target, still has movement, and has a non-idle action (or is the
                // player).
                DoAction(currentCharacter);

                if (CameraMovement.inst.player != currentCharacter.gameObject && currentCharacter.distanceLeft > 0 && currentCharacter.inCombat)
                {
                    if (currentCharacter.currentAction != null || currentCharacter is Player)
                    {
                        if (!(currentCharacter.currentAction is IdleAction))
                        {
                            CameraMovement.inst.SetCamera();
                        }
                    }
                }

                // On the tick the player enters combat, the player's slot ends immediately and the
                // entry flag is cleared.
                if (currentCharacter is Player && Global.player.enteredCombat)
                {
                    Global.player.enteredCombat = false;
                    currentCharacterIndex++;
                }
            }
            else if (currentCharacter is Player)
            {
                // A player who cannot act passes the slot only after all actions finish. The check
                // may also start pending actions as a side effect.
                if (CheckActionsComplition())
                {
                    currentCharacterIndex++;
                }
            }
            else
            {
                // A non-player character that fails validation passes its slot.
                currentCharacterIndex++;
            }
        }
        else
        {
            // Outside combat only the player is processed in this slot. Other characters act in
            // the end-of-turn pass below.
            if (currentCharacter is Player)
            {
                CombatController.CombatCheck(currentCharacter);

                if (PreActionValidations(currentCharacter))
                {
                    DoAction(currentCharacter);

                    if (CameraMovement.inst.player != currentCharacter.gameObject && currentCharacter.distanceLeft > 0 && currentCharacter.inCombat)
                    {
                        if (currentCharacter.currentAction != null || currentCharacter is Player)
                        {
                            if (!(currentCharacter.currentAction is IdleAction))
                            {
                                CameraMovement.inst.SetCamera();
                            }
                        }
                    }
                }
                // Drops the action at index 0 (treated as the current action) when it is a base
                // attack whose auto-attack target already has zero or less health.
                if (currentCharacter.currentAction != null && currentCharacter.currentAction is BaseAttackAction)
                {
                    var action = currentCharacter.currentAction as BaseAttackAction;
                    if (action.GetSourceCharacter.autoAttack.targetCharacter != null && action.GetSourceCharacter.autoAttack.targetCharacter.health.current <= 0)
                    {
                        currentCharacter.RemoveAction(0);
                    }
                }
                // A queued action starts only after the player has finished an action. Input is
                // blocked while it runs.
                if (currentCharacter.currentAction != null && currentCharacter.currentAction.GetStatus == ActionStatus.NotSet && Global.player.finishedAction)
                {
                    InputBlocker.inst.blockEnable = true;
                    currentCharacter.currentAction.Execute();

                }
                // Moving the index to the end closes the turn in this same call, through the block
                // below.
                currentCharacterIndex = characters.Count;
            }
        }

        // End of turn: the index wraps to 0, and each revealed non-player character gets a combat
        // check, validation, a start of any pending action, and a second validation and update.
        if (currentCharacterIndex == characters.Count)
        {
            currentCharacterIndex = 0;

            // Input stays blocked during the pass. It is released at the end only under stricter
            // conditions.
            if (Global.player.room.roomRevealed && Global.player.enteredDungeon)
            {
                InputBlocker.inst.blockEnable = true;
            }

            for (int i = 0; i < characters.Count; i++)
            {
                // Same player-state gate as in NewTurnPreparation, also independent of i.
                if (!Global.player.inCombat && !Global.player.finishedAction)
                    continue;

                if (characters[i] == Global.player)
                    continue;

                if (!characters[i].isRevealed)
                {

                    continue;
                }

                Character character = characters[i];

                CombatController.CombatCheck(character);

                if (PreActionValidations(character))
                {
                    DoAction(character);
                }

                if (character.oncePerEntityTurn && character.isRevealed && character.currentAction != null)
                {
                    if (character.currentAction.GetStatus == ActionStatus.Finished)
                    {
                        character.RemoveAction(0);
                    }

                    if (character.currentAction != null && character.currentAction.GetStatus == ActionStatus.NotSet)
                    {
                        character.currentAction.Execute();
                        continue;
                    }
                }

                // Starts an action that is still NotSet, so it begins in this pass and not next
                // turn.
                if (character.currentAction != null && character.currentAction.GetStatus == ActionStatus.NotSet)
                {
                    character.currentAction.Execute();
                }

                // The second validation lets the character's Update run again now that its pending
                // action has been started.
                if (PreActionValidations(character))
                {
                    DoAction(character);
                }
            }

            // Closes the turn. finishedAction is cleared so the next out-of-combat turn waits for
            // a new player action, and oncePerTurn returns FixedUpdate to waiting for every action
            // to finish.
            Global.player.finishedAction = false;
            currentCharacterIndex = 0;
            oncePerTurn = true;

            // Input is released only if the player's room is revealed, the player has entered the
            // dungeon, the level is not completed, the player is not teleporting to the exit, and
            // no outro movie is playing.
            if (Global.player.room.roomRevealed && Global.player.enteredDungeon && !Global.player.dungeonLevelCompleted && !Global.player.teleportingToExit && !OutroLoader.inst.movieIsPlaying)
            {
                InputBlocker.inst.blockEnable = false;
            }
        }
    }

    /// <summary>
    /// Decides whether DoAction should run for entity on this tick, and changes state on the way.
    /// Death is handled first. Next comes bookkeeping that runs on the first call per turn, then a
    /// series of stop conditions, each calling StopAct and returning false, and then PC decision
    /// logic. It returns true when none of the stop conditions fired.
    /// </summary>
    private bool PreActionValidations(Character entity)
    {
        // A dead player gets a fresh DyingAction and the method returns true, so DoAction runs
        // that action and skips every other check.
        if (entity.health.current <= 0 && entity is Player)
        {
            entity.ClearActions();
            entity.AddAction(new DyingAction(entity, (Character)null));

            return true;
        }
        else if(entity.health.current <= 0 && !(entity is Player))
        {
            // Because && binds tighter than ||, this reads as (not a summon and not already in
            // DyingAction) or (a summon and not already in DesumonAction). This keeps a death
            // action that is already running from being restarted.
            if (!(entity.behavior is SummonBehaviour) && !(entity.currentAction is DyingAction) || (entity.behavior is SummonBehaviour && !(entity.currentAction is DesumonAction)))
            {
                entity.ClearActions();
                entity.isDying = true;

                if (entity != null)
                {
                    if (!(entity is Player) && entity.isDying)
                    {
                        if (!entity.diedFromFloor)
                        {
                            Global.player.floatingText.AddMessage(Global.player, entity.GetKillExperience() + " XP", new Color(1f, 0.6f, 0f));
                            Global.player.experience += entity.GetKillExperience();
                        }

                        entity.diedFromFloor = false;
                        if (entity.behavior is SummonBehaviour)
                        {
                            var desumonAction = new DesumonAction(entity, null);
                            entity.AddAction(desumonAction);
                            desumonAction.Execute();
                        }
                        else
                        {
                            var dyingAction = new DyingAction(entity, null);
                            entity.AddAction(dyingAction);
                            dyingAction.Execute();

                            // On this path only non-summons are added to the defeat count. A dead
                            // non-player then continues to the checks below, where being dying
                            // with a queued action returns false.
                            if (entity.countDefeated)
                            {
                                Global.player.enemiesDefeated++;
                            }
                        }
                    }
                }
            }
        }

        // The first call for this character in a turn drops a finished action at the head of its
        // queue and clears the per-turn flag, so this block runs once per turn. An unrevealed
        // character is stopped here. A non-player character outside combat with nothing queued
        // chooses its next move and returns false, so it acts on a later tick.
        if (entity.oncePerEntityTurn)
        {
            if (entity.currentAction != null)
            {
                if (entity.currentAction.GetStatus == ActionStatus.Finished)
                {
                    entity.RemoveAction(0);
                }
            }

            entity.oncePerEntityTurn = false;

            if (!entity.isRevealed)
            {
                entity.StopAct();
                return false;
            }

            if (entity.currentAction == null && !(entity is Player) && !entity.inCombat)
            {
                entity.behavior.Decide();
                return false;
            }
        }
        else if(entity is Monster)
        {
            // A monster in combat with no action, no target and no path to the player's location
            // has its aggro point reset, targets the player, and passes its slot to the next
            // character.
            if (entity.currentAction == null && entity.inCombat && !entity.oncePerEntityTurn && entity.behavior.target == null && PathController.GetPathToAgropoint(entity.behavior.character, Global.player.location) == null)
            {
                Debug.Log("Test turn for next monster");
                entity.behavior.agroPoint = Vector2.zero;
                entity.behavior.target = Global.player;
                currentCharacterIndex++;
            }
        }

        // Stops characters that are unrevealed or whose room is unrevealed. It also stops
        // non-players that have no movement left or are dying while they have an offensive action
        // or anything queued. Example: a monster with distanceLeft 0 and a queued attack is
        // stopped here.
        if (!entity.isRevealed || !entity.room.roomRevealed || ((entity.distanceLeft == 0 || entity.isDying) && !(entity is Player) && (entity.OffensiveAction || entity.currentAction != null)))
        {
            entity.StopAct();
            return false;
        }
        if (entity.characterStatus.Contains(CharacterStatus.Stun))
        {
            entity.StopAct();
            return false;
        }

        if (entity is Player)
        {
            // The player is stopped when in combat without the ability to act, or when out of
            // combat with no distance left.
            if ((entity.inCombat && !entity.CanAct) || (!entity.inCombat && entity.distanceLeft == 0))
            {
                entity.StopAct();
                return false;
            }
        }

        // An out-of-combat player who already has an action is left to run it. This returns false
        // without calling StopAct.
        if (entity is Player && !entity.inCombat && entity.currentAction != null)
        {
            return false;
        }

        if (entity.entityType == DynamicEntityType.PC)
        {
            // Characters of type PC make a decision when captured, when they have a target, or
            // when they have summon behavior, and only while they can act.
            if (entity.characterStatus.Contains(CharacterStatus.Captured) || entity.behavior.target != null || entity.behavior is SummonBehaviour)
            {
                if (entity.CanAct)
                {
                    entity.behavior.Decide();
                }
            }
        }

        // Shows the end-turn panel for a PC in combat that still has all of its movement
        // (distanceLeft equals maxDistance) and its per-turn flag set.
        if (entity.entityType == DynamicEntityType.PC && entity.inCombat && entity.distanceLeft == entity.maxDistance && entity.oncePerEntityTurn)
        {
            Global.endTurn.EnableEndTurnPanel();
        }

        return true;
    }

    /// <summary>
    /// A PC with an empty queue, movement left and no prisoner behavior is waiting for input, so
    /// only its InputHandled flag is cleared. Any other character runs Update unless the game is
    /// paused. When Update returns true for a PC that can no longer act, the slot passes to the
    /// next character. The per-turn flag is cleared in every case.
    /// </summary>
    private void DoAction(Character entity)
    {
        if (entity.entityType == DynamicEntityType.PC && entity.GetActionCount == 0 && entity.distanceLeft > 0 && !(entity.behavior is PrisonerBehavior))
        {
            if (entity.InputHandled)
            {
                entity.InputHandled = false;
            }
        }
        else
        {
            if (!Global.gamePaused)
            {
                if (entity.Update() && entity.entityType == DynamicEntityType.PC && !entity.CanAct)
                    currentCharacterIndex++;
            }
        }

        entity.oncePerEntityTurn = false;
    }

    /// <summary>
    /// Plays the reveal sound, with the first flag passed through, and then starts dropping the
    /// room's tiles.
    /// </summary>
    public void RoomRevial(Room room, BaseEntity door, bool first = false)
    {
        Global.inviromentalSound.PlayRoomRevealSound(first);
        DropInLine(room, door);
    }

    /// <summary>
    /// The room's drop coroutine runs on this MonoBehaviour, so it stops if this controller's
    /// GameObject is deactivated or destroyed.
    /// </summary>
    public void DropInLine(Room room, BaseEntity door)
    {
        StartCoroutine(room.LineDropCoroutine(door));
    }

    /// <summary>
    /// Builds an interactable prop from its name. The branches are checked in this order: doors
    /// (name contains "Door"), names listed in the builder's props, Brazier, and the SpiderWeb,
    /// SnowPile, AshPile and SandPile piles. Each branch instantiates the prefab, puts it under the
    /// first child of an "Actor" wrapper, places the wrapper under the level geometry at position,
    /// and disables its renderers. Any other name returns null.
    /// </summary>
    public InteractableEntity AssembleInteractableEntity(string name, Vector3 position, Vector2 gridPosition, Room room)
    {
        // True when name matches the string form of a props entry. Because the door test comes
        // first, a door name found in props still takes the door branch.
        bool proper = false;

        for (int i = 0; i < Global.dungeonBuilder.props.Count; i++)
        {
            if (Global.dungeonBuilder.props[i].ToString() == name)
            {
                proper = true;
                break;
            }
        }

        if (name.Contains("Door"))
        {
            string doorType = null;

            bool isFakeDoor = false;

            // Remembers a fake or exit door before name is replaced with the biome door below.
            if (name == "FakeDoor" || name == "ExitDoor")
            {
                doorType = name;
            }

            // Every door except PrisonDoor is replaced by the door of the level's biome, one type
            // per block of ten levels. Levels up to 10 (including 0) use SimpleDoor, 11–20
            // SnowDoor, and so on up to 91–100 CrystalDoor. Above 100 SimpleDoor is used. Example:
            // level 37 gives SandDoor.
            if (name != "PrisonDoor")
            {
                int currentLevelIndex = Global.GetCurrentLevelIndex;

                if (currentLevelIndex <= 10)
                {
                    name = Enum.GetName(typeof(InteractableEntityType), InteractableEntityType.SimpleDoor);
                }
                else if (currentLevelIndex <= 20)
                {
                    name = Enum.GetName(typeof(InteractableEntityType), InteractableEntityType.SnowDoor);
                }
                else if (currentLevelIndex <= 30)
                {
                    name = Enum.GetName(typeof(InteractableEntityType), InteractableEntityType.LavaDoor);
                }
                else if (currentLevelIndex <= 40)
                {
                    name = Enum.GetName(typeof(InteractableEntityType), InteractableEntityType.SandDoor);
                }
                else if (currentLevelIndex <= 50)
                {
                    name = Enum.GetName(typeof(InteractableEntityType), InteractableEntityType.NetherDoor);
                }
                else if (currentLevelIndex <= 60)
                {
                    name = Enum.GetName(typeof(InteractableEntityType), InteractableEntityType.SwampDoor);
                }
                else if (currentLevelIndex <= 70)
                {
                    name = Enum.GetName(typeof(InteractableEntityType), InteractableEntityType.MineDoor);
                }
                else if (currentLevelIndex <= 80)
                {
                    name = Enum.GetName(typeof(InteractableEntityType), InteractableEntityType.JungleDoor);
                }
                else if (currentLevelIndex <= 90)
                {
                    name = Enum.GetName(typeof(InteractableEntityType), InteractableEntityType.CosmosDoor);
                }
                else if (currentLevelIndex <= 100)
                {
                    name = Enum.GetName(typeof(InteractableEntityType), InteractableEntityType.CrystalDoor);
                }
                else // If error or another case
                {
                    name = Enum.GetName(typeof(InteractableEntityType), InteractableEntityType.SimpleDoor);
                }
            }

            if(doorType == "ExitDoor")
            {
                // Exit doors load the biome's "Exit" prefab, for example "LavaDoorExit" on level
                // 25.
                name += "Exit";
            }

            GameObject doorPrefab = GameObject.Instantiate<GameObject>(ResourceManager.GetObject<GameObject>(name));

            if (doorPrefab.GetComponent<Renderer>() != null)
            {
                doorPrefab.GetComponent<Renderer>().enabled = false;
                doorPrefab.GetComponent<Renderer>().shadowCastingMode = ShadowCastingMode.On;
            }

            // The "Actor" wrapper is zeroed before parenting. Its first child receives the model
            // and supplies one of the two Animators, and the wrapper is then moved to the target
            // position.
            GameObject geomAssemble = GameObject.Instantiate<GameObject>(ResourceManager.GetObject<GameObject>("Actor"));
            geomAssemble.transform.position = Vector3.zero;
            var geomModel1 = geomAssemble.transform.GetChild(0);

            doorPrefab.transform.parent = geomModel1;
            doorPrefab.transform.localPosition = Vector3.zero;

            geomAssemble.transform.parent = Global.geometryLevel;
            geomAssemble.transform.position = position;

            // Disables every mesh renderer under the wrapper, including child renderers that the
            // single-component check above does not reach.
            MeshRenderer[] rendererMesh = geomAssemble.gameObject.GetComponentsInChildren<MeshRenderer>();
            for (int i = 0; i < rendererMesh.Length; i++)
            {
                rendererMesh[i].GetComponent<Renderer>().enabled = false;
            }

            bool proper2 = false;
            doorPrefab.tag = "Untagged";

            // Fake and exit doors are created with the FakeDoor type. Other doors parse their
            // biome name or PrisonDoor, and Enum.Parse throws ArgumentException if that name is
            // not an InteractableEntityType member.
            if (doorType != null)
            {
                name = "FakeDoor";
            }

            SimpleDoor door = new SimpleDoor(geomAssemble, (InteractableEntityType)Enum.Parse(typeof(InteractableEntityType), name), geomModel1.GetComponent<Animator>(), doorPrefab.GetComponent<Animator>(), proper2);
            // Each IDoorParams component in the prefab adds its own attributes to the new door.
            IDoorParams[] doorParams = doorPrefab.gameObject.GetComponentsInChildren<IDoorParams>();

            for (int j = 0; j < doorParams.Length; j++)
            {
                doorParams[j].AddDoorAtributes(door, proper2, room);
            }
            // After the rename above, exit doors also carry the name FakeDoor, so both kinds get
            // the FakeDoor type and a DungeonEnteranceDoor component if one is missing.
            if (name == "FakeDoor" || name == "ExitDoor")
            {
                door.entityType = InteractableEntityType.FakeDoor;

                if (doorPrefab.gameObject.GetComponent<DungeonEnteranceDoor>() == null)
                {
                    doorPrefab.AddComponent<DungeonEnteranceDoor>();
                }
            }

            // The EntityId maps the prefab GameObject back to its door entity and room and marks
            // it as interactable.
            EntityId doorId = doorPrefab.AddComponent<EntityId>();
            doorId.entity = door;
            doorId.room = room;
            doorId.state = EntityState.IsInteractable;

            return door;
        }
        else if (proper)
        {
            // On levels 10, 20, 30 and so on, "Chest" loads the BossChest prefab. The name is
            // restored to "Chest" afterwards, so the lookup and type parsing below still treat it
            // as a Chest. Example: level 30 loads BossChest and creates a Chest entity.
            if (Global.GetCurrentLevelIndex != 0 && Global.GetCurrentLevelIndex % 10 == 0 && name == "Chest")
            {
                name = "BossChest";
            }

            GameObject chestPrefab = GameObject.Instantiate<GameObject>(ResourceManager.GetObject<GameObject>(name));

            if (chestPrefab.GetComponent<Renderer>() != null)
            {
                chestPrefab.GetComponent<Renderer>().enabled = false;
            }

            if (Global.GetCurrentLevelIndex != 0 && Global.GetCurrentLevelIndex % 10 == 0 && name == "BossChest")
            {
                name = "Chest";
            }

            GameObject chestGeometry = GameObject.Instantiate<GameObject>(ResourceManager.GetObject<GameObject>("Actor"));
            chestGeometry.transform.position = Vector3.zero;
            var geomModel = chestGeometry.transform.GetChild(0);

            chestPrefab.transform.parent = geomModel;
            chestPrefab.transform.localPosition = new Vector3(0, 0, 0);

            chestGeometry.transform.parent = Global.geometryLevel;
            chestGeometry.transform.position = position;

            MeshRenderer[] rendererMesh = chestGeometry.gameObject.GetComponentsInChildren<MeshRenderer>();
            for (int i = 0; i < rendererMesh.Length; i++)
            {
                rendererMesh[i].GetComponent<Renderer>().enabled = false;
            }

            // The LootContainer tag is applied to every prop in this branch, whichever kind it
            // turns out to be.
            chestPrefab.tag = "LootContainer";

            Props currentProps = Props.Chest;

            InteractableEntity interactableEntity = null;

            // The name is checked against the decoration names, then containers, then quest items,
            // and the first match decides the entity class. If none match, the entity stays null
            // and currentProps stays Chest.
            if (name.EqualsArrayElement(decoration))
            {
                currentProps = (Props)Enum.Parse(typeof(Props), name);
                interactableEntity = new Decoration(chestGeometry, chestPrefab, (InteractableEntityType)Enum.Parse(typeof(InteractableEntityType), name), geomModel.GetComponent<Animator>(), chestPrefab.GetComponent<Animator>());
            }
            else if (name.EqualsArrayElement(containers))
            {
                currentProps = (Props)Enum.Parse(typeof(Props), name);
                interactableEntity = new Loot(chestGeometry, chestPrefab, (InteractableEntityType)Enum.Parse(typeof(InteractableEntityType), name), geomModel.GetComponent<Animator>(), chestPrefab.GetComponent<Animator>());
            }
            else if (name.EqualsArrayElement(questItems))
            {
                currentProps = (Props)Enum.Parse(typeof(Props), name);
                interactableEntity = new QuestInteractableEntity(chestGeometry, (InteractableEntityType)Enum.Parse(typeof(InteractableEntityType), name));
            }

            LootObjectScript lootObjectScript = chestPrefab.gameObject.transform.GetComponentInChildren<LootObjectScript>();

            // Links the loot script and the Loot entity to each other, marks the container as
            // unopened, and records its prop type and room.
            if (lootObjectScript != null)
            {
                lootObjectScript.interactableEntity = interactableEntity as Loot;
                lootObjectScript.chestOpened = false;
                lootObjectScript.type = currentProps;
                lootObjectScript.room = room;
                lootObjectScript.interactableEntity.lootObjectScript = lootObjectScript;
            }

            // The EntityId goes on the prop prefab and is marked interactable for every class
            // created here.
            EntityId chestId = chestPrefab.AddComponent<EntityId>();
            chestId.entity = interactableEntity;
            chestId.room = room;
            chestId.state = EntityState.IsInteractable;

            return interactableEntity;
        }
        else if (name == GeometryEnums.Brazier.ToString())
        {
            // Chooses the light prefab by level block, with sub-ranges in some blocks. Examples:
            // level 3 gives StoneLight, 8 gives LightSource1, 48 gives LightPlant, 75 gives
            // Bonfire2, and 97 gives Candles. Level 0, negative levels and levels above 100 load
            // the prefab named by name itself.
            GameObject brazierPrefab = null;

            if (Global.GetCurrentLevelIndex > 0 && Global.GetCurrentLevelIndex <= 10)
            {
                if (Global.GetCurrentLevelIndex >= 6)
                {
                    brazierPrefab = GameObject.Instantiate<GameObject>(ResourceManager.GetObject<GameObject>("LightSource1"));
                }
                else
                {
                    brazierPrefab = GameObject.Instantiate<GameObject>(ResourceManager.GetObject<GameObject>("StoneLight"));
                }
            }
            else if (Global.GetCurrentLevelIndex > 10 && Global.GetCurrentLevelIndex <= 20)
            {
                brazierPrefab = GameObject.Instantiate<GameObject>(ResourceManager.GetObject<GameObject>("Bonfire"));
            }
            else if (Global.GetCurrentLevelIndex > 20 && Global.GetCurrentLevelIndex <= 30)
            {
                brazierPrefab = GameObject.Instantiate<GameObject>(ResourceManager.GetObject<GameObject>("Volcano"));
            }
            else if (Global.GetCurrentLevelIndex > 30 && Global.GetCurrentLevelIndex <= 40)
            {
                brazierPrefab = GameObject.Instantiate<GameObject>(ResourceManager.GetObject<GameObject>("Brazier"));
            }
            else if (Global.GetCurrentLevelIndex > 40 && Global.GetCurrentLevelIndex <= 50)
            {
                if (Global.GetCurrentLevelIndex >= 46)
                {
                    brazierPrefab = GameObject.Instantiate<GameObject>(ResourceManager.GetObject<GameObject>("LightPlant"));
                }
                else
                {
                    brazierPrefab = GameObject.Instantiate<GameObject>(ResourceManager.GetObject<GameObject>("SpiritHouse"));
                }
            }
            else if (Global.GetCurrentLevelIndex > 50 && Global.GetCurrentLevelIndex <= 60)
            {
                brazierPrefab = GameObject.Instantiate<GameObject>(ResourceManager.GetObject<GameObject>("JungleLight"));
            }
            else if (Global.GetCurrentLevelIndex > 60 && Global.GetCurrentLevelIndex <= 70)
            {
                brazierPrefab = GameObject.Instantiate<GameObject>(ResourceManager.GetObject<GameObject>("LightSource3"));
            }
            else if (Global.GetCurrentLevelIndex > 70 && Global.GetCurrentLevelIndex <= 80)
            {
                if (Global.GetCurrentLevelIndex >= 77)
                {
                    brazierPrefab = GameObject.Instantiate<GameObject>(ResourceManager.GetObject<GameObject>("TotemTorch"));
                }
                else if (Global.GetCurrentLevelIndex >= 73)
                {
                    brazierPrefab = GameObject.Instantiate<GameObject>(ResourceManager.GetObject<GameObject>("Bonfire2"));
                }
                else
                {
                    brazierPrefab = GameObject.Instantiate<GameObject>(ResourceManager.GetObject<GameObject>("Torch"));
                }
            }
            else if (Global.GetCurrentLevelIndex > 80 && Global.GetCurrentLevelIndex <= 90)
            {
                if (Global.GetCurrentLevelIndex >= 87)
                {
                    brazierPrefab = GameObject.Instantiate<GameObject>(ResourceManager.GetObject<GameObject>("AlienLightsource2"));
                }
                else if (Global.GetCurrentLevelIndex >= 83)
                {
                    brazierPrefab = GameObject.Instantiate<GameObject>(ResourceManager.GetObject<GameObject>("AlienLightsource1"));
                }
                else
                {
                    brazierPrefab = GameObject.Instantiate<GameObject>(ResourceManager.GetObject<GameObject>("MagicalLight"));
                }
            }
            else if (Global.GetCurrentLevelIndex > 90 && Global.GetCurrentLevelIndex <= 100)
            {
                if (Global.GetCurrentLevelIndex >= 96)
                {
                    brazierPrefab = GameObject.Instantiate<GameObject>(ResourceManager.GetObject<GameObject>("Candles"));
                }
                else
                {
                    brazierPrefab = GameObject.Instantiate<GameObject>(ResourceManager.GetObject<GameObject>("Latern"));
                }
            }
            else // If error or another case
            {
                brazierPrefab = GameObject.Instantiate<GameObject>(ResourceManager.GetObject<GameObject>(name));
            }

            if (brazierPrefab.GetComponent<Renderer>() != null)
            {
                brazierPrefab.GetComponent<Renderer>().enabled = false;
                brazierPrefab.GetComponent<Renderer>().shadowCastingMode = ShadowCastingMode.On;
            }

            GameObject brazierGeometry = GameObject.Instantiate<GameObject>(ResourceManager.GetObject<GameObject>("Actor"));
            brazierGeometry.transform.position = Vector3.zero;
            var geomModel = brazierGeometry.transform.GetChild(0);

            brazierPrefab.transform.parent = geomModel;
            brazierPrefab.transform.localPosition = new Vector3(0, 0, 0);

            brazierGeometry.transform.parent = Global.geometryLevel;
            brazierGeometry.transform.position = position;

            MeshRenderer[] rendererMesh = brazierGeometry.gameObject.GetComponentsInChildren<MeshRenderer>();
            for (int i = 0; i < rendererMesh.Length; i++)
            {
                rendererMesh[i].GetComponent<Renderer>().enabled = false;
            }

            bool proper2 = false;
            brazierPrefab.tag = "Untagged";

            // Braziers are registered as not interactable, unlike doors and chests.
            Brazier brazier = new Brazier(brazierGeometry, InteractableEntityType.Brazier, geomModel.GetComponent<Animator>(), brazierPrefab.GetComponent<Animator>(), proper2);

            EntityId brazierId = brazierPrefab.AddComponent<EntityId>();
            brazierId.entity = brazier;
            brazierId.room = room;
            brazierId.state = EntityState.NotInteractable;

            return brazier;
        }
        else if (name.Contains("SpiderWeb"))
        {
            // Pile-style props follow the same wrapper steps as braziers, but no EntityId is
            // attached to them here.
            GameObject SpiderWeb = GameObject.Instantiate<GameObject>(ResourceManager.GetObject<GameObject>(name));

            if (SpiderWeb.GetComponent<Renderer>() != null)
            {
                SpiderWeb.GetComponent<Renderer>().enabled = false;
                SpiderWeb.GetComponent<Renderer>().shadowCastingMode = ShadowCastingMode.On;
            }

            GameObject SpiderWebGeometry = GameObject.Instantiate<GameObject>(ResourceManager.GetObject<GameObject>("Actor"));
            SpiderWebGeometry.transform.position = Vector3.zero;
            var geomModel = SpiderWebGeometry.transform.GetChild(0);

            SpiderWeb.transform.parent = geomModel;
            SpiderWeb.transform.localPosition = new Vector3(0, 0, 0);

            SpiderWebGeometry.transform.parent = Global.geometryLevel;
            SpiderWebGeometry.transform.position = position;

            MeshRenderer[] rendererMesh = SpiderWebGeometry.gameObject.GetComponentsInChildren<MeshRenderer>();
            for (int i = 0; i < rendererMesh.Length; i++)
            {
                rendererMesh[i].GetComponent<Renderer>().enabled = false;
            }

            bool proper2 = false;
            SpiderWeb.tag = "Untagged";

            // The global:: prefix is needed because the local variable SpiderWeb hides the
            // SpiderWeb type inside this block.
            global::SpiderWeb SpiderWebInteract = new global::SpiderWeb(SpiderWebGeometry, InteractableEntityType.SpiderWeb, geomModel.GetComponent<Animator>(), SpiderWeb.GetComponent<Animator>(), proper2);

            return SpiderWebInteract;
        }
        else if (name.Contains("SnowPile"))
        {
            GameObject SnowPile = GameObject.Instantiate<GameObject>(ResourceManager.GetObject<GameObject>(name));

            if (SnowPile.GetComponent<Renderer>() != null)
            {
                SnowPile.GetComponent<Renderer>().enabled = false;
                SnowPile.GetComponent<Renderer>().shadowCastingMode = ShadowCastingMode.On;
            }

            GameObject SnowPileGeometry = GameObject.Instantiate<GameObject>(ResourceManager.GetObject<GameObject>("Actor"));
            SnowPileGeometry.transform.position = Vector3.zero;
            var geomModel = SnowPileGeometry.transform.GetChild(0);

            SnowPile.transform.parent = geomModel;
            SnowPile.transform.localPosition = new Vector3(0, 0, 0);

            SnowPileGeometry.transform.parent = Global.geometryLevel;
            SnowPileGeometry.transform.position = position;

            MeshRenderer[] rendererMesh = SnowPileGeometry.gameObject.GetComponentsInChildren<MeshRenderer>();
            for (int i = 0; i < rendererMesh.Length; i++)
            {
                rendererMesh[i].GetComponent<Renderer>().enabled = false;
            }

            bool proper2 = false;
            SnowPile.tag = "Untagged";

            // Snow, ash and sand piles are all created as SpiderWeb instances. They differ only in
            // the InteractableEntityType passed in.
            SpiderWeb SnowPileInteract = new SpiderWeb(SnowPileGeometry, InteractableEntityType.SnowPile, geomModel.GetComponent<Animator>(), SnowPile.GetComponent<Animator>(), proper2);

            return SnowPileInteract;
        }
        else if (name.Contains("AshPile"))
        {
            GameObject AshPile = GameObject.Instantiate<GameObject>(ResourceManager.GetObject<GameObject>(name));

            if (AshPile.GetComponent<Renderer>() != null)
            {
                AshPile.GetComponent<Renderer>().enabled = false;
                AshPile.GetComponent<Renderer>().shadowCastingMode = ShadowCastingMode.On;
            }

            GameObject AshPileGeometry = GameObject.Instantiate<GameObject>(ResourceManager.GetObject<GameObject>("Actor"));
            AshPileGeometry.transform.position = Vector3.zero;
            var geomModel = AshPileGeometry.transform.GetChild(0);

            AshPile.transform.parent = geomModel;
            AshPile.transform.localPosition = new Vector3(0, 0, 0);

            AshPileGeometry.transform.parent = Global.geometryLevel;
            AshPileGeometry.transform.position = position;

            MeshRenderer[] rendererMesh = AshPileGeometry.gameObject.GetComponentsInChildren<MeshRenderer>();
            for (int i = 0; i < rendererMesh.Length; i++)
            {
                rendererMesh[i].GetComponent<Renderer>().enabled = false;
            }
            bool proper2 = false;
            AshPile.tag = "Untagged";

            SpiderWeb AshPileInteract = new SpiderWeb(AshPileGeometry, InteractableEntityType.AshPile, geomModel.GetComponent<Animator>(), AshPile.GetComponent<Animator>(), proper2);

            return AshPileInteract;
        }
        else if (name.Contains("SandPile"))
        {
            GameObject SandPile = GameObject.Instantiate<GameObject>(ResourceManager.GetObject<GameObject>(name));

            if (SandPile.GetComponent<Renderer>() != null)
            {
                SandPile.GetComponent<Renderer>().enabled = false;
                SandPile.GetComponent<Renderer>().shadowCastingMode = ShadowCastingMode.On;
            }

            GameObject SandPileGeometry = GameObject.Instantiate<GameObject>(ResourceManager.GetObject<GameObject>("Actor"));
            SandPileGeometry.transform.position = Vector3.zero;
            var geomModel = SandPileGeometry.transform.GetChild(0);

            SandPile.transform.parent = geomModel;
            SandPile.transform.localPosition = new Vector3(0, 0, 0);

            SandPileGeometry.transform.parent = Global.geometryLevel;
            SandPileGeometry.transform.position = position;

            MeshRenderer[] rendererMesh = SandPileGeometry.gameObject.GetComponentsInChildren<MeshRenderer>();
            for (int i = 0; i < rendererMesh.Length; i++)
            {
                rendererMesh[i].GetComponent<Renderer>().enabled = false;
            }
            bool proper2 = false;
            SandPile.tag = "Untagged";

            SpiderWeb SandPileInteract = new SpiderWeb(SandPileGeometry, InteractableEntityType.SandPile, geomModel.GetComponent<Animator>(), SandPile.GetComponent<Animator>(), proper2);

            return SandPileInteract;
        }

        // A name that matches no branch returns null without instantiating anything.
        return null;
    }

    /// <summary>
    /// Builds a floor or wall tile inside an "Actor" wrapper. Entrance and corridor names reuse the
    /// Floor and Wall prefabs. Every renderer starts disabled and casts shadows, except that the
    /// root renderer of floors does not. Each tile gets a small random turn and a reduced scale,
    /// walls are raised and rescaled, and the tile is registered with an EntityId.
    /// </summary>
    public NoninteractableEntity AssembleNoninteractableEntity(string name, Vector3 position, Vector2 gridPosition, NonInteractableEntityType type, Room room)
    {
        GameObject geomAssemble = GameObject.Instantiate<GameObject>(ResourceManager.GetObject<GameObject>("Actor"));
        geomAssemble.transform.position = Vector3.zero;
        var geomModel = geomAssemble.transform.GetChild(0);

        if (name == "Enter" || name == "СoridorFloor")
        {
            name = "Floor";
        }
        else if (name == "WallForDoor" || name == "CoridorWall")
        {
            name = "Wall";
        }

        GameObject geomTile = GameObject.Instantiate<GameObject>(ResourceManager.GetObject<GameObject>(name));
        Renderer[] rendererTile = geomTile.gameObject.GetComponentsInChildren<Renderer>();
        for (int i = 0; i < rendererTile.Length; i++)
        {
            rendererTile[i].GetComponent<Renderer>().enabled = false;
            rendererTile[i].GetComponent<Renderer>().shadowCastingMode = ShadowCastingMode.On;
        }

        if (name == "Floor" || name == "Enter")
        {
            geomTile.GetComponent<Renderer>().shadowCastingMode = ShadowCastingMode.Off;
        }

        // The integer overload of Random.Range excludes its maximum, so the yaw offset is a whole
        // number from -5 to 4 degrees.
        geomTile.gameObject.transform.localEulerAngles += new Vector3(0, Random.Range(-5, 5), 0);
        // Shrinking to 95 percent leaves a small gap between neighboring tiles.
        geomTile.gameObject.transform.localScale *= 0.95f;

        // After the shrink, a floor's z scale is set to exactly 1, so only x and y keep the 95
        // percent reduction.
        if(name == "Floor" || name == "Enter")
        {
            var scalel = geomTile.gameObject.transform.localScale;
            scalel.z = 1;
            geomTile.gameObject.transform.localScale = scalel;
        }

        geomTile.transform.parent = geomModel;
        geomTile.transform.localPosition = Vector3.zero;

        // Tiles tagged Wall are raised 0.49 units and rescaled to 97 percent of unit scale. This
        // replaces both the prefab scale and the 95 percent shrink above.
        if(geomTile.tag == "Wall")
        {
            geomTile.transform.localPosition = new Vector3(0, 0.49f, 0);
            geomTile.transform.localScale = Vector3.one;
            geomTile.gameObject.transform.localScale *= 0.97f;
        }

        geomAssemble.transform.parent = Global.geometryLevel;
        geomAssemble.transform.position = position;

        NoninteractableEntity noninteractableEntity = new NoninteractableEntity(geomAssemble, geomModel.GetComponent<Animator>(), type);
        // Here the EntityId goes on the tile object itself, not on the wrapper, and no state is
        // set.
        EntityId tileId = geomTile.AddComponent<EntityId>();
        tileId.entity = noninteractableEntity;
        tileId.room = room;

        return noninteractableEntity;
    }

    public GameObject InstantiateObject(string path)
    {
        // Resources.Load returns null for a missing path, and Instantiate then throws. The cast
        // throws if the asset is not a GameObject.
        return (GameObject)Instantiate(Resources.Load(path));
    }

    public void DoCoroutine(BaseAction baseAction)
    {
        // Runs an action's coroutine on this MonoBehaviour, so it shares this controller's
        // lifetime.
        StartCoroutine(baseAction.Coroutine());
    }

    public void LoseCondition(float time)
    {
        // After time seconds, shows the level-loading screen.
        StartCoroutine(LoseConditionCoroutine(time));
    }

    /// <summary>
    /// On the first tick where the player has zero or less health, plays the death sound, creates
    /// the defeat screen and returns true. After that it keeps returning true while the screen
    /// exists. Unity's == treats a destroyed object as null, so if the screen is destroyed while
    /// health is still zero or less, the sound and screen would be created again.
    /// </summary>
    bool CheckLoseCondition()
    {        
        if (Global.player.health.current <= 0 && defeatScreen == null)
        {
            // GameObject.Find searches the scene by name. This runs only on the defeat tick.
            GameObject.Find("SoundManager").GetComponent<CharacterSoundController>().PlayPlayerDeathSound();
            defeatScreen = GameObject.Instantiate<GameObject>(ResourceManager.GetObject<GameObject>("DefeatScreen"));
            return true;
        }
        else if (defeatScreen != null)
        {
            return true;
        }

        return false;
    }

    public void WinCondition(float time)
    {
        // After time seconds, marks the level as won and moves to the tavern scene.
        StartCoroutine(WinConditionCoroutine(time));
    }

    /// <summary>
    /// Queues a single move only when the character has nothing queued. Inserting at index 0 makes
    /// it the current action.
    /// </summary>
    public void MovePlayer(Character character, Vector3 position)
    {
        if (character.GetActionCount > 0)
            return;

        MoveAction action = new MoveAction(character, null, position);

        character.InsertAction(0, action);
    }

    /// <summary>
    /// Appends one MoveAction per position. The gate reads the player's pathRecreateAllowed flag
    /// even when another character is passed in.
    /// </summary>
    public void MovePlayer(Character character, List<Vector3> positions)
    {
        if (!Global.player.pathRecreateAllowed)
        {
            return;
        }

        // An immobilized character is refused with a log and floating message, but only while it
        // is the player's slot.
        if (character.characterStatus.Contains(CharacterStatus.Immobilized) && currentCharacter == Global.player)
        {
            List<CombatLogText> texts = new List<CombatLogText>();
            texts.Add(new CombatLogText(ScriptLocalization.Get("You are Immobilized")));
            CombatLog.inst.AddText(texts);
            CombatLog.inst.AddFloatingText(texts);
            return;
        }
        
        // An empty path during the player's combat slot shows the "no moves left" message. Nothing
        // is queued either way.
        if (positions.Count == 0 && currentCharacter == Global.player && currentCharacter.inCombat)
        {
                List<CombatLogText> texts = new List<CombatLogText>();
                texts.Add(new CombatLogText(ScriptLocalization.Get("You have no moves left")));
                CombatLog.inst.AddText(texts);
                CombatLog.inst.AddFloatingText(texts);
        }

        for (int i = 0; i < positions.Count; i++)
        {
            character.AddAction(new MoveAction(character, null, positions[i]));
        }
    }

    /// <summary>
    /// Finds the player in the character list and queues one OpenDoorAction, unless one is already
    /// queued anywhere in the player's queue. An immobilized player 1.1 units or more from the door
    /// gets nothing. Example: a door 1.0 unit away is still allowed. If the player is not in the
    /// list, nothing happens.
    /// </summary>
    public void PlayerOpenDoor(SimpleDoor door, Vector3[] tilePositions, Room room)
    {
        if (Global.player.doorIsOpening)
            return;

        foreach (Character character in Global.dungeonController.characters)
        {
            if (character == Global.player)
            {
                if (character.characterStatus.Contains(CharacterStatus.Immobilized) && Vector3.Distance(character.gameObject.transform.position, door.gameObject.transform.position) >= 1.1f)
                {                
                    break;
                }

                if (!HasOpenDoorAction(character))
                {
                    OpenDoorAction action = new OpenDoorAction(character, door, room, tilePositions);
                    character.AddAction(action);
                }
                break;
            }
        }
    }

    /// <summary>
    /// Same as the overload above, except it uses the player's current room, passes no tile
    /// positions, and skips the immobilized distance check.
    /// </summary>
    public void PlayerOpenDoor(SimpleDoor door)
    {
        if (Global.player.doorIsOpening)
            return;

        foreach (Character character in Global.dungeonController.characters)
        {
            if (character == Global.player)
            {
                if (!HasOpenDoorAction(character))
                {
                    OpenDoorAction action = new OpenDoorAction(character, door, character.room);
                    character.AddAction(action);
                }
                break;
            }
        }
    }

    /// <summary>
    /// Searches the whole queue, not only the current action, for an OpenDoorAction.
    /// </summary>
    bool HasOpenDoorAction(Character character)
    {
        var doorAction = character.GetAllActions().Find(x => x is OpenDoorAction);

        if (doorAction != null)
            return true;
        else
            return false;
    }

    /// <summary>
    /// Queues an OpenLootAction for the player unless the current action is already one. Only the
    /// current action is checked, so an OpenLootAction waiting further back in the queue does not
    /// stop another being added.
    /// </summary>
    public void PlayerOpenChest(Loot chest)
    {
        foreach (Character character in Global.dungeonController.characters)
        {
            if (character == Global.player)
            {
                if (!(character.currentAction is OpenLootAction))
                {
                    OpenLootAction action = new OpenLootAction(character, (Character)null, chest);
                    character.AddAction(action);
                }
                break;
            }
        }
    }

    /// <summary>
    /// After a 0.03 s delay, asks the room to reveal its connected floor, passing the fixed point
    /// shown.
    /// </summary>
    public void WaitReveaMethod(Room room)
    {
        StartCoroutine(WaitRaveaCoroutine(room));
    }
   
    IEnumerator WaitRaveaCoroutine(Room room)
    {
        yield return new WaitForSeconds(0.03f);
        room.RevealConnectedFloor(new Vector3(-10, 0, 5));
    }

    IEnumerator LoseConditionCoroutine(float time)
    {
        yield return new WaitForSeconds(time);
       
        // The loading UI is instantiated and then explicitly activated in case the prefab is saved
        // inactive.
        GameObject loading = GameObject.Instantiate<GameObject>(Resources.Load<GameObject>("Prefabs/UI/GameLevelLoading"));
        loading.SetActive(true);
    }

    IEnumerator WinConditionCoroutine(float time)
    {
        yield return new WaitForSeconds(time);

        // The current level index is used directly as the position in gameLevels, so it must be
        // within that list's range.
        int gameLevelsIndex = Global.GetCurrentLevelIndex;
        Global.gameLevels[gameLevelsIndex].isCompleted = true;

        // Marks the event finished, flags the tavern level status and requests new trade stock
        // before the transition loads the Tavern scene.
        Global.dungeonEvent.status = EventStatus.Finished;

        TavernMainMenu.currentLevelStatus = true;

        TradeScreen.inst.generate = true;

        GameObject GO = Instantiate(Resources.Load("Prefabs/UI/TavernTransition")) as GameObject;

        GO.GetComponent<SceneTransitionManager>().LoadScene("Tavern");
    }

    // Universal delayed coroutine
    public void DelayedAction(float time, Action<object[]> action, params object[] args)
    {
        StartCoroutine(DelayedCoroutine(time, action, args));
    }

    /// <summary>
    /// The callback receives the params array as a single object[] after the delay.
    /// </summary>
    IEnumerator DelayedCoroutine(float time, Action<object[]> action, object[] args)
    {
        yield return new WaitForSeconds(time);
        action(args);
    }

    /// <summary>
    /// After the delay, each revealed floor tile has its renderer enabled and is tinted red when
    /// the collision map reports its location as set (checked with argument 1), and white
    /// otherwise. Tiles whose FloorScript disables coloring are not tinted. Renderer.material
    /// creates a per-renderer material instance on first access.
    /// </summary>
    IEnumerator UpdateColisionMapColorCoroutine(float time)
    {
        yield return new WaitForSeconds(time);

        for (int r = 0; r < Global.dungeonController.rooms.Count; r++)
        {
            for(int t = 0; t < Global.dungeonController.rooms[r].noninteractableEnties.Count; t++)
            {
                if (Global.dungeonController.rooms[r].noninteractableEnties[t].type == NonInteractableEntityType.Floor && Global.dungeonController.rooms[r].noninteractableEnties[t].isRevealed)
                {
                    render = Global.dungeonController.rooms[r].noninteractableEnties[t].gameObject.transform.GetComponentInChildren<MeshRenderer>();
                    render.enabled = true;

                    if (PathController.GetColisionMapState(Global.dungeonController.rooms[r].noninteractableEnties[t].location, 1))
                    {
                        FloorScript floor = render.gameObject.GetComponentInParent<FloorScript>();
                        if (floor != null)
                        {
                            if (!floor.disabeColoring)
                            {
                                render.material.color = Color.red;
                            }
                        }
                    }
                    else
                    {
                        FloorScript floor = render.gameObject.GetComponentInParent<FloorScript>();
                        if (floor != null)
                        {
                            if (!floor.disabeColoring)
                            {
                                render.material.color = Color.white;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// After the delay, hides every revealed floor tile's renderer and sets both branches back to
    /// white, so collision state no longer affects the color.
    /// </summary>
    IEnumerator DefautColisionMapColorCoroutine(float time)
    {
        yield return new WaitForSeconds(time);

        for (int r = 0; r < Global.dungeonController.rooms.Count; r++)
        {
            for (int t = 0; t < Global.dungeonController.rooms[r].noninteractableEnties.Count; t++)
            {
                if (Global.dungeonController.rooms[r].noninteractableEnties[t].type == NonInteractableEntityType.Floor && Global.dungeonController.rooms[r].noninteractableEnties[t].isRevealed)
                {
                    render = Global.dungeonController.rooms[r].noninteractableEnties[t].gameObject.transform.GetComponentInChildren<MeshRenderer>();

                    render.enabled = false;

                    if (PathController.GetColisionMapState(Global.dungeonController.rooms[r].noninteractableEnties[t].location, 1))
                    {
                        FloorScript floor = render.gameObject.GetComponentInParent<FloorScript>();
                        if (floor != null)
                        {
                            if (!floor.disabeColoring)
                            {
                                render.material.color = Color.white;
                            }    
                        }
                    }
                    else
                    {
                        FloorScript floor = render.gameObject.GetComponentInParent<FloorScript>();
                        if (floor != null)
                        {
                            if (!floor.disabeColoring)
                            {
                                render.material.color = Color.white;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// A new coloring coroutine starts every frame while the flag is set. At 60 frames per second
    /// about 60 passes are pending at once, each running one second after its frame.
    /// </summary>
    void LateUpdate()
    {
        if (collisionMapColorUpdate)
        {
            StartCoroutine(UpdateColisionMapColorCoroutine(1.0f));
        }
    }
}
