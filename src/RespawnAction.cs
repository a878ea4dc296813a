/// <summary>
/// Teleports the caster to a random free floor tile in its room and restores full health and mana.
/// While the action runs, input is blocked, the nameplate is hidden, desumoning is set and the
/// caster's collision tile is freed. The chip sinks 2 units over 1 s, the body jumps to the chosen
/// tile, and the chip rises back over 1 s. Only then are collision reclaimed, health, mana and UI
/// restored, the log written and status set to Finished. Monster casters also record a Respawn
/// entry in Monstropedia. The coroutine returns after 1 s, before the second tween ends, so status
/// signals completion, not the coroutine ending.
/// </summary>
public class RespawnAction : BaseAction
{
    private UnityEngine.Vector3 skillTile;
    private System.Collections.Generic.List<NoninteractableEntity> roomTiles = new System.Collections.Generic.List<NoninteractableEntity>();

    public RespawnAction(Character source, BaseEntity target = null, params object[] actionParameters)
        : base(source, target, actionParameters)
    {

    }

    public override System.Collections.IEnumerator Coroutine()
    {
         
        InputBlocker.inst.blockEnable = true;
        sourceCharacter.nameplateController.SetNameplateState(false);
        sourceCharacter.desumoning = true;
        // Frees the tile being left so other movement is not blocked by it during the teleport.
        PathController.ChangeCollisionMapTileState(new CollisionElement(sourceCharacter.location, false, sourceCharacter.gridSize));



        UnityEngine.GameObject effect = UnityEngine.Object.Instantiate(ResourceManager.GetObject<UnityEngine.GameObject>("CFX2_Soul"));
        effect.transform.position = sourceCharacter.gameObject.transform.position;
        effect.transform.parent = sourceCharacter.gameObject.transform;

        // skillTile must be chosen before the tweens start, because both completion callbacks read
        // it.
        CreateZoneForSkill(sourceCharacter);

        // Sinks the chip 2 units below the destination height so the jump happens out of view.
        LeanTween.moveLocalY(sourceCharacter.chip.gameObject, skillTile.y - 2, 1).onComplete = () => {
            sourceCharacter.gameObject.transform.position = new UnityEngine.Vector3(skillTile.x, sourceCharacter.gameObject.transform.position.y,skillTile.z);


            // Reassigns the captured effect variable; the first effect stays parented to the
            // character.
            effect = UnityEngine.Object.Instantiate(ResourceManager.GetObject<UnityEngine.GameObject>("CFX2_Soul"));
            effect.transform.position = skillTile;
            effect.transform.parent = sourceCharacter.gameObject.transform;

            LeanTween.moveLocalY(sourceCharacter.chip.gameObject, skillTile.y, 1).onComplete = () => {
                // location now reflects the new tile, so this marks the destination as occupied.
                PathController.ChangeCollisionMapTileState(new CollisionElement(sourceCharacter.location, true, sourceCharacter.gridSize));
                sourceCharacter.StopAct();
                sourceCharacter.health.current = sourceCharacter.health.max;
                sourceCharacter.mana.current = sourceCharacter.mana.max;
                sourceCharacter.nameplateController.SetNameplateState(true);         
                InputBlocker.inst.blockEnable = false;
                DamageLog(sourceCharacter);
                status = ActionStatus.Finished;
                sourceCharacter.desumoning = false;
            };
        };

        if (sourceCharacter is Monster)
        {
            // A synthetic damage record carrying a Teleport buff with an initial duration of 0, so
            // the monster data tracker can record the respawn as a combat event.
            DamageData respawnDamageData = new DamageData(ElementType.Air, "Respawn", true, false, false, false);
            respawnDamageData.sourceCharacter = sourceCharacter;
            respawnDamageData.skill = new BaseSkill();

            respawnDamageData.skill.enemyEffects = new System.Collections.Generic.List<BuffEffect>();
            respawnDamageData.skill.enemyEffects.Add(new BuffEffect("Respawn", 0f, BuffEffectType.Teleport, ElementType.Nature, BuffEffectSource.Skill, string.Empty, 0, true, false, null, null, null));
            respawnDamageData.skill.enemyEffects[respawnDamageData.skill.enemyEffects.Count - 1].intitialDuration = 0;
            respawnDamageData.skill.name = respawnDamageData.skillName;
            respawnDamageData.skill.iconName = "Respawn";
            Monstropedia.inst.AccumulateDungeonMonsterDataCombat(respawnDamageData, sourceCharacter, true);
        }
        yield return new UnityEngine.WaitForSeconds(1f);
    }

    private void CreateZoneForSkill(Character player)
    {
        // A candidate is a Floor or DrainFloor entity whose x,z position, at y 0, has a collision
        // state of false. roomTiles is never cleared, so this is meant to run once per action.
        for (int i = 0; i < player.room.noninteractableEnties.Count; i++)
        {
            if (player.room.noninteractableEnties[i].type.EqualsOne(NonInteractableEntityType.Floor, NonInteractableEntityType.DrainFloor))

            {
                if (!PathController.GetColisionMapState(new UnityEngine.Vector3(player.room.noninteractableEnties[i].gameObject.transform.position.x, 0f, player.room.noninteractableEnties[i].gameObject.transform.position.z)))
                {
                    roomTiles.Add(player.room.noninteractableEnties[i]);
                }
            }
        }
        // The integer overload of Random.Range excludes its maximum, so the index stays within
        // roomTiles.
        int randomIndex = UnityEngine.Random.Range(0, roomTiles.Count);
        skillTile = roomTiles[randomIndex].gameObject.transform.position;
    }
    private void DamageLog(Character selectedCharacter)
    {
        System.Collections.Generic.List<CombatLogText> textList = new System.Collections.Generic.List<CombatLogText>();
        string caster = I2.Loc.ScriptLocalization.Get("you");
        string text = I2.Loc.ScriptLocalization.Get("Use of skill without direct target");


        // The arguments are the caster (a capitalized "you" for the player, otherwise the
        // localized name), the verb "use" or "uses", and the colored skill name.
        text = string.Format(text,
            sourceCharacter == Global.player ? caster.UppercaseFirst().SetColor(CombatLog.inst.casterColor) : I2.Loc.ScriptLocalization.Get(sourceCharacter.name).SetColor(CombatLog.inst.casterColor),
            sourceCharacter == Global.player ? I2.Loc.ScriptLocalization.Get("use") : I2.Loc.ScriptLocalization.Get("uses"),
            I2.Loc.ScriptLocalization.Get("Respawn").SetColor(CombatLog.inst.skillNameColor));
        textList.Add(new CombatLogText(text));
        CombatLog.inst.AddText(textList);
    }
    public override void ActionLog()
    {
        // The log line is written by DamageLog when the respawn completes.
        return;
    }
}
