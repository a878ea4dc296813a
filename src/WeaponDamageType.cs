/// <summary>
/// Kind of attack a damage value comes from.
/// </summary>
public enum WeaponDamageType
{
    //none - the attack is not made with a weapon
    None,
    //Melee - mellee attack
    Melee,
    //Ranged - attack with a ranged weapon
    Ranged,
    //Magical - magic attack
    Magical,
    //Bite - bite attack of a monster
    Bite
}
