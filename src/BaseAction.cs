using System.Collections;
using UnityEngine;

/// <summary>
/// One thing a character (or a quest object) does: move, attack, cast, die, loot, open a door.
/// Actions wait in the owner's queue as NotSet. Execute marks the action InProgress and runs
/// Coroutine on the dungeon controller. The action ends when its status becomes Finished: at that
/// moment ActionLog writes the combat log and every callback in DungeonController.onActionEnd runs,
/// once per action.
/// </summary>
public abstract class BaseAction
{
    public Character sourceCharacter;
    public QuestInteractableEntity questEntity;
    public BaseEntity targetEntity;
    public Character targetCharacter;

    /// <summary>
    /// The first DamageData among the action parameters, or null when there is none.
    /// </summary>
    public DamageData damageData;
    /// <summary>
    /// The skill that queued this action: the skill of damageData, else the first BaseSkill among
    /// the parameters.
    /// </summary>
    public BaseSkill currentSkill;

    /// <summary>
    /// The parameter array itself, not a copy: summon actions write their remaining count back into
    /// it, which is the skill's own actionParams when the skill queued the action.
    /// </summary>
    public object[] actionParameters;
    public object[] args;

    public float animationTime;
    public float distance;
    public int cooldown;
    /// <summary>
    /// Set on actions started outside their owner's turn, such as forced moves.
    /// </summary>
    public bool executableOnTurn;

    /// <summary>
    /// World position aimed at: the first Vector3 parameter, else the target's position.
    /// targetLocation is its grid cell.
    /// </summary>
    public Vector3 targetPosition;
    public Vector2 targetLocation;

    private Vector3 sourcePosition;
    private ActionStatus _status = ActionStatus.NotSet;
    private bool ended;

    public BaseAction(Character source, BaseEntity target, params object[] actionParameters)
    {
        sourceCharacter = source;
        if (source != null && source.gameObject != null)
        {
            sourcePosition = source.gameObject.transform.position;
        }
        Init(target, actionParameters);
    }

    public BaseAction(QuestInteractableEntity source, BaseEntity target, params object[] actionParameters)
    {
        if (source != null && source.gameObject != null)
        {
            sourcePosition = source.gameObject.transform.position;
        }
        Init(target, actionParameters);
    }

    private void Init(BaseEntity target, object[] parameters)
    {
        targetEntity = target;
        targetCharacter = target as Character;
        questEntity = target as QuestInteractableEntity;
        actionParameters = parameters ?? new object[0];

        bool positionFound = false;
        for (int i = 0; i < actionParameters.Length; i++)
        {
            if (damageData == null && actionParameters[i] is DamageData)
            {
                damageData = (DamageData)actionParameters[i];
            }
            else if (currentSkill == null && actionParameters[i] is BaseSkill)
            {
                currentSkill = (BaseSkill)actionParameters[i];
            }
            else if (!positionFound && actionParameters[i] is Vector3)
            {
                targetPosition = (Vector3)actionParameters[i];
                positionFound = true;
            }
        }

        if (damageData != null && damageData.skill != null)
        {
            currentSkill = damageData.skill;
        }

        if (!positionFound && target != null && target.gameObject != null)
        {
            targetPosition = target.gameObject.transform.position;
            positionFound = true;
        }

        if (positionFound)
        {
            targetLocation = MathHelper.TranslateVector(targetPosition);
        }

        if (currentSkill != null)
        {
            cooldown = currentSkill.initialCooldown;
        }
    }

    #region Getters

    public ActionStatus GetStatus
    {
        get { return status; }
    }

    public Character GetSourceCharacter
    {
        get { return sourceCharacter; }
    }

    /// <summary>
    /// Where the source stood when the action was made.
    /// </summary>
    public Vector3 GetSorcePosition
    {
        get { return sourcePosition; }
    }

    /// <summary>
    /// The first change to Finished ends the action: the log is written and the dungeon's
    /// onActionEnd callbacks run. Later sets to Finished do not repeat that.
    /// </summary>
    public virtual ActionStatus status
    {
        get { return _status; }
        set
        {
            _status = value;

            if (value == ActionStatus.Finished && !ended)
            {
                ended = true;
                OnActionEnd();
            }
        }
    }

    #endregion

    /// <summary>
    /// Starts an action that has not started yet; calls on a running, cancelled or finished action
    /// do nothing, so the owner's update can call it every step. Unity runs a started coroutine up
    /// to its first yield at once, so an action without waits has finished when this returns.
    /// </summary>
    public void Execute()
    {
        if (status != ActionStatus.NotSet)
        {
            return;
        }

        status = ActionStatus.InProgress;
        Global.dungeonController.DoCoroutine(this);
    }

    /// <summary>
    /// The action's work. This default finishes the action at once.
    /// </summary>
    public virtual IEnumerator Coroutine()
    {
        status = ActionStatus.Finished;
        yield break;
    }

