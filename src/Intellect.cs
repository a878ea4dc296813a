/*
 * Turns current intellect into damage, mana and a resistance value; damage uses truncating integer
 * division, like agility's ranged damage.
 */
using FullSerializer;
using UnityEngine;

public class Intellect : BaseStat
{
    public Intellect(int value) : base(value, value) { }
	public Intellect() { }
    public int GetDamage(bool isPlayer = false)
    {
        if (isPlayer)
            return (current / 3 + current / 4);
        return ((current / 2) + (current / 3));
	}

	/// <summary>
	/// For example, 100 intellect gives 20 + 200 + 25 = 245 mana.
	/// </summary>
	public int GetMana() {
        return (20 + (current * 2) + (int)Mathf.Pow(current * 0.05f, 2));
	}

    public float GetResistance()
    {
        return current / 10f;
    }
}
