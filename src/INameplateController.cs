/*
 * Contract for a controller that sets up and refreshes nameplates for either a Character or a
 * QuestInteractableEntity, and toggles whether they show.
 */
using UnityEngine;

public interface INameplateController
{

	BaseEntity character {get;set;}
    
	void SetNameplate(Character character);
	void UpdateNameplate(Character character);
    void SetNameplate(QuestInteractableEntity character);
    void UpdateNameplate(QuestInteractableEntity character, float health, float mana, bool showNameplate);
    void SetNameplateState(bool value);

}