    /// <summary>
    /// Writes the finished action to the combat log. This default names the actor and the skill
    /// when the action came from a skill; actions without a skill write nothing.
    /// </summary>
    public virtual void ActionLog()
    {
        if (currentSkill == null || sourceCharacter == null)
        {
            return;
        }

        string actor = sourceCharacter == Global.player ?
            ExtensionMethods.SetColor(I2.Loc.ScriptLocalization.Get("you").UppercaseFirst(), CombatLog.inst.casterColor) :
            ExtensionMethods.SetColor(I2.Loc.ScriptLocalization.Get(sourceCharacter.name), CombatLog.inst.attackerColor);
        string verb = sourceCharacter == Global.player ? I2.Loc.ScriptLocalization.Get("use") : I2.Loc.ScriptLocalization.Get("uses");
        string skill = ExtensionMethods.SetColor(I2.Loc.ScriptLocalization.Get(currentSkill.name), CombatLog.inst.skillNameColor);

        CombatLog.inst.AddText(new CombatLogText(string.Format(I2.Loc.ScriptLocalization.Get("Use of skill without direct target"), actor, verb, skill)));
    }

    /// <summary>
    /// Logging and listeners must not break the action that finished, so their errors are logged
    /// and the remaining listeners still run. The list is copied because a listener may remove
    /// itself (a looted container that gets destroyed).
    /// </summary>
    private void OnActionEnd()
    {
        try
        {
            ActionLog();
        }
        catch (System.Exception ex)
        {
            Debug.LogError("Action log of " + GetType().Name + " failed: " + ex.Message);
        }

        DungeonController controller = Global.dungeonController;
        if (controller == null || controller.onActionEnd == null)
        {
            return;
        }

        System.Action[] callbacks = controller.onActionEnd.ToArray();
        for (int i = 0; i < callbacks.Length; i++)
        {
            try
            {
                callbacks[i]();
            }
            catch (System.Exception ex)
            {
                Debug.LogError("onActionEnd callback after " + GetType().Name + " failed: " + ex.Message);
            }
        }
    }

    #region Helpers

    /// <summary>
    /// A target at or below zero health is marked dying and handed to DungeonController.CheckTargetHp,
    /// which queues and starts its DyingAction or DesumonAction and awards experience. Anything
    /// else the target had queued is dropped first, so the dying action is current and later calls
    /// for the same target award nothing more.
    /// </summary>
    protected void CheckTargetCharacterHp(Character target)
    {
        if (target == null || target.health.current > 0)
        {
            return;
        }

        target.isDying = true;

        if (!(target is Player) && !(target.currentAction is DyingAction) && !(target.currentAction is DesumonAction))
        {
            target.ClearActions();
        }

        Global.dungeonController.CheckTargetHp(target);
    }

    /// <summary>
    /// A living hostile target that is hit joins the fight. A monster turns on the attacker and
    /// remembers where the hit came from as its provoke point, so it walks there when the attacker
    /// stands beyond its leash. The attacker and the player are pulled into combat with it.
    /// Allies, the source itself and prisoners are left alone.
    /// </summary>
    protected void CheckTargetCombat(Character target)
    {
        if (target == null || sourceCharacter == null || target == sourceCharacter)
        {
            return;
        }

        if (target.isDying || target.health.current <= 0 || target.behavior is PrisonerBehavior)
        {
            return;
        }

        if (target.entityType == sourceCharacter.entityType)
        {
            return;
        }

        if (!(target is Player) && target.behavior != null)
        {
            if (target.behavior.target == null)
            {
                target.behavior.target = sourceCharacter;
            }

            if (!target.inCombat)
            {
                target.behavior.agroPoint = sourceCharacter.location;
            }
        }

        target.inCombat = true;

        if (!sourceCharacter.inCombat && !sourceCharacter.isDying)
        {
            sourceCharacter.inCombat = true;
        }

        if (!Global.player.inCombat && !Global.player.isDying)
        {
            Global.player.inCombat = true;
        }
    }

    /// <summary>
    /// Scales a freshly summoned creature from its master: it takes the master's level, and its
    /// five attributes are the master's base attributes times the skill's first effect modifier
    /// (the share shown in the skill tooltip). Health and mana are then rebuilt from those
    /// attributes and filled.
    /// </summary>
    protected void StatCalculation(Character source, Character summoned)
    {
        if (source == null || summoned == null)
        {
            return;
        }

        float modifier = 1f;
        if (damageData != null && damageData.effects != null && damageData.effects.Count > 0 && damageData.effects[0].modifier > 0)
        {
            modifier = damageData.effects[0].modifier;
        }

        summoned.level = source.level;
        summoned.ModifyStats(modifier, source);
        summoned.RecalculateStats();
        summoned.health.ResetCurrentValue();
        summoned.mana.ResetCurrentValue();
    }

    protected static void Destroy(Object obj)
    {
        Object.Destroy(obj);
    }

    protected static T Instantiate<T>(T original) where T : Object
    {
        return Object.Instantiate(original);
    }

    #endregion
}
