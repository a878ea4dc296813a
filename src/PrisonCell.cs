using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class that can save up to 4 prisoners.
/// </summary>
public class PrisonCell
{
    /// <summary>
    /// Both lists start null and must be assigned before use.
    /// </summary>
    public List<CharactersEnums> capturedPlayers;
    public List<Vector2> validPrisonerCoordinates;
}
