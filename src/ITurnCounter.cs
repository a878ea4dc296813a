/*
 * Contract with a single NextTurn call for anything that advances turns.
 */
using UnityEngine;

public interface ITurnCounter
{
    void NextTurn();
}
