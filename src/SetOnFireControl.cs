using UnityEngine;

/// <summary>
/// Flames on one tile, left by Set on Fire, a meteorite or a blizzard's ice fire. For duration
/// turns they burn every hostile character that steps in and, at each turn change, everyone still
/// standing in them. A kill is reported through the action that lit the fire, when there is one.
/// </summary>
public class SetOnFireControl : SkillTileControl
{
    public SetOnFireAction setOnFireAction;
    public MeteoriteAction meteoriteAction;

    protected override bool HurtsEachTurn
    {
        get { return true; }
    }

    protected override void OnEnter(Character character)
    {
        Hit(character);
    }

    protected override void CheckHp(Character character)
    {
        if (setOnFireAction != null)
        {
            setOnFireAction.CheckTargetHP(character);
        }
        else if (meteoriteAction != null)
        {
            meteoriteAction.CheckTargetHP(character);
        }
        else
        {
            base.CheckHp(character);
        }
    }

    /// <summary>
    /// The fire's crackle was registered with the environment sounds when it was lit.
    /// </summary>
    protected override void RemoveObject()
    {
        AudioSource crackle = GetComponent<AudioSource>();
        if (crackle != null)
        {
            Global.inviromentalSound.skills.Remove(crackle);
        }

        base.RemoveObject();
    }
}
