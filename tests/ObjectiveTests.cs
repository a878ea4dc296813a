using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// A level's objective (Global.dungeonEvent): each condition type generated with its rooms and props, updated each turn
/// and on each quest item, taken to Complete by its rule; then GiveReward opens the exit.
/// </summary>
public class ObjectiveTests : DungeonTest
{
    static BaseCondition Condition => Global.dungeonEvent.currentCondition;

    /// <summary>A monster's death as the turn loop gives it when its health runs out.</summary>
    void Kill(Character c)
    {
        c.health.current = 0;
        var dying = new DyingAction(c);
        c.AddAction(dying);
        dying.Execute();
        Run(2f, () => !Global.dungeonController.characters.Contains(c));
    }

    static Player Hero => Global.player;

    /// <summary>The hero set down on the free tile nearest the entity in its revealed room (props or monsters may stand on each side of it), as a walk through the doors leaves him.</summary>
    static void Beside(InteractableEntity e)
    {
        var room = Global.dungeonController.rooms.Single(r => r.interactableEntities.Contains(e));
        room.roomRevealed = true;
        var to = room.floors.Keys.Where(k => !PathController.GetColisionMapState(k)).OrderBy(k => Vector2.Distance(k, e.location)).First();
        PathController.ChangeCollisionMapTileState(new CollisionElement(Hero.location, false, 1));
        Hero.gameObject.transform.position = new Vector3(-to.x, 0, to.y);
        PathController.ChangeCollisionMapTileState(new CollisionElement(to, true, 1));
        room.AddCharacterToRoom(Hero);
    }

    static DungeonEnteranceDoor Exit => Object.FindObjectsOfType<DungeonEnteranceDoor>().Single(d => !d.enteranceRoom);

    /// <summary>The next turn: in combat the hero ends his turn with the key, as the player does.</summary>
    void NextTurn()
    {
        int turn = Global.turnCounter;
        Run(30f, () =>
        {
            if (Global.dungeonController.currentCharacter == Hero && Hero.currentAction == null && !InputBlocker.inst.blockEnable) Input.PressKey(KeyCode.Space);
            return Global.turnCounter > turn;
        });
    }

    /// <summary>At the next turn the event reached Complete and GiveReward opened the exit.</summary>
    void AssertCompleteAndExitOpen()
    {
        NextTurn();
        Assert.Equal(EventStatus.Complete, Global.dungeonEvent.status);
        Assert.True(Global.levelComplete);
        Assert.Equal(EntityState.IsInteractable, Exit.GetComponent<EntityId>().state);
        Assert.Empty(DungeonErrors());
    }

    [Fact]
    public void DefeatingAllEnemiesCompletesTheLevelAndOpensTheExit()
    {
        Enter(2, ConditionType.DefeatAllEnemies);
        var monsters = Monsters;
        Assert.Equal(monsters.Length, Condition.totalCount);
        foreach (var m in monsters.Skip(1)) Kill(m);
        NextTurn();
        // each turn the count is taken again
        Assert.Equal(1, Condition.currentCount);
        Assert.Equal(EventStatus.InProgress, Global.dungeonEvent.status);
        Kill(monsters[0]);
        AssertCompleteAndExitOpen();
    }

    [Fact]
    public void PullingEveryLeverCompletesTheLevel()
    {
        Enter(2, ConditionType.ActivateLever);
        var levers = Object.FindObjectsOfType<LeverHandler>();
        Assert.InRange(levers.Length, 3, 5);
        Assert.Equal(levers.Length, Condition.totalCount);
        foreach (var lever in levers)
        {
            var entity = Global.dungeonController.rooms.SelectMany(r => r.interactableEntities).OfType<QuestInteractableEntity>().Single(q => q.controller == lever);
            Assert.False(entity.isHitable);
            Beside(entity);
            lever.OnMouseDown();
            Assert.IsType<UseQuestItem>(Hero.GetAllActions().Last());
            Run(5f, () => lever.isActivated && Hero.currentAction == null);
            Assert.True(lever.isActivated);
        }
        AssertCompleteAndExitOpen();
        Assert.Equal(levers.Length, Condition.currentCount);
    }

    [Fact]
    public void BreakingEveryGemCrystalCompletesTheLevel()
    {
        Enter(3, ConditionType.DestroyGemCrystals);
        var crystals = Object.FindObjectsOfType<CrystalHandler>();
        Assert.InRange(crystals.Length, 3, 5);
        Assert.Equal(crystals.Length, Condition.totalCount);
        int monsters = Monsters.Length;
        foreach (var crystal in crystals)
        {
            Assert.True(crystal.entity.isHitable);
            Beside(crystal.entity);
            // each of the hero's hits, as BaseAttackAction gives it to a quest entity, takes one point and calls a monster
            for (int hits = crystal.health.max; hits > 0; hits--)
                crystal.entity.controller.AddDamage(Hero.autoAttack.GetDamage(WeaponDamageType.Melee));
            Assert.Equal(0, crystal.health.current);
            Assert.False(crystal.entity.isHitable);
            Run(2f);
        }
        Assert.True(Monsters.Length > monsters);
        AssertCompleteAndExitOpen();
        Assert.Equal(crystals.Length, Condition.currentCount);
    }

