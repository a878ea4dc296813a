/*
 * Drop chance is current luck divided by 1 plus a value that grows from 5 at player level 1 to
 * 1232 at level 100.
 */
using UnityEngine;

public class Luck : BaseStat {
    public Luck(int value) : base(value, value) { }
	public Luck() { }
    public float GetDropChance()
    {
        float x = 5 * Mathf.Pow((float)(246.4), ((Global.player.level - 1f) / 99));
        float da = 1f / ((1f + x) / current);
        return da;
    }
}
