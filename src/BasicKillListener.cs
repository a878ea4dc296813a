/*
 * Forwards each kill event to the given MonsterKillCounter, raising the count for the slain mob;
 * the player argument is ignored.
 */
using UnityEngine;

public class BasicKillListener : IKillListener {
    private MonsterKillCounter counter;

    public BasicKillListener(MonsterKillCounter counter) {
        this.counter = counter;
    }

    /// <summary>
    /// Basic kill event
    /// </summary>
    public void Kill(Character player, Character mob) {
        counter.increaseKillCount(mob);
    }
}