    [Fact]
    public void TakingEveryKeyFragmentFromItsCarrierCompletesTheLevel()
    {
        Enter(4, ConditionType.ObtainKey);
        var carriers = Monsters.Where(m => m.questItems.Count > 0).ToArray();
        Assert.Equal(System.Math.Min(3, Monsters.Length), carriers.Length);
        Assert.Equal(carriers.Length, Condition.totalCount);
        // a carrier's death hands its fragment to the hero
        foreach (var m in carriers) Kill(m);
        Assert.Equal(carriers.Length, Hero.questItems.OfType<QuestKeyFragment>().Count());
        AssertCompleteAndExitOpen();
        Assert.Equal(carriers.Length, Condition.currentCount);
    }

    [Fact]
    public void TheSwordPiecesOpenTheAnvilAndForgingTheSwordCompletesTheLevel()
    {
        Enter(5, ConditionType.ForgeWeapon);
        Assert.IsType<CollectBrokenSwordPeaces>(Condition);
        Assert.IsType<ForgeWeapon>(Global.dungeonEvent.conditions[1]);
        var anvil = Object.FindObjectsOfType<LootObjectScript>().Single(l => l.type == Props.Anvil);
        Assert.IsType<QuestSword>(anvil.items.Single());
        Assert.True(anvil.chestIsEmpty);
        var carriers = Monsters.Where(m => m.questItems.Count > 0).ToArray();
        Assert.InRange(carriers.Length, 1, 5);
        Assert.Equal(carriers.Length, Condition.totalCount);
        foreach (var m in carriers) Kill(m);
        Assert.Equal(carriers.Length, Hero.questItems.OfType<QuestBrokenWeapon>().Count());
        NextTurn();
        // the pieces are in: the anvil opens and forging is the objective
        Assert.IsType<ForgeWeapon>(Condition);
        Assert.False(anvil.chestIsEmpty);
        Beside(anvil.interactableEntity);
        anvil.OnMouseDown();
        Assert.IsType<OpenLootAction>(Hero.GetAllActions().Last());
        AssertCompleteAndExitOpen();
        // the forge took the sword and its pieces
        Assert.Empty(Hero.questItems);
    }

    [Fact]
    public void DefeatingTheBossInHisRoomCompletesTheLevel()
    {
        Enter(10, ConditionType.DefeatBoss);
        var boss = Global.dungeonController.characters.OfType<Boss>().Single();
        Assert.IsType<GiantMaulerBoss>(boss.behavior);
        Assert.True(boss.room.blueprint.isBossRoom);
        Assert.Equal(1, Condition.totalCount);
        // the other monsters do not count
        foreach (var m in Monsters.Where(m => m != boss)) Kill(m);
        NextTurn();
        Assert.Equal(EventStatus.InProgress, Global.dungeonEvent.status);
        Kill(boss);
        AssertCompleteAndExitOpen();
        Assert.Equal(1, Hero.bossDefeated);
    }

    [Fact]
    public void OpeningThePrisonFreesThePrisonersWhoFollowTheHeroOutAndCompletesTheLevel()
    {
        Enter(6, ConditionType.RescueNPC);
        var prisoners = Global.dungeonController.characters.Where(c => c.behavior is PrisonerBehavior).ToArray();
        Assert.NotEmpty(prisoners);
        Assert.Equal(prisoners.Length, Condition.totalCount);
        Assert.All(prisoners, p => Assert.Contains(CharacterStatus.Captured, p.characterStatus));
        // the exit room cleared first: a freed prisoner is only set down where he cuts no way between its doors, and a
        // monster standing in a doorway leaves no such tile
        foreach (var monster in Exit.room.characters.OfType<Monster>().ToList()) Kill(monster);
        var door = prisoners[0].room.interactableEntities.OfType<SimpleDoor>().Single(d => d.entityType == InteractableEntityType.PrisonDoor);
        Beside(door);
        door.gameObject.GetComponentInChildren<PrisonDoorScript>().OnMouseDown();
        Run(10f, () => door.doorState);
        Assert.All(prisoners, p => Assert.Same(Hero, ((PrisonerBehavior)p.behavior).liberator));
        // on its turn each freed prisoner is released and walks out to the exit room
        var exit = Exit.room;
        Run(20f, () => prisoners.All(p => p.room == exit && p.currentAction == null));
        Assert.All(prisoners, p => Assert.Same(exit, p.room));
        Assert.All(prisoners, p => Assert.DoesNotContain(CharacterStatus.Captured, p.characterStatus));
        AssertCompleteAndExitOpen();
    }
}
