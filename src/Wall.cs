using System.Collections.Generic;
using UnityEngine;

/// <summary>
///     Class that holds a list of wall coordinates and another list of gate coordinates.
/// </summary>
public class Wall
{
    public List<Vector2> wallCoordinates = new List<Vector2>();
    public List<Vector2> possibleDoorCoordinates = new List<Vector2>(); //gateCoordinates

}
