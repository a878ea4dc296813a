/*
 * Opens a loot container beside the player. The constructor finds the prop's "PropAnimator"
 * animator and its LootObjectScript. The coroutine acts only if the container is revealed and the
 * player is within 1.1 units. It plays the prop's open animation and sound. A skill or quest item
 * in the first slot goes straight to the inventory. Otherwise, the first opening spawns a treasure
 * effect, and the loot window opens when no inventory, map or pause screen is showing.
 */
using System.Collections;
using UnityEngine;

public class OpenLootAction : BaseAction
{
    private LootObjectScript script;
    private Animator animator;
    private Loot loot;
    
    public OpenLootAction(Character source, BaseEntity target = null, params object[] actionParameters) : 
        base(source, target, actionParameters)
    {
        // actionParameters[0] must be a Loot; any other value becomes null through `as`, and the
        // next line then throws.
        loot = actionParameters[0] as Loot;
        Animator[] animators = loot.gameObject.GetComponentsInChildren<Animator>();
        // The first animator whose controller is named "PropAnimator" is kept; if none matches,
        // animator stays null and no animation is played.
        for (int i = 0; i < animators.Length; i++)
        {
            if (animators[i].runtimeAnimatorController.name == "PropAnimator")
            {
                animator = animators[i];
                break;
            }
        }
        script = loot.gameObject.GetComponentInChildren<LootObjectScript>();
    }

    public override System.Collections.IEnumerator Coroutine()
    {

        // The distance is measured from Global.player, not from sourceCharacter. A value of 1.0
        // passes the 1.1 limit below, while about 1.414 does not.
        distance = Vector3.Distance(Global.player.gameObject.transform.position, loot.gameObject.transform.position);
        // The facing is changed before the range check, so the character turns toward the
        // container even when nothing opens.
        sourceCharacter.faceDirection = MathHelper.GetDirectionEnum(sourceCharacter.gameObject.transform.position, script.gameObject.transform.position, 1);

        if (script.interactableEntity.isRevealed && distance <= 1.1f)
        {
            // The animation state name is the prop name plus "Open", for example Props.Chest gives
            // "ChestOpen".
            if (animator != null)
                animator.Play(loot.propEnum.ToString() + "Open");
            // Each listed prop plays its own sound, and the Anvil also stops its highlighter
            // flashing. Props that are not listed play no sound.
            switch (loot.propEnum)
            {
                case Props.Barrel:
                    Global.uiSound.PlayOpenChestSound();
                    break;
                case Props.WeaponRack:
                    Global.uiSound.PlayOpenArmorySound();
                    break;
                case Props.ArmorRack:
                    Global.uiSound.PlayOpenArmorySound();
                    break;
                case Props.Chest:
                    Global.uiSound.PlayOpenChestSound();
                    break;
                case Props.Urn:
                    Global.uiSound.PlayOpenChestSound();
                    break;
                case Props.SkillShrine:
                    Global.uiSound.PlayOpenSkillShrineSound();
                    break;
                case Props.Anvil:
                    Global.uiSound.PlayAnvilHitSound();
                    loot.gameObject.GetComponentInChildren<HighlightingSystem.Highlighter>().FlashingOff();
                    break;
                default:
                    break;
            }

            script.chestIsOpenning = true;


            if (!script.chestOpened)
            {
                // On the first opening, a SkillItem or QuestItem in slot 0 is added to the
                // inventory directly. The container is then emptied and marked opened and empty,
                // and the action ends with no effect or window. The items list must not be empty
                // at this point.
                if (script.items[0] is SkillItem || script.items[0] is QuestItem)
                {
                    sourceCharacter.AddItemToInventory(script.items[0], true);
                    script.items.Clear();
                    script.chestIsOpenning = false;
                    script.chestOpened = true;
                    script.chestIsEmpty = true;
                    status = ActionStatus.Finished;
                    yield break;
                }

                // The treasure effect is spawned 0.5 units above the loot's chestItem, and the
                // half-second pause lets it play before the window opens.
                GameObject emitterItem = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/ActionSkills/TreasureEmitter") as GameObject);
                emitterItem.transform.position = loot.chestItem.transform.position + new Vector3(0, 0.5f, 0);
                script.chestOpened = true;
                yield return new WaitForSeconds(0.5f);
            }
            else
            {
                // Reopening a container that is already open gives the player one movement point
                // back.
                Global.player.distanceLeft++;
            }

            // The loot window opens only if items remain, the first one is not a SkillItem, and
            // none of the inventory, map or pause screens is active.
            if (script.items.Count > 0 && !(script.items[0] is SkillItem) && !Inventory.inst.gameObject.activeSelf && !DungeonMap.inst.gameObject.activeSelf && !PauseMenu.inst.gameObject.activeSelf)
            {
                LootContainer.inst.OpenWindow(script.items);
            }

            script.chestIsOpenning = false;

            yield return new WaitForSeconds(0.5f);
             status = ActionStatus.Finished;
        }
        else 
        {             
            // A container that is unrevealed or out of range finishes the action at once.
            status = ActionStatus.Finished;
        }
    }

    public override void ActionLog()
    {
    }
}
