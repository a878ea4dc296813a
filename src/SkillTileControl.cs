using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

/// <summary>
/// Shared part of the objects a skill leaves on a floor tile (traps, poison, fire, bone wall). The
/// placing action sets master, damage and duration. duration counts turns: each
/// DungeonController.onTurnChange takes one off, and at zero (or when set to zero) the object is
/// removed and its tile given back. Characters on the tile are watched every frame by grid cell,
/// so a character counts as entering the moment its move starts there. Whoever already stands on
/// the tile when the object is armed does not count as entering.
/// </summary>
public abstract class SkillTileControl : MonoBehaviour
{
    public Character master;
    public DamageData damage;

    private int _duration;
    private bool subscribed;
    private bool removed;
    private bool armed;
    private bool tileKnown;
    private Vector2 _tile;
    private SkillEntity skillEntity;
    private List<Character> standing = new List<Character>();

    public int duration
    {
        get
        {
            return _duration;
        }
        set
        {
            _duration = value;

            if (removed)
            {
                return;
            }

            if (_duration > 0 && !subscribed)
            {
                Global.dungeonController.onTurnChange += NextTurn;
                subscribed = true;
            }
            else if (_duration <= 0)
            {
                Remove();
            }
        }
    }

    /// <summary>
    /// The grid cell this object covers: the location of the SkillEntity registered for it, which
    /// is fixed where the object was placed, else the cell under the object.
    /// </summary>
    protected Vector2 tile
    {
        get
        {
            if (!tileKnown)
            {
                skillEntity = FindSkillEntity();
                _tile = skillEntity != null ? skillEntity.location : MathHelper.TranslateVector(transform.position);
                tileKnown = true;
            }
            return _tile;
        }
    }

    protected virtual void Update()
    {
        // Preview copies get no damage, so they never act.
        if (removed || damage == null)
        {
            return;
        }

        List<Character> now = CharactersOnTile();

        if (armed)
        {
            for (int i = 0; i < now.Count && !removed; i++)
            {
                if (!standing.Contains(now[i]))
                {
                    OnEnter(now[i]);
                }
            }
        }

        armed = true;
        standing = now;
    }

    private void NextTurn()
    {
        if (removed)
        {
            return;
        }

        if (damage != null && HurtsEachTurn)
        {
            List<Character> now = CharactersOnTile();
            for (int i = 0; i < now.Count; i++)
            {
                Hit(now[i]);
            }
        }

        duration--;
    }

    /// <summary>
    /// A hostile character stepped onto the tile.
    /// </summary>
    protected abstract void OnEnter(Character character);

    /// <summary>
    /// Zones (poison, fire) also hurt everyone standing in them at each turn change, before the
    /// countdown; traps only act on entering.
    /// </summary>
    protected virtual bool HurtsEachTurn
    {
        get { return false; }
    }

    /// <summary>
    /// Living characters on the other side from the master (anyone, when there is no master),
    /// prisoners excepted, whose footprint covers the tile.
    /// </summary>
    protected List<Character> CharactersOnTile()
    {
        List<Character> result = new List<Character>();
        List<Character> characters = Global.dungeonController.characters;

        for (int i = 0; i < characters.Count; i++)
        {
            if (IsHostile(characters[i]) && characters[i].gameObject != null && characters[i].GetCharacterGridCoordinates.Contains(tile))
            {
                result.Add(characters[i]);
            }
        }

        return result;
    }

    protected bool IsHostile(Character character)
    {
        if (character == null || character.isDying || character.desumoning || character.health.current <= 0)
        {
            return false;
        }

        if (character.behavior is PrisonerBehavior)
        {
            return false;
        }

        return master == null || (character != master && character.entityType != master.entityType);
    }

    /// <summary>
    /// Applies a fresh copy of damage to the character, logs it and sends a killed character to its
    /// death.
    /// </summary>
    protected DamageData Hit(Character character)
    {
        DamageData hit = FreshDamage();
        character.AddDamage(hit);

        if (!hit.isDodged)
        {
            LogHit(character, hit);
        }

        CheckHp(character);

        return hit;
    }

    /// <summary>
    /// AddDamage rewrites the effect values it is given, so every hit works on copies. An effect
    /// with no value yet takes its modifier's share of the master's damage.
    /// </summary>
    protected DamageData FreshDamage()
    {
        DamageData hit = (DamageData)damage.Clone();
        List<BuffEffect> effects = new List<BuffEffect>();
        List<BuffEffect> original = damage.effects;

        if (original != null)
        {
            for (int i = 0; i < original.Count; i++)
            {
                BuffEffect effect = (BuffEffect)original[i].Clone();

                if (effect.effectValue == 0 && effect.modifier > 0 && master != null && effect.type == BuffEffectType.Health)
                {
                    WeaponDamageType damageType = damage.skill != null ? damage.skill.damageType : master.weaponDamageType;
                    effect.effectValue = Mathf.RoundToInt(master.GetDamage(damageType).damageValue * effect.modifier);
                }

                effects.Add(effect);
            }
        }

        hit.effects = effects;
        hit.isDodged = false;

        if (hit.sourceCharacter == null)
        {
            hit.sourceCharacter = master;
        }

        return hit;
    }

