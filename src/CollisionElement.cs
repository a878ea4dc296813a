using UnityEngine;

/// <summary>
/// Structure containing all informations. Coordinates, size, and state
/// if its in use are store in this structure
/// </summary>
public struct CollisionElement
{
    /// <summary>
    /// Coordinate of the element
    /// </summary>
    public Vector2 coordinate;

    /// <summary>
    /// State of the element, translates each travel by the character
    /// </summary>
    public bool state;

    /// <summary>
    /// Size of the element
    /// </summary>
    public int size;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="character">Character giving the coordinates and size of the element</param>
    /// <param name="state">State of the element: occupied or not</param>
    public CollisionElement(Character character, bool state)
    {
        this.coordinate = character.location;
        this.size = character.gridSize;
        this.state = state;
    }

    /// <summary>
    /// Keeps the coordinate as given; the Vector3 overload below converts it through
    /// MathHelper.TranslateVector instead.
    /// </summary>
    public CollisionElement(Vector2 coordinate, bool state, int size = 1)
    {
        this.coordinate = coordinate;
        this.state = state;
        this.size = size;
    }

    public CollisionElement(Vector3 coordinate, bool state, int size = 1)
    {
        this.coordinate = MathHelper.TranslateVector(coordinate);
        this.state = state;
        this.size = size;
    }

    /// <summary>
    /// Invert the state of the element
    /// </summary>
    public void ChangeState()
    {
        // Because this is a struct, calling this on a copy, such as an element read out of a list,
        // leaves the stored element unchanged.
        state = !state;
    }
}
