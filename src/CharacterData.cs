/*
 * Serializable value record pairing a character type with a grid position and a prisoner flag,
 * which defaults to false.
 */
using System;
using UnityEngine;

[Serializable]
public struct CharacterData
{
    public CharactersEnums characterEnum;
    public Vector2 arrayCoordinates;
    public bool isPrisoner;

    public CharacterData(CharactersEnums characterEnum, Vector2 arrayCoordinates, bool isPrisoner = false)
    {
        this.characterEnum = characterEnum;
        this.arrayCoordinates = arrayCoordinates;
        this.isPrisoner = isPrisoner;
    }
}