    /// <summary>
    /// A character at or below zero health is marked dying and handed to the dungeon controller,
    /// which starts its dying (or desummon) action.
    /// </summary>
    protected virtual void CheckHp(Character character)
    {
        if (character.health.current > 0)
        {
            return;
        }

        character.isDying = true;

        if (!(character is Player) && !(character.currentAction is DyingAction) && !(character.currentAction is DesumonAction))
        {
            character.ClearActions();
        }

        Global.dungeonController.CheckTargetHp(character);
    }

    /// <summary>
    /// Drops everything the character still had queued after its current step, so it stops here.
    /// </summary>
    protected void Hold(Character character)
    {
        if (character.GetActionCount > 1)
        {
            character.RemoveAction(1, character.GetActionCount - 1);
        }

        if (character == Global.player)
        {
            MovementArrow.RemoveLines();
        }
    }

    /// <summary>
    /// One line in the dungeon-object format: {0} skill, {1} target, {2} amount, {3} critical tag.
    /// Hits that carry no health damage (a net, a stun) are not logged.
    /// </summary>
    private void LogHit(Character character, DamageData hit)
    {
        int value = 0;
        for (int i = 0; i < hit.effects.Count; i++)
        {
            if (hit.effects[i].type == BuffEffectType.Health)
            {
                value = Mathf.Abs(hit.effects[i].effectValue);
                break;
            }
        }

        if (value == 0)
        {
            return;
        }

        string skill = ScriptLocalization.Get(hit.skillName).SetColor(CombatLog.inst.casterColor);
        string target = (character == Global.player ? ScriptLocalization.Get("you") : ScriptLocalization.Get(character.name)).SetColor(CombatLog.inst.targetColor);
        string amount = value.ToString().SetColor(CombatLog.inst.GetElementColor(hit.elementType));
        string critical = hit.isCrit ? ScriptLocalization.Get("(critical)") + " " : string.Empty;

        CombatLog.inst.AddText(new CombatLogText(string.Format(ScriptLocalization.Get("Use of AoE skill not master"), skill, target, amount, critical)));
    }

    /// <summary>
    /// Takes the object away: it stops counting, its tile is given back and the object is
    /// destroyed (by RemoveObject, which subclasses may animate).
    /// </summary>
    protected void Remove()
    {
        if (removed)
        {
            return;
        }

        removed = true;

        if (subscribed)
        {
            Global.dungeonController.onTurnChange -= NextTurn;
            subscribed = false;
        }

        ReleaseTile();
        RemoveObject();
    }

    protected virtual void RemoveObject()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Clears the tile's skill-entity mark and unregisters this object's SkillEntity from every
    /// room. The floor only clears its mark for a SkillEntity listed in its own room, so it is
    /// listed there first.
    /// </summary>
    protected virtual void ReleaseTile()
    {
        Vector2 cell = tile;

        if (skillEntity == null)
        {
            return;
        }

        NoninteractableEntity floorEntity = Global.dungeonController.FindTileByLocation(cell);
        FloorScript floor = floorEntity != null && floorEntity.gameObject != null ? floorEntity.gameObject.GetComponentInChildren<FloorScript>() : null;

        if (floor != null && floor.room != null)
        {
            if (!floor.room.interactableEntities.Contains(skillEntity))
            {
                floor.room.interactableEntities.Add(skillEntity);
            }
            floor.skillEntityAbove = null;
        }

        for (int i = 0; i < Global.dungeonController.rooms.Count; i++)
        {
            Global.dungeonController.rooms[i].interactableEntities.Remove(skillEntity);
        }
    }

    private SkillEntity FindSkillEntity()
    {
        List<Room> rooms = Global.dungeonController.rooms;

        for (int r = 0; r < rooms.Count; r++)
        {
            for (int i = 0; i < rooms[r].interactableEntities.Count; i++)
            {
                SkillEntity entity = rooms[r].interactableEntities[i] as SkillEntity;
                if (entity != null && entity.gameObject == gameObject)
                {
                    return entity;
                }
            }
        }

        return null;
    }

    protected virtual void OnDestroy()
    {
        removed = true;

        if (subscribed && Global.dungeonController != null)
        {
            Global.dungeonController.onTurnChange -= NextTurn;
            subscribed = false;
        }
    }
}
