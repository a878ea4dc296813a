/*
 * Summons a minion on an empty floor tile, choosing its kind from the caster's name and giving it
 * the caster's entity type. The constructor resolves the tile as the other summon actions do.
 * Coroutine refunds mana when there is no tile or no charge. Otherwise it builds and registers the
 * minion, spends one charge from actionParameters[1] and writes its own combat log line, which is
 * why ActionLog is empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SummonMinionsAction : BaseAction
{
    private BaseEntity tile;

    private int duration;

    private int statsIncrease;

    private bool allowDoubleEffect;

    private Character master;

    private int index;

    public SummonMinionsAction(Character source = null, BaseEntity target = null, params object[] actionParameters) : base(source, target, actionParameters)
    {
        master = source;

        SimpleDoor door = target as SimpleDoor;

        if (!(target is Character) && !(target is SimpleDoor))
        {
            tile = target;
        }
        else if (target is SimpleDoor && door.doorState && door != null)
        {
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

        // The refund reads the mana cost from damageData.skill, and the charge count always sits
        // at actionParameters[1].
        if (tile == null || (int)actionParameters[1] == 0)
        {
            sourceCharacter.mana.current += damageData.skill.manaCost;
        }

        if (tile != null &&
            tile.gameObject.transform.GetComponentInChildren<EntityId>().entityAbove == null &&
            (int)actionParameters[1] > 0)
        {
            Global.characterSound.PlaywanderingEyeSummonSound();

            EntityId entityId = tile.gameObject.transform.GetComponentInChildren<EntityId>();

            Character character;

            // Checked in order, so a name containing both Dirt and Necromancer gets the dirt
            // minion; any other caster gets the wandering eye minion.
            if (sourceCharacter.name.Contains("Dirt"))
            {
                character = Character.Factory.Build(CharactersEnums.DirtMonstersSummonedMinion, null, false);
            }
            else if (sourceCharacter.name.Contains("Necromancer"))
            {
               character = Character.Factory.Build(CharactersEnums.NecromancersSummonedMinion, null, false);
            }
            else
            {
                character = Character.Factory.Build(CharactersEnums.WanderingEyesSummonedMinion, null, false);
            }

            character.ID = DungeonBuilder.characterID;

            character.gameObject.transform.position = tile.gameObject.transform.position;

            // Inverts the tile's collision state so the minion's tile reads as occupied.
            PathController.ChangeCollisionMapTileState(new CollisionElement[] { new CollisionElement(character.location, !PathController.GetColisionMapState(character.location, character.gridSize), character.gridSize) });

            entityId.room.AddCharacterToRoom(character);

            character.behavior = new SummonBehaviour(sourceCharacter, character, duration, false, null);
            character.behavior.character = character;
            // Copies the caster's entity type, whereas the demon and imp actions set PC.
            character.entityType = sourceCharacter.entityType;
            // The chip starts 0.7 below rest and rises to 0 over the one-second tween.
            character.chip.transform.localPosition = new Vector3(0, -0.7f, 0);

            MeshRenderer[] meshes = character.gameObject.transform.GetComponentsInChildren<MeshRenderer>();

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

            character.isRevealed = true;

            // Spends one charge; a later cast with zero charges takes the refund path.
            actionParameters[1] = (int)actionParameters[1] - 1;

            List<CombatLogText> text = new List<CombatLogText>();

            //Translation
            string format = I2.Loc.ScriptLocalization.Get("Use of skill without direct target");
            // The player's line uses the capitalised localized "you" with "use"; any other caster
            // uses its localized name with "uses".
            string you = I2.Loc.ScriptLocalization.Get("you");
            string who = sourceCharacter == Global.player ? you.UppercaseFirst() : I2.Loc.ScriptLocalization.Get(sourceCharacter.name);
            string verb = string.Empty;
            verb = sourceCharacter == Global.player ? I2.Loc.ScriptLocalization.Get("use") : I2.Loc.ScriptLocalization.Get("uses");
            string skillName = I2.Loc.ScriptLocalization.Get(currentSkill.name);

            // Fills the localized template with the coloured caster, the verb and the coloured
            // skill name, in that order.
            format = string.Format(format, who.SetColor(CombatLog.inst.casterColor, false), verb, skillName.SetColor(CombatLog.inst.skillNameColor, false));

            text.Add(new CombatLogText(format));

            if (sourceCharacter is Monster)
            {
                Monstropedia.inst.AccumulateDungeonMonsterDataCombat(damageData, sourceCharacter, true);
            }

            CombatLog.inst.AddText(text);

            master.StopAct();

            status = ActionStatus.Finished;

        }
        else
        {
            // A failed summon also ends as Finished rather than Cancelled.
            status = ActionStatus.Finished;
        }
    }

    /// <summary>
    /// Left empty because the coroutine writes the log line itself after a successful summon.
    /// </summary>
    public override void ActionLog()
    {
    }
}
