/*
 * Summons an imp onto an empty floor tile, using the same tile resolution, mana refund and summon
 * steps as the demon action, with extra checks for a missing source or parameter array. The imp
 * joins combat after a one-second rise. The upgraded look is used for gold skills or when the
 * caster's behavior is WizardOfGemsBoss.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SummonImpAction : SingleTargetSkillAction
{
    private BaseEntity tile;

    private int duration;

    private int statsIncrease;

    private bool allowDoubleEffect;

    /// <summary>
    /// Held as a BaseEntity, so StopAct is called only when the source is a Character.
    /// </summary>
    private BaseEntity master;

    private int index;

    private int count;

    public SummonImpAction(Character source, BaseEntity target = null, params object[] actionParameters) : base(source, target, actionParameters)
    {
        master = source;

        SimpleDoor door = target as SimpleDoor;

        // Anything other than a character or a door counts as the tile; a door leads to the floor
        // beneath it only when doorState is true.
        if (!(target is Character) && !(target is SimpleDoor))
        {
            tile = target;
        }
        else if (target is SimpleDoor && door != null && door.doorState)
        {
            // Layer-masked search of radius 1 around the door for the floor sharing its exact x
            // and z.
            Collider[] hitColliders = Physics.OverlapSphere(target.position, 1, 4352);

            for (int i = 0; i < hitColliders.Length; i++)
            {
                FloorScript floorTile = hitColliders[i].GetComponentInChildren<FloorScript>();

                if (floorTile.transform.position.x == target.position.x)
                {
                    if (floorTile.transform.position.z == target.position.z)
                    {
                        tile = floorTile.entity;
                        break;
                    }
                }
            }
        }
    }

    public override IEnumerator Coroutine()
    {
        // Uses actionParameters[2] as the charge count when the skill's maxLevel flag is set,
        // otherwise actionParameters[1].
        int index = currentSkill != null ? (currentSkill.maxLevel ? 2 : 1) : 1;

        // With actionParameters null or empty, only a missing tile triggers the refund, and the
        // summon check below then fails, cancelling the action.
        if (tile == null || 
            actionParameters != null && actionParameters.Length > 0 && (int)actionParameters[index] == 0)
        {
            if (sourceCharacter != null)
            {
               sourceCharacter.mana.current += currentSkill.manaCost;
            }

            if (tile == null)
            {
                List<CombatLogText> log = new List<CombatLogText>();

                log.Add(new CombatLogText(string.Format(I2.Loc.ScriptLocalization.Get("IsUsableOnEmptyTile"),
                    new CombatLogText(I2.Loc.ScriptLocalization.Get(currentSkill.name), CombatLog.inst.skillNameColor))));

                CombatLog.inst.AddText(log);
                CombatLog.inst.AddFloatingText(log);

                yield return new WaitForSeconds(1f);
            }
        }
        
        // Every condition must hold: a tile, nothing on it, parameters present and a positive
        // charge.
        if (tile != null &&
            tile.gameObject.transform.GetComponentInChildren<EntityId>().entityAbove == null &&
            actionParameters != null && actionParameters.Length > 0 &&
            (int)actionParameters[index] > 0)
        {
            Global.characterSound.PlaySummonImpSound();

            EntityId entityId = tile.gameObject.transform.GetComponentInChildren<EntityId>();

            Character character = Character.Factory.Build(CharactersEnums.Imp, null, false);
            character.name = "Summoned Imp";

            character.ID = DungeonBuilder.characterID;

            character.gameObject.transform.position = tile.gameObject.transform.position;

            // Inverts the tile's current collision state, taking the free tile for the imp.
            PathController.ChangeCollisionMapTileState(new CollisionElement[] { new CollisionElement(character.location, !PathController.GetColisionMapState(character.location,character.gridSize), character.gridSize) });

            entityId.room.AddCharacterToRoom(character);

            character.behavior = new SummonBehaviour(sourceCharacter, character, duration, false, null);
            character.behavior.character = character;
            character.entityType = DynamicEntityType.PC;
            // Starts the chip 0.7 below rest; the tween below raises it to 0 over one second.
            character.chip.transform.localPosition = new Vector3(0,-0.7f,0);

            StatCalculation(sourceCharacter, character);

            MeshRenderer[] meshes = character.gameObject.transform.GetComponentsInChildren<MeshRenderer>();

            if (currentSkill.isGoldSkill || sourceCharacter.behavior is WizardOfGemsBoss)
            {
                character.name = "Cursed Summoned Imp";
                Mesh mesh = Resources.Load<Mesh>("Prefabs/Other/UpgradedSummonedImp");
                Material material = Resources.Load<Material>("Prefabs/Other/UpgradedSummonedImp");

                MeshFilter[] meshFilter = character.gameObject.transform.GetComponentsInChildren<MeshFilter>();

                // Index 1 picks the second mesh filter and renderer found under the character, so
                // the upgraded part must be the second of each.
                meshFilter[1].mesh = mesh;
                meshes[1].material = material;

                MeshCollider colliders = character.gameObject.transform.GetComponentInChildren<MeshCollider>();

                colliders.sharedMesh = mesh;
            }

            for (int i = 0; i < meshes.Length; i++)
            {
                meshes[i].enabled = true;
            }

            GameObject effect = GameObject.Instantiate(ResourceManager.GetObject<GameObject>("CFX2_SummonImp")) as GameObject;

            effect.transform.position = tile.gameObject.transform.position;

            effect.transform.parent = tile.gameObject.transform;

            Global.dungeonController.characters.Add(character);

            LeanTween.moveLocalY(character.chip.gameObject, 0, 1);

            yield return new WaitForSeconds(1);

            // Set only after the wait, once the rise animation has ended.
            character.inCombat = true;

            character.isRevealed = true;

            // A charge is spent only when the array has at least two entries; with one entry the
            // count is left as is.
            if (actionParameters != null && actionParameters.Length > 1)
            {
                actionParameters[index] = (int)actionParameters[index] - 1;
            }

            if (master is Character)
            {
                (master as Character).StopAct();
            }

            if (sourceCharacter is Monster)
            {
                Monstropedia.inst.AccumulateDungeonMonsterDataCombat(damageData, sourceCharacter, true);
            }


            status = ActionStatus.Finished;

        }
        else
        {
            status = ActionStatus.Cancelled;
        }
    }

    public override void ActionLog()
    {
        CombatLog.inst.AddText(TargetlessSkillLog());
    }
}
