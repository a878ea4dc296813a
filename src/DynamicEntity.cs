/*
 * Holds the action queue and the turn and combat state of a moving character, either the player or
 * an NPC. The game calls Update repeatedly: each call works on the head of the queue (actions[0]),
 * removes it once it is finished or cancelled, and returns whether this entity is done for now.
 * distanceLeft is the number of steps left this turn, and its setter refreshes the player's action
 * bar. The inCombat setter carries the side effects of entering or leaving combat: highlights,
 * buffs, potions, summons, skill objects and nameplates. EndTurn calls InterceptCheck, which
 * decides from distances and ranges whether combat starts or ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class DynamicEntity : BaseEntity
{
    #region class members

    public FloatingText floatingText =  new FloatingText();
    public DynamicEntityType entityType;
    public BaseBehavior behavior;

    /// <summary>
    /// Set after an attack or dying action finishes, or by StopAct; together with distanceLeft == 0
    /// it makes CanAct false.
    /// </summary>
    private bool _OffensiveAction = false;

    /// <summary>
    /// FIFO queue: AddAction appends at the end, Update executes and removes index 0, and
    /// currentAction always reads index 0.
    /// </summary>
    private List<BaseAction> actions;

    public Scale scale;

    /// <summary>
    /// Update sets this to true while it executes an action and back to false when the action is in
    /// progress, is cancelled, or when a PC's queue becomes empty.
    /// </summary>
    public bool InputHandled;

    protected GameObject characterBar;

    /// <summary>
    /// Written by DynamicEntityRenderCheck when the entity's renderer becomes visible or invisible.
    /// </summary>
    public bool isBeingSeen;

    /// <summary>
    /// Assigning distanceLeft goes through its setter, which always calls ActionBar.inst, so the
    /// action bar must already exist when any entity is constructed. The backing field
    /// _oncePerEntityTurn is written directly, so the turn-reset side effects of its setter do not
    /// run here.
    /// </summary>
    public DynamicEntity()
    {
        actions = new List<BaseAction>();
        // Number of steps granted per turn; distanceLeft is refilled to this value when a turn
        // resets, when the entity enters combat, and by EndTurn.
        maxDistance = 3;
        distanceLeft = maxDistance;
        isBeingSeen = false;
        _oncePerEntityTurn = true;
    }

    public DynamicEntity(GameObject gameObject, Animator entityAnimator, BaseBehavior behavior, DynamicEntityType entityType) : base(gameObject, entityAnimator)
    {
        this.behavior = behavior;
        this.entityType = entityType;
        maxDistance = 3;
        distanceLeft = maxDistance;
        actions = new List<BaseAction>();
        isBeingSeen = false;
        _oncePerEntityTurn = true;
    }

    #endregion

    #region Events

    /// <summary>
    /// Raised by the inCombat setter after _inCombat already holds the new value, so handlers read
    /// the new state.
    /// </summary>
    public delegate void CombatStateChange();
    public event CombatStateChange OnCombatStateChange;

    #endregion

    #region get & set

    public bool OffensiveAction
    {
        get
        {
            return _OffensiveAction;
        }
        set
        {
            _OffensiveAction = value;
        }
    }

    private INameplateController _namespaceController;

    /// <summary>
    /// Built lazily and only for a Monster that is not the Player and has no PrisonerBehavior;
    /// every other entity gets null here. The prefab keeps only its Y rotation, and the anchor is
    /// turned to match the camera.
    /// </summary>
    public INameplateController nameplateController
    {
        get
        {
            if(_namespaceController == null && !(this is Player) && this is Monster && !(behavior is PrisonerBehavior))
            {
                GameObject g = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/UI/Nameplate")) as GameObject;
                g.transform.eulerAngles = new Vector3(0, g.transform.eulerAngles.y, 0);

                INameplateUI ui = g.GetComponent<INameplateUI>();

                _namespaceController = new BaseNameplateController(ui, this as Character);

                (this as Character).nameplateAnchor.localEulerAngles = CameraMovement.inst.GetRotationAngle();
            }

            return _namespaceController;
        }
    }

    private GameObject _speechBubble = null;
    /// <summary>
    /// Searches this object and its children for the first transform named "SpeechBubble" and
    /// caches it. If none is found the result is null, and the next access searches again.
    /// </summary>
    public GameObject speechBubble
    {
        get
        {
            if(_speechBubble == null)
            {
                Transform[] allChildren = gameObject.GetComponentsInChildren<Transform>();

                for (int index = 0;index < allChildren.Length;index++)
                {
                    if (allChildren[index].name == "SpeechBubble")
                    {
                        _speechBubble = allChildren[index].gameObject;
                        break;
                    }
                }
            }

            return _speechBubble;
        }
    }

    public int GetActionCount
    {
        get
        {
            return actions.Count;
        }
    }

    /// <summary>
    /// Returns false only when no steps are left and an offensive action has been taken. For
    /// example, distanceLeft 0 with OffensiveAction false still returns true.
    /// </summary>
    public bool CanAct
    {
        get
        {
            if (distanceLeft == 0 && OffensiveAction)
                return false;

            return true;
        }
    }

    private bool _oncePerEntityTurn;
    /// <summary>
    /// Setting true resets the turn: steps are refilled, OffensiveAction is cleared, a finished
    /// head action is dropped, and the player's finishedAction is set when this entity has the
    /// player's type. Setting false only stores the value.
    /// </summary>
    public bool oncePerEntityTurn
    {
        get
        {
            return _oncePerEntityTurn;
        }
        set
        {
            if (value == true)
            {
                if (entityType == Global.player.entityType)
                {
                    Global.player.finishedAction = true;
                }

                distanceLeft = maxDistance;

                if (currentAction != null && currentAction.GetStatus == ActionStatus.Finished)
                {
                    //We get here because character killed an enemy with Basic attack
                    //Remove last Basic attack action
                    actions.RemoveAt(0);
                }
                OffensiveAction = false;
            }

            _oncePerEntityTurn = value;
        }
    }


    private int _distanceLeft;
    
    /// <summary>
    /// The value is stored first. The sand clock shakes only when the player is in combat with no
    /// steps left and no skill has any of the three validation flags set; in every other case,
    /// including non-player entities, the shake is stopped.
    /// </summary>
    public int distanceLeft
    {
        get
        {
            return _distanceLeft;
        }
        set
        {
            _distanceLeft = value;

            bool fireBreathValidation = false;

            if (inCombat && this is Player)
            {

                // The search stops at the first non-null skill that has any of the three flags
                // set.
                for (int i = 0; i < Global.player.skills.Length; i++)
                {
                    if (Global.player.skills[i] != null)
                    {
                        if (Global.player.skills[i].piercingAttackValidation || Global.player.skills[i].fireBreathController || Global.player.skills[i].targetedQuakeValidation)
                        {
                            fireBreathValidation = true;
                            break;
                        }
                    }
                }
            }

            if (_distanceLeft <= 0 && inCombat && this is Player && !fireBreathValidation)
            {
                ActionBar.inst.SandClockShake();
            }
            else
            {
                ActionBar.inst.StopSandClockShake();
            }

            // The action count is refreshed only for the player in combat and only when none of
            // those skill flags is set.
            if (inCombat && this is Player && !fireBreathValidation)
            {
                ActionBar.inst.UpdateActionCount();
            }
        }
    }

    private bool _inCombat;
    /// <summary>
    /// Assigning the current value does nothing; all side effects run only on an actual change.
    /// </summary>
    public bool inCombat
    {
        get
        {
            return _inCombat;
        }
        set
        {
            if (_inCombat != value)
            {
                if (value == true && _inCombat == false)
                {
                    // This runs before _inCombat is updated, so the distanceLeft setter still sees
                    // inCombat as false and only stops the sand clock; the player's action count
                    // is refreshed further down.
                    distanceLeft = maxDistance;
                }
               
                if (value) 
                {
                    MovementArrow.RemoveLines();
                    Global.player.gameObject.GetComponentInChildren<PathHighlight>().ClearHighlight();
                    Global.player.gameObject.GetComponentInChildren<PathHighlight>().UpdateHighlight();
                }

                _inCombat = value;

                if (!_inCombat)
                {   
                    if (this is Player)
                    {
                        // When the player leaves combat, buffs of type Stun or Immobilize, or
                        // whose applyEffectName contains "Immobilize", are removed. i-- after
                        // RemoveAt keeps the index on the element that shifted into slot i.
                        for (int i = 0; i < Global.player.buffs.Count; i++)
                        {
                            if (Global.player.buffs[i] != null && Global.player.buffs[i].type == BuffEffectType.Stun ||
                                Global.player.buffs[i].type == BuffEffectType.Immobilize ||
                                (Global.player.buffs[i].applyEffectName != null && Global.player.buffs[i].applyEffectName.Contains("Immobilize")))
                            {
                                //Removing Buff not doing that on Laceration destroy
                                if (Global.player.buffs[i].skillName == "Web Shot" || Global.player.buffs[i].skillName == "Acid Web Shot")
                                {
                                    // For web shot buffs, every child named "WebShot" under the
                                    // player's chip is destroyed together with the buff.
                                    Transform[] allChildren = Global.player.chip.gameObject.GetComponentsInChildren<Transform>();

                                    for (int j = 0; j < allChildren.Length; j++)
                                    {
                                        if (allChildren[j].name == "WebShot")
                                        {
                                            UnityEngine.Object.Destroy(allChildren[j].gameObject);
                                        }
                                    }
                                }

                                Global.player.buffs.RemoveAt(i);
                                i--;
                            }
                        }
                        ActionBar.inst.UpdateEffects();
                    }

                    Global.player.gameObject.GetComponentInChildren<PathHighlight>().ClearHighlight();
                    Global.player.gameObject.GetComponentInChildren<PathHighlight>().ClearEnemyHighlight(false);

                    // Whenever any entity leaves combat while the player's health is exactly 1,
                    // this flag is set.
                    if (Global.player.health.current == 1)
                    {
                        Global.player.wonFightWith1HP = true;
                    }

                    Global.player.receivedDamageFromMonster = false;
                }
                else
                {
                    // receivedDamageFromMonster is reset on both entering and leaving combat.
                    Global.player.receivedDamageFromMonster = false;
                }

                if (OnCombatStateChange != null)
                {
                    OnCombatStateChange();
                }

                // The rest of this block runs only when this entity is the player.
                if (this is Player)
                {
                    ActionBar.inst.UpdateActionCount();

                    //thorns reset after combat
                    if (((Character)this).characterStatus.Contains(CharacterStatus.ThornDefense))
                    {
                        ((Character)this).characterStatus.Clear();
                        ((Character)this).characterStatus.Add(CharacterStatus.ThornDefense);
                    }
                    else
                    {
                        ((Character)this).characterStatus.Clear();
                    }

                    // In the Tavern scene the setter calls itself with false. Entering combat
                    // there runs the full exit path in the nested call, and the rest of this outer
                    // call then sees _inCombat as false. If the value was false already, the
                    // nested call does nothing.
                    if (SceneManager.GetActiveScene().name == "Tavern")
                    {
                        inCombat = false;
                    }

                    if (value == true && SceneManager.GetActiveScene().name != "Tavern")
                    {
                        CombatLog.inst.AddText(new CombatLogText(I2.Loc.ScriptLocalization.Get("combat enter")));
                    }
                    else if (SceneManager.GetActiveScene().name != "Tavern")
                    {
                        CombatLog.inst.AddText(new CombatLogText(I2.Loc.ScriptLocalization.Get("combat exit")));

                        // When leaving combat, each potion with a cooldown has it reset to 0, and
                        // the potion UI is updated once for each potion changed.
                        for (int i = 0; i < Global.player.potions.Length; i++)
                        {
                            if (Global.player.potions[i] != null)
                            {
                                if (Global.player.potions[i].consumeSkill.currentCooldown != 0)
                                {
                                    Global.player.potions[i].consumeSkill.currentCooldown = 0;
                                    ActionBar.inst.PotionUpdate();
                                }
                            }
                        }
                    }

                    // This runs on both entering and leaving combat. Bone walls and ice slabs from
                    // skill entities in every room get a duration of 0; an object with a
                    // BoneWallControler is not checked for an IceSlabControl.
                    for (int i = 0; i < Global.dungeonController.rooms.Count; i++)
                    {
                        for (int j = 0; j < Global.dungeonController.rooms[i].interactableEntities.Count; j++)
                        {
                            if (Global.dungeonController.rooms[i].interactableEntities[j] is SkillEntity)
                            {
                                if (Global.dungeonController.rooms[i].interactableEntities[j].gameObject != null)
                                {
                                    BoneWallControler boneWallControler = Global.dungeonController.rooms[i].interactableEntities[j].gameObject.GetComponent<BoneWallControler>();
                                    if (boneWallControler != null)
                                    {
                                        Global.dungeonController.rooms[i].interactableEntities[j].gameObject.GetComponent<BoneWallControler>().duration = 0;
                                    }
                                    else
                                    {
                                        IceSlabControl iceSlabControl = Global.dungeonController.rooms[i].interactableEntities[j].gameObject.GetComponent<IceSlabControl>();
                                        if (iceSlabControl != null)
                                        {
                                            Global.dungeonController.rooms[i].interactableEntities[j].gameObject.GetComponent<IceSlabControl>().effectDuration = 0;
                                        }
                                    }
                                }
                            }
                        }
                    }


                    // This also runs on both transitions. Each summon whose master is the player
                    // and that is not mind controlled gets a DesumonAction, which is executed once
                    // right away and also added to the summon's queue.
                    for (int i = 0; i < Global.dungeonController.characters.Count; i++)
                    {
                        if (Global.dungeonController.characters[i].behavior is SummonBehaviour)
                        {
                            if (Global.dungeonController.characters[i].behavior.master == Global.player && ((SummonBehaviour)Global.dungeonController.characters[i].behavior).mindControl == false)
                            {
                                DesumonAction ds = new DesumonAction(Global.dungeonController.characters[i], null, new object[0]);

                                ds.Execute();

                                Global.dungeonController.characters[i].AddAction(ds);
                            }
                        }
                    }

                    // The end-turn button and the sand clock can be used only while in combat and
                    // while the player is not dying.
                    if (!((Character)this).isDying)
                    {
                        ActionBar.inst.endTurnButton.interactable = ActionBar.inst.sandClock.interactable = _inCombat;
                    }
                    else if (((Character)this).isDying)
                    {
                        ActionBar.inst.endTurnButton.interactable = ActionBar.inst.sandClock.interactable = false;
                    }
                    // A failure while clearing this entity's own highlight is logged and not
                    // rethrown, so the movement lines below are still removed.
                    try
                    {
                        gameObject.GetComponentInChildren<PathHighlight>().ClearHighlight();
                    }
                    catch (System.Exception ex)
                    {
                        Debug.LogError("Caught an exception while clearing highlight at DynamicEntity.cs: " + ex.Message);
                    }
                    MovementArrow.RemoveLines();
                }

                // && binds tighter than ||, so this block runs for an NPC whose nameplate exists,
                // or for any PC entity other than the player.
                if (nameplateController != null && entityType == DynamicEntityType.NPC || (entityType == DynamicEntityType.PC && !(this is Player)))
                {
                    // On entering combat the nameplate is shown and updated unless the character
                    // is dying; in every other case it is hidden.
                    if (value == true)
                    {
                        var chara = this as Character;
                        if (!chara.isDying)
                        {
                            nameplateController.SetNameplateState(chara.inCombat);
                            nameplateController.UpdateNameplate(this as Character);
                        }
                        else
                        {
                            nameplateController.SetNameplateState(false);
                        }
                    }
                    else
                    {
                        nameplateController.SetNameplateState(false);
                    }

                }

                // Leaving combat resets agro to 0; this cast assumes the entity is a Character.
                if (!value)
                {
                    ((Character)this).agro = 0;
                }
            }
        }
    }

    #endregion

    /// <summary>
    /// Uses up the rest of the turn: distanceLeft 0 and OffensiveAction true together make CanAct
    /// false.
    /// </summary>
    public void StopAct()
    {
        if (entityType == Global.player.entityType)
        {
            Global.player.finishedAction = true;
        }

        OffensiveAction = true;

        distanceLeft = 0;
    }

    /// <summary>
    /// Returns null when the queue is empty; otherwise it returns the head of the queue.
    /// </summary>
    public BaseAction currentAction
    {
        get { return actions == null || actions.Count == 0 ? null : actions[0]; }
    }

    public void InsertAction(int index, BaseAction action)
    {
        actions.Insert(index, action);
    }

    public void RemoveAction(int startIndex, int count)
    {
        actions.RemoveRange(startIndex, count);
    }

    public void RemoveAction(int index)
    {
        actions.RemoveAt(index);
    }

    public BaseAction GetAction(int index)
    {
        return actions[index];
    }

    /// <summary>
    /// Returns the list itself, so any change made by the caller also changes the queue.
    /// </summary>
    public List<BaseAction> GetAllActions() 
    {
        return actions;
    }

    public void ClearActions()
    {
        actions.Clear();
    }

    /// <summary>
    /// Clears CombatController.movePlayer only when no MoveAction other than the head is queued.
    /// For example, [Move, Move] returns early and leaves the flag as it was; [Move] clears it.
    /// </summary>
    public void CheckMovementActions()
    {
        for (int i = 0; i < actions.Count; i++)
        {
            if (actions[i] is MoveAction && actions[i] != currentAction)
            {
                return;
            }
        }

        CombatController.movePlayer = false;
    }

    /// <summary>
    /// Same test as CheckMovementActions, but it returns the result: true when no MoveAction is
    /// queued behind the head.
    /// </summary>
    public bool CheckOpenDoorAction()
    {
        for (int i = 0; i < actions.Count; i++)
        {
            if (actions[i] is MoveAction && actions[i] != currentAction)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Unlike the two checks above, this and the next two searches scan the whole queue, head
    /// included.
    /// </summary>
    public bool CheckDoorAction()
    {
        for (int i = 0; i < actions.Count; i++)
        {
            if (actions[i] is OpenDoorAction)
            {
                return true;
            }
        }
        return false;
    }

    public bool CheckFakeDoorAction()
    {
        for (int i = 0; i < actions.Count; i++)
        {
            if (actions[i] is FakeDoorAction)
            {
                return true;
            }
        }
        return false;
    }

    public bool CheckOpenLootAction()
    {
        for (int i = 0; i < actions.Count; i++)
        {
            if (actions[i] is OpenLootAction)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Checks whether combat should start or end for this entity. For a MoveAction in progress the
    /// check uses its target tile, so combat is judged where the entity is heading.
    /// </summary>
    private void InterceptCheck()
    {
        if (currentAction == null)
        {
            return;
        }

        Vector2 location;

        if (currentAction.GetType() == typeof(MoveAction) && currentAction.GetStatus == ActionStatus.InProgress)
        {
            location = currentAction.targetLocation;
        }
        else
        {
            location = this.location;
        }

        if (entityType == DynamicEntityType.PC && this == Global.player)
        {
            bool intercect = false;
            for (int i = 0; i < Global.dungeonController.characters.Count; i++)
            {
                Character target = Global.dungeonController.characters[i];
                if (target != Global.player)
                {
                    // A revealed non-player character triggers combat when it is already in combat
                    // or when this location is within its enterCombatRange.
                    if (target.isRevealed && ((target.inCombat || Vector2.Distance(target.location, location) <= target.behavior.enterCombatRange)))
                    {
                        if (target.entityType != Global.player.entityType)
                        {
                            // After the first match the player's inCombat is true, so the bonus
                            // step is added at most once per call.
                            if (Global.player.inCombat == false)
                            {
                                distanceLeft += 1;
                            }
                            if (target.currentAction != null)
                            {
                                target.currentAction.status = ActionStatus.Cancelled;
                            }
                            inCombat = true;
                            intercect = true;
                            target.inCombat = true;

                            // The player's whole queue is dropped when combat starts, and the
                            // target's current action is cancelled above.
                            actions.Clear();
                        }
                    }
                }
            }
            // When no character qualifies, path tiles are cleared and the player leaves combat.
            if (!intercect)
            {
                PathController.ClearTiles();
                inCombat = false;
            }
        }
        else if (entityType == DynamicEntityType.NPC)
        {
            // An NPC that has a target or a non-zero agro point stays in combat without any
            // distance check.
            if (behavior.target != null || behavior.agroPoint != Vector2.zero)
            {
                inCombat = true;
                return;
            }

            // Ranges give hysteresis. With an enter range of 4 and an end range of 8, a distance
            // of 3 starts combat if PathController.CheckCombat agrees, 6 changes nothing, and 9
            // ends combat and clears the path.
            behavior.distance = Vector2.Distance(location, Global.player.location);
            if (behavior.distance <= behavior.enterCombatRange && PathController.CheckCombat((Character)this, Global.player, behavior.enterCombatRange))
            {
                inCombat = true;
                actions.Clear();

                behavior.target = Global.player;

                if (Global.player.inCombat == false)
                {
                    // The NPC gets one extra step when it pulls the player into combat; the
                    // player's queue is also cleared.
                    distanceLeft += 1;
                    Global.player.inCombat = true;
                    Global.player.ClearActions();
                }
            }
            else if (behavior.distance >= behavior.endCombatRange)
            {
                inCombat = false;
                if (behavior.path != null)
                {
                    behavior.path.Clear();
                }
            }
        }
    }

    /// <summary>
    /// Runs InterceptCheck first. Out of combat, this entity's turn is used up. In combat, the
    /// player's steps are refilled, whichever entity calls this.
    /// </summary>
    public void EndTurn()
    {

        InterceptCheck();

        if (!inCombat)
        {
            distanceLeft = 0;
            OffensiveAction = true;
        }
        if (inCombat)
        {
            Global.player.distanceLeft = Global.player.maxDistance;
        }       
    }

    /// <summary>
    /// An attack action is dropped when the queue holds more than one action and the last one has
    /// exactly the same type. For example, [Move, Attack] plus an Attack is ignored, but [Attack]
    /// plus an Attack is added.
    /// </summary>
    public void AddAction(BaseAction action)
    {
        if (actions.Count > 0)
        {
            if (action is BaseAttackAction || action.GetType().IsSubclassOf(typeof(BaseAttackAction)))
            {
                if (actions.Count > 1 && actions[actions.Count - 1].GetType() == action.GetType())
                {
                    return;
                }
            }
        }

        if (entityType == Global.player.entityType)
        {
            // Queuing any action for an entity of the player's type resets movingTowardsExit.
            Global.player.movingTowardsExit = false;
        }

        actions.Add(action);
    }

    /// <summary>
    /// Returns false when the head derives from BaseAttackAction or BuffAction, and true otherwise.
    /// IsSubclassOf excludes the base types themselves. The caller makes sure currentAction is not
    /// null.
    /// </summary>
    private bool CheckLastValidAction()
    {
        if (currentAction.GetType().IsSubclassOf(typeof(BaseAttackAction)) ||
            currentAction.GetType().IsSubclassOf(typeof(BuffAction)))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns true when this entity is done for now: it cannot act, it has finished its last step,
    /// or it has left the out-of-combat flow through EndTurn. Returns false while an action is in
    /// progress, after a cancel, or while steps remain.
    /// </summary>
    public virtual bool Update()
    {
        /*On player click cancel movement was not working if he was changing direction
         This new condition check if players movement action still valid*/
        if (currentAction is MoveAction && currentAction.GetStatus == ActionStatus.InProgress && !PathController.MovementValidation(currentAction))
        {
            actions.Clear();
        }

        // An idle NPC or prisoner lets behavior.Decide run unless CanAct is false. The head is
        // read again after this, so an action queued here can run in the same call.
        if (currentAction == null)
        {           
            if (entityType == DynamicEntityType.NPC || behavior is PrisonerBehavior )
            {
                if (!CanAct)
                {
                    return true;
                }

                behavior.Decide();
            }

        }

        //Remove action if not finished but distance left = 0
        if (this is Player && inCombat && currentAction != null && distanceLeft == 0 && !OffensiveAction && CheckLastValidAction() && !(currentAction is OpenLootAction) && !(currentAction is OpenDoorAction) && !(currentAction is UseQuestItem))
        {
            // Before the queue is cleared, the mana and health costs of every queued skill are
            // given back to the character.
            for (int i = 0; i < actions.Count; i++)
            {
                if(actions[i].currentSkill != null)
                {
                    Debug.Log("IF u see this message contact with Jordan");
                    Character chara = this as Character;
                    BaseSkill currentSkill = actions[i].currentSkill;
                    chara.mana.current += currentSkill.manaCost;
                    chara.health.current += currentSkill.healthCost;
                }
            }

            actions.Clear();

            return false;
        }


        // An attack started out of combat puts this entity into combat unless its type name is in
        // the list below. An attack by a non-player always forces the player into combat.
        if (!inCombat && currentAction != null && currentAction.GetType().IsSubclassOf(typeof(BaseAttackAction)))
        {
            if (currentAction.ToString() != "ArcaneBlastAction" && currentAction.ToString() != "BearTrapAction" && currentAction.ToString() != "ThunderstormAction" && currentAction.ToString() != "ChainLightningAction" && currentAction.ToString() != "FirestormAction" && currentAction.ToString() != "ArcaneMissilesAction" && currentAction.ToString() != "WhirlwindAction" && currentAction.ToString() != "TargetedQuakeAction")
            {
                inCombat = true;
            }
            if (!(this is Player))
            {
                Global.player.inCombat = true;
            }
        }

        if (inCombat)
        {
            if (currentAction != null)
            {
                InputHandled = true;
                // In combat the head action is executed once per Update call.
                currentAction.Execute();

                if (currentAction.GetStatus == ActionStatus.Finished)
                {
                    // A finished attack or dying action ends the turn: no steps are left and
                    // OffensiveAction is set.
                    if (currentAction.GetType().IsSubclassOf(typeof(BaseAttackAction)) || currentAction is DyingAction)
                    {
                        distanceLeft = 0;
                        OffensiveAction = true;
                    }

                    actions.RemoveAt(0);

                    if (entityType == DynamicEntityType.PC && actions.Count == 0)
                    {
                        InputHandled = false;
                    }

                    // Each finished action uses one step. For example, with distanceLeft 3 a
                    // finished move leaves 2 and returns false; a finished attack leaves 0 and
                    // returns true.
                    if (distanceLeft > 0)
                    {
                        distanceLeft--;
                        return false;
                    }
                    else
                    {
                        return true;
                    }

                }
                else if (currentAction.GetStatus == ActionStatus.Cancelled)
                {
                    // A cancelled action is removed without using a step.
                    InputHandled = false;
                    actions.RemoveAt(0);
                    return false;
                }
                else if (currentAction.GetStatus == ActionStatus.InProgress)
                {
                    InputHandled = false;
                    return false;
                }
            }
        }
        else
        {
            if (currentAction != null)
            {
                InputHandled = true;
                // This branch does not call Execute; it only checks the head's status. Unless the
                // head is a dying or attack action, or the last queued action is a
                // DungeonExitAction, the turn ends at once.
                if (!(currentAction is DyingAction) && !(currentAction.GetType().IsSubclassOf(typeof(BaseAttackAction))) && !(actions[actions.Count - 1] is DungeonExitAction))
                {
                    InputHandled = false;
                    EndTurn();
                    return true;
                }

                if (currentAction.GetStatus == ActionStatus.Finished)
                {                      
                    actions.RemoveAt(0);

                    if (entityType == DynamicEntityType.PC && actions.Count == 0)
                    {
                        InputHandled = false;
                    }
                    EndTurn();
                    return true;
                }
                else if (currentAction.GetStatus == ActionStatus.Cancelled)
                {
                    InputHandled = false;
                    actions.RemoveAt(0);
                    return false;
                }
                else if (currentAction.GetStatus == ActionStatus.InProgress)
                {
                    InputHandled = false;
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Takes the player's counter entry for this character's type; if several match, the last one
    /// wins. It returns the bonus of the first KillBonus whose class matches statsType, and 0 when
    /// there is no entry or no matching bonus. This casts this entity to Character.
    /// </summary>
    public float GetKillBonus(StatsType statsType)
    {
        List<MonsterStructure> structure = Global.player.counter.monsterStructure;
        List<KillBonus> temp = new List<KillBonus>();
        for (int i = 0; i < structure.Count; i++)
        {
            if (structure[i].type == ((Character)this).type)
            {
                temp = structure[i].killBonuses;
            }
        }

        if (statsType == StatsType.agility)
        {
            for (int i = 0; i < temp.Count; i++)
            {
                if (temp[i] is AgilityBonus)
                {
                    return temp[i].GetBonus();
                }
            }
        }

        if (statsType == StatsType.critical)
        {
            for (int i = 0; i < temp.Count; i++)
            {
                if (temp[i] is CriticalBonus)
                {
                    return temp[i].GetBonus();
                }
            }
        }

        if (statsType == StatsType.damage)
        {
            for (int i = 0; i < temp.Count; i++)
            {
                if (temp[i] is DamageBonus)
                {
                    return temp[i].GetBonus();
                }
            }
        }

        if (statsType == StatsType.defense)
        {
            for (int i = 0; i < temp.Count; i++)
            {
                if (temp[i] is DefenseBonus)
                {
                    return temp[i].GetBonus();
                }
            }
        }

        if (statsType == StatsType.dodge)
        {
            for (int i = 0; i < temp.Count; i++)
            {
                if (temp[i] is DodgeBonus)
                {
                    return temp[i].GetBonus();
                }
            }
        }

        if (statsType == StatsType.endurance)
        {
            for (int i = 0; i < temp.Count; i++)
            {
                if (temp[i] is EnduranceBonus)
                {
                    return temp[i].GetBonus();
                }
            }
        }

        if (statsType == StatsType.intellect)
        {
            for (int i = 0; i < temp.Count; i++)
            {
                if (temp[i] is IntellectBonus)
                {
                    return temp[i].GetBonus();
                }
            }
        }

        if (statsType == StatsType.luck)
        {
            for (int i = 0; i < temp.Count; i++)
            {
                if (temp[i] is LuckBonus)
                {
                    return temp[i].GetBonus();
                }
            }
        }

        if (statsType == StatsType.strength)
        {
            for (int i = 0; i < temp.Count; i++)
            {
                if (temp[i] is StrengthBonus)
                {
                    return temp[i].GetBonus();
                }
            }
        }
        if (statsType == StatsType.airResist)
        {
            for (int i = 0; i < temp.Count; i++)
            {
                if (temp[i] is AirBonus)
                {
                    return temp[i].GetBonus();
                }
            }
        }

        if (statsType == StatsType.fireResist)
        {
            for (int i = 0; i < temp.Count; i++)
            {
                if (temp[i] is FireBonus)
                {
                    return temp[i].GetBonus();
                }
            }
        }

        if (statsType == StatsType.earthResist)
        {
            for (int i = 0; i < temp.Count; i++)
            {
                if (temp[i] is EarthBonus)
                {
                    return temp[i].GetBonus();
                }
            }
        }

        if (statsType == StatsType.voidResist)
        {
            for (int i = 0; i < temp.Count; i++)
            {
                if (temp[i] is VoidBonus)
                {
                    return temp[i].GetBonus();
                }
            }
        }

        if (statsType == StatsType.waterResist)
        {
            for (int i = 0; i < temp.Count; i++)
            {
                if (temp[i] is WaterBonus)
                {
                    return temp[i].GetBonus();
                }
            }
        }

        return 0;
    }
    /// <summary>
    /// Adds each agility, endurance, intellect, luck and strength bonus for the target's type to
    /// the player's current stats, truncated to int. Any other bonus type is ignored.
    /// </summary>
    public void ApplyKillBonuses(Character target)
    {
        List<MonsterStructure> structure = Global.player.counter.monsterStructure;
        List<KillBonus> temp = new List<KillBonus>();
        for (int i = 0; i < structure.Count; i++)
        {
            if (structure[i].type == target.type)
            {
                temp = structure[i].killBonuses;
            }
        }

        for (int i = 0; i < temp.Count; i++)
        {
            if (temp[i] is AgilityBonus)
            {
                Global.player.agility.current += (int)temp[i].GetBonus();
            }
            if (temp[i] is EnduranceBonus)
            {
                Global.player.endurance.current += (int)temp[i].GetBonus();
            }
            if (temp[i] is IntellectBonus)
            {
                Global.player.intellect.current += (int)temp[i].GetBonus();
            }
            if (temp[i] is LuckBonus)
            {
                Global.player.luck.current += (int)temp[i].GetBonus();
            }
            if (temp[i] is StrengthBonus)
            {
                Global.player.strength.current += (int)temp[i].GetBonus();
            }
        }
    }

    /// <summary>
    /// Subtracts the same truncated amounts that ApplyKillBonuses adds, so calling the two with
    /// unchanged bonuses restores the stats. For example, a bonus of 2.7 adds 2 and removes 2.
    /// </summary>
    public void ResetKillBonuses(Character target)
    {
        List<MonsterStructure> structure = Global.player.counter.monsterStructure;
        List<KillBonus> temp = new List<KillBonus>();
        for (int i = 0; i < structure.Count; i++)
        {
            if (structure[i].type == target.type)
            {
                temp = structure[i].killBonuses;
            }
        }

        for (int i = 0; i < temp.Count; i++)
        {
            if (temp[i] is AgilityBonus)
            {
                Global.player.agility.current -= (int)temp[i].GetBonus();
            }
            if (temp[i] is EnduranceBonus)
            {
                Global.player.endurance.current -= (int)temp[i].GetBonus();
            }
            if (temp[i] is IntellectBonus)
            {
                Global.player.intellect.current -= (int)temp[i].GetBonus();
            }
            if (temp[i] is LuckBonus)
            {
                Global.player.luck.current -= (int)temp[i].GetBonus();
            }
            if (temp[i] is StrengthBonus)
            {
                Global.player.strength.current -= (int)temp[i].GetBonus();
            }
        }
    }

    public override void UpdateResources()
    {
    }
}
