using UnityEngine;

/// <summary>
/// Values are implicit, 0 to 3; inserting a member shifts later ones.
/// </summary>
public enum ActionStatus { Initialized, InProgress, Cancelled, Finished }
