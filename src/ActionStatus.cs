using UnityEngine;

/// <summary>
/// Values are implicit, 0 to 3; inserting a member shifts later ones. NotSet (4), added at the end,
/// is a queued action not executed yet: DungeonController executes an action only in that state.
/// </summary>
public enum ActionStatus { Initialized, InProgress, Cancelled, Finished, NotSet }
