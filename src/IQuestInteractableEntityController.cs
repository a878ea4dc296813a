/*
 * Controller contract for a quest entity: set up with its entity, updated, and given damage data
 * or arbitrary objects.
 */
using UnityEngine;

public interface IQuestInteractableEntityController
{
    void SetUp(QuestInteractableEntity entity);
    void EntityUpdate();
    void AddDamage(DamageData data);
    void AddObject(object obj);
}
