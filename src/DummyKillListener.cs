using UnityEngine;

/// <summary>
/// Meets IKillListener but does nothing with kills.
/// </summary>
public class DummyKillListener : IKillListener {

    public DummyKillListener() {
    }

    /// <summary>
    /// Empty kill event
    /// </summary>
    public void Kill(Character player, Character mob) {
    }

}
