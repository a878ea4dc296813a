/*
 * Carries one hit's parameters (skill name, damage value, element, crit, dodge and resist flags)
 * plus a list of buff effects, serialized with FullSerializer while the source character and
 * targets are excluded. The effects property sets itself as each effect's damageData on both get
 * and set, so every effect can reach its parent hit. Setting isHarmful pushes the same flag onto
 * every current effect.
 */
using System.Collections.Generic;
using FullSerializer;

public class DamageData
{
    [fsIgnore]
    public Character sourceCharacter;
    [fsIgnore]
    public BaseEntity[] target;

    public string skillName;
    public int damageValue;
    public bool isCrit;
    public bool ignoreDodge;
    public bool ignoreResist;
    public ElementType elementType;

    [fsProperty("Is harmful")]
    private bool _isHarmful;

    public bool isDodged;
    public BaseSkill skill;

    [fsProperty("effects")]
    private List<BuffEffect> _effects = new List<BuffEffect>();

    public DamageData(ElementType elementType,
        string skillName = "",
        bool isHarmful = true,
        bool isCrit = false,
        bool ignoreDodge = false,
        bool ignoreResist = false)
    {
        this.isCrit = isCrit;
        this.ignoreDodge = ignoreDodge;
        this.ignoreResist = ignoreResist;
        this.elementType = elementType;
        // Writes the backing field, not the property, so no effect flags are touched; the effects
        // list is still empty at this point.
        this._isHarmful = isHarmful;
        this.skillName = skillName;
    }

    public List<BuffEffect> effects
    {
        get
        {
            // Adds possibility to access Parent instance for BuffEffect class
            if (_effects != null)
                for (int i = 0; i < _effects.Count; i++)
                    _effects[i].damageData = this;
            return _effects;
        }
        set
        {
            _effects = value;
            if (_effects != null)
                for (int i = 0; i < _effects.Count; i++)
                    _effects[i].damageData = this;
        }
    }

    public bool isHarmful
    {
        get { return _isHarmful; }
        set
        {
            _isHarmful = value;
            if (_isHarmful)
            {
                SetEffectsToHarmful();
            }
            else
            {
                SetEffectsToNoHarmful();
            }
        }
    }

    private void SetEffectsToNoHarmful()
    {
        // Each access goes through the effects getter, which re-links every effect's damageData to
        // this instance before the flag is written.
        if (effects != null)
            for (int i = 0; i < effects.Count; i++)
            {
                effects[i].isHarmful = false;
            }
    }

    private void SetEffectsToHarmful()
    {
        if (effects != null)
            for (int i = 0; i < effects.Count; i++)
            {
                effects[i].isHarmful = true;
            }
    }

    /// <summary>
    /// MemberwiseClone is shallow, so the copy shares the same effects list, skill and targets;
    /// reading effects through the copy re-links those shared effects to the copy.
    /// </summary>
    public object Clone()
    {
        return MemberwiseClone();
    }
}
