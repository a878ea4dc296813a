using System;

/// <summary>
/// Thrown when a generation step cannot place what it needs; DungeonBuilder catches it and builds
/// the dungeon again.
/// </summary>
public class DungeonGeneratorException : Exception
{
    public DungeonGeneratorException() : base("Dungeon generation failed")
    {
    }
}
