/*
 * Summons a demon onto an empty floor tile for the caster. The constructor turns the chosen target
 * into a tile, either the target itself or the floor under a door whose doorState is true.
 * Coroutine then refunds mana and logs when there is no tile. Otherwise it builds the demon,
 * registers it with the collision map, the room and the dungeon character list, animates it
 * rising, and spends one charge from actionParameters.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SummonDemonAction : SingleTargetSkillAction
{
    /// <summary>
    /// Floor entity to summon on; stays null when the target is a character or a door whose
    /// doorState is false.
    /// </summary>
    private BaseEntity tile;

    private int duration;

    private int statsIncrease;

    private bool allowDoubleEffect;

    private Character master;

    private int index;

    public SummonDemonAction(Character source = null, BaseEntity target = null, params object[] actionParameters) : base(source, target, actionParameters)
    {
        master = source;

        SimpleDoor door = target as SimpleDoor;

        // Anything that is neither a character nor a door is taken to be the tile itself.
        if (!(target is Character) && !(target is SimpleDoor))
        {
            tile = target;
        }
        else if (target is SimpleDoor && door.doorState && door != null)
        {
            // Searches near the door for the floor whose x and z match the door's exactly; the
            // exact float comparison relies on both sitting on the same grid point.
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
        // Charges are read from actionParameters[2] for a gold skill and actionParameters[1]
        // otherwise; this local hides the index field.
        int index = currentSkill != null ? (currentSkill.isGoldSkill ? 2 : 1) : 1;

        // Mana is returned when there is no tile or no charge left; an occupied tile with charges
        // fails the check below and is cancelled without this refund.
        if (tile == null || (int)actionParameters[index] == 0)
        {
            sourceCharacter.mana.current += currentSkill.manaCost;

            if(tile == null)
            {
                List<CombatLogText> log = new List<CombatLogText>();

                log.Add(new CombatLogText(string.Format(I2.Loc.ScriptLocalization.Get("IsUsableOnEmptyTile"),
                    new CombatLogText(I2.Loc.ScriptLocalization.Get(currentSkill.name), CombatLog.inst.skillNameColor))));

                CombatLog.inst.AddText(log);
                CombatLog.inst.AddFloatingText(log);

                yield return new WaitForSeconds(1f);
            }
        }

        // The summon needs a tile, nothing standing on it and at least one charge.
        if (tile != null &&
            tile.gameObject.transform.GetComponentInChildren<EntityId>().entityAbove == null &&
            (int)actionParameters[index] > 0)
        {
            Global.characterSound.PlayMeteoriteSound();

            EntityId entityId = tile.gameObject.transform.GetComponentInChildren<EntityId>();

            Character character = Character.Factory.Build(CharactersEnums.Demon, null, false);
            character.name = "Summoned Demon";

            character.ID = DungeonBuilder.characterID;

            character.gameObject.transform.position = tile.gameObject.transform.position;

            // Sets the collision state to the opposite of its current value, marking the free tile
            // as taken by the demon.
            PathController.ChangeCollisionMapTileState(new CollisionElement[] { new CollisionElement(character.location, !PathController.GetColisionMapState(character.location,character.gridSize), character.gridSize) });

            entityId.room.AddCharacterToRoom(character);

            character.behavior = new SummonBehaviour(sourceCharacter, character, duration, false, null);
            character.behavior.character = character;
            character.entityType = DynamicEntityType.PC;
            // The chip starts 0.7 below its rest position and is tweened back to 0 over one
            // second, so the demon appears to rise out of the floor.
            character.chip.transform.localPosition = new Vector3(0, -0.7f, 0);

            StatCalculation(sourceCharacter, character);

            MeshRenderer[] meshes = character.gameObject.transform.GetComponentsInChildren<MeshRenderer>();

            if(currentSkill.isGoldSkill)
            {
                character.name = "Cursed Summoned Demon";
                Mesh mesh = Resources.Load<Mesh>("Prefabs/Other/UpgradedSummonedDemon");
                Material material = Resources.Load<Material>("Prefabs/Other/UpgradedSummonedDemon");

                MeshFilter[] meshFilter = character.gameObject.transform.GetComponentsInChildren<MeshFilter>();

                // The gold variant swaps the second mesh filter, the second renderer and the mesh
                // collider to the upgraded model, so the prefab needs at least two filters and
                // renderers.
                meshFilter[1].mesh = mesh;
                meshes[1].material = material;

                MeshCollider colliders = character.gameObject.transform.GetComponentInChildren<MeshCollider>();

                colliders.sharedMesh = mesh;
            }

            for (int i = 0; i < meshes.Length; i++)
            {
                meshes[i].enabled = true;
            }

            GameObject effect = GameObject.Instantiate(ResourceManager.GetObject<GameObject>("CFX3_SummonDemon")) as GameObject;

            effect.transform.position = tile.gameObject.transform.position;

            effect.transform.parent = tile.gameObject.transform;

            Global.dungeonController.characters.Add(character);

            LeanTween.moveLocalY(character.chip.gameObject, 0, 1);

            // Waits for the rise and the effect before revealing the demon and spending a charge.
            yield return new WaitForSeconds(2);

            character.isRevealed = true;

            actionParameters[index] = (int)actionParameters[index] - 1;

            if(sourceCharacter is Monster)
            {
                Monstropedia.inst.AccumulateDungeonMonsterDataCombat(damageData, sourceCharacter, true);
            }

            master.StopAct();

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
