/// <summary>
/// Lifecycle states of an event, with implicit values 0 to 3.
/// </summary>
public enum EventStatus
{
   Initialized, InProgress, Finished, Complete
}
