using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Play in a generated level through the game's own classes: clicks on floors, monsters and doors as the engine gives
/// them, the turn loop of DungeonController running the queued actions, the End Turn key; then the damage rules.
/// </summary>
public class DungeonPlayTests : DungeonTest
{
    static Player Hero => Global.player;


    static bool Blocked(Vector2 at) => PathController.collisionMap[(int)at.x, (int)at.y];

    /// <summary>The free floor tile of the hero's room chosen by the key (the first by order).</summary>
    static Vector2 Tile(System.Func<Vector2, float> order) => Hero.room.floors.Keys.Where(k => !Blocked(k)).OrderBy(order).First();

    static GameObject FloorAt(Vector2 at) => Hero.room.floors[at].gameObject.GetComponentInChildren<FloorScript>().gameObject;

    /// <summary>A monster of the level placed on a tile of the hero's room, as a summon is placed; it neither dodges nor is dodged.</summary>
    static Monster Bring(Vector2 at)
    {
        var m = Place(Monsters[0], at);
        m.dodge.modifier = Hero.dodge.modifier = -100;
        return m;
    }

    [Fact]
    public void ClickingAFloorWalksTheHeroThereAStepAnAction()
    {
        EnterDungeon(2);
        var start = Hero.location;
        var target = Tile(k => -Vector2.Distance(k, start));

        Click(FloorAt(target));
        var steps = Enumerable.Range(0, Hero.GetActionCount).Select(Hero.GetAction).ToList();
        Assert.True(steps.Count >= Mathf.Abs(target.x - start.x) + Mathf.Abs(target.y - start.y));
        Assert.All(steps, s => Assert.IsType<MoveAction>(s));
        Assert.Equal(target, steps.Last().targetLocation);

        Run(10f, () => Hero.location == target && Hero.currentAction == null);
        Assert.Equal(target, Hero.location);
        // the collision map follows the hero
        Assert.True(Blocked(target));
        Assert.False(Blocked(start));
        Assert.Empty(DungeonErrors());
    }

    [Fact]
    public void EnteringAMonstersRangeStartsCombatAndSpaceEndsTheTurn()
    {
        EnterDungeon(2);
        var m = Bring(Tile(k => -Vector2.Distance(k, Hero.location)));
        var at = m.location;
        Run(2f);
        // out of combat only the hero acts
        Assert.False(Hero.inCombat);
        Assert.Equal(at, m.location);

        Click(FloorAt(Tile(k => Vector2.Distance(k, at))));
        Run(10f, () => Hero.inCombat);
        Assert.True(Hero.inCombat && m.inCombat);
        Assert.True(Vector2.Distance(Hero.location, at) > 1);   // the walk stopped where combat began

        UntilHerosTurn();
        int turn = Global.turnCounter;
        Input.PressKey(KeyCode.Space);
        Run(0.1f);
        Assert.NotSame(Hero, Global.dungeonController.currentCharacter);
        UntilHerosTurn();
        Assert.Equal(turn + 1, Global.turnCounter);
        Assert.Equal(Hero.maxDistance, Hero.distanceLeft);
        Assert.Empty(DungeonErrors());
    }

    [Fact]
    public void ClickingAMonsterHitsItAndItDiesForExperience()
    {
        EnterDungeon(2);
        var m = Bring(Tile(k => Mathf.Abs(Vector2.Distance(k, Hero.location) - 1)));
        UntilHerosTurn();
        int hp = m.health.current, xp = Hero.experience, gain = m.GetKillExperience();

        Click(m.gameObject.transform.FindDeepChildByTag("Model").gameObject);
        Assert.IsType<BasicAttackAction>(Hero.currentAction);
        Run(3f, () => Hero.currentAction == null || Hero.currentAction.GetStatus == ActionStatus.Finished);
        Assert.True(m.health.current < hp);
        Assert.Contains("damage to", Log);

        m.health.current = 1;
        UntilHerosTurn();
        Click(m.gameObject.transform.FindDeepChildByTag("Model").gameObject);
        Run(5f, () => !Global.dungeonController.characters.Contains(m));
        Assert.True(m.isDying);
        Assert.IsType<DyingAction>(m.currentAction);
        Assert.False(Global.dungeonController.characters.Contains(m));   // (xunit's DoesNotContain would compare characters by initiative)
        Assert.Equal(xp + gain, Hero.experience);
        Assert.Contains(" " + gain + " experience", Log);   // the kill's log line gives the figure
        Assert.Empty(DungeonErrors());
    }

    [Fact]
    public void AMonsterOnItsTurnWalksUpAndBites()
    {
        EnterDungeon(2);
        var m = Bring(Tile(k => Mathf.Abs(Vector2.Distance(k, Hero.location) - 2.5f)));
        Run(5f, () => m.inCombat);
        UntilHerosTurn();
        Assert.True(m.inCombat);
        int hp = Hero.health.current;

        EndTurn();
        Assert.Equal(1f, Vector2.Distance(m.location, Hero.location));
        Assert.True(Hero.health.current < hp);
        Assert.Contains("Rat", Log);
        Assert.Empty(DungeonErrors());
    }

    [Fact]
    public void ClickingADoorOpensItAndRevealsTheNextRoom()
    {
        // a door of his room to a room not yet revealed, by the tiles either side of it that the door found (a level
        // drawn without one, as now and then, is drawn again)
        SimpleDoor door = null;
        for (int tries = 0; door == null && tries < 5; tries++)
        {
            if (tries > 0) NewStart();
            EnterDungeon(2);
            door = Hero.room.interactableEntities.OfType<SimpleDoor>().FirstOrDefault(d => d.entityType != InteractableEntityType.FakeDoor
                && d.gameObject.GetComponentInChildren<DoorScript>().positions.Skip(1).Any(t => Global.dungeonController.rooms.Any(r => !r.roomRevealed && r.FindRoomByTile(t))));
        }
        int revealed = Global.dungeonController.rooms.Count(r => r.roomRevealed);

        Click(door.gameObject.GetComponentInChildren<HighlightScriptDoors>().gameObject);
        Assert.IsType<OpenDoorAction>(Enumerable.Range(0, Hero.GetActionCount).Select(Hero.GetAction).Last());
        Run(15f, () => door.doorState && Hero.currentAction == null && !InputBlocker.inst.blockEnable);
        Assert.True(door.doorState);
        Assert.Equal(1f, Vector2.Distance(Hero.location, door.location));
        Assert.False(Blocked(door.location));
        Assert.True(Global.dungeonController.rooms.Count(r => r.roomRevealed) > revealed);
        Assert.Empty(DungeonErrors());
    }

    /// <summary>A hit of the hero's auto attack with this value and element, from the hero facing this way on a monster facing that way.</summary>
    static int Hit(Monster m, int value, ElementType element, Direction heroFaces, Direction monsterFaces)
    {
        var data = Hero.autoAttack.GetDamage(WeaponDamageType.Melee);
        data.elementType = data.effects[0].elementType = element;
        data.effects[0].effectValue = value;
        data.isCrit = false;
        Hero.faceDirection = heroFaces;
        m.faceDirection = monsterFaces;
        int hp = m.health.current;
        m.AddDamage(data);
        return hp - m.health.current;
    }

    [Fact]
    public void DefenseAndResistsTakeTheirShareFlankingAddsToItAndACritDoublesIt()
    {
        EnterDungeon(2);
        var m = Bring(Tile(k => Mathf.Abs(Vector2.Distance(k, Hero.location) - 1)));
        m.endurance.initial = 500;
        m.RecalculateStats();
        m.health.ResetCurrentValue();
        m.defense.modifier = 50 - m.GetDefense();
        m.fireResist.modifier = 25 - m.GetFireResist();

        // last, each hit is raised by the damage taken that the roulette may have given every character (+20%)
        System.Func<int, int> taken = v => Mathf.RoundToInt(v * m.increasedDmgTaken);
        Assert.Equal(taken(10), Hit(m, 20, ElementType.Physical, Direction.top, Direction.bot));   // half through 50% defense, head on
        Assert.Equal(taken(30), Hit(m, 40, ElementType.Fire, Direction.top, Direction.bot));       // fire resist 25%, defense not asked
        Assert.Equal(taken(14), Hit(m, 20, ElementType.Physical, Direction.top, Direction.top));   // from behind +40%
        Assert.Equal(taken(12), Hit(m, 20, ElementType.Physical, Direction.left, Direction.top));  // from the side +20%
        m.dodge.modifier = 1000;                                                              // dodge is capped at 90
        Assert.Equal(90f, m.GetDodge());
        // the crit chance grows with strength up to 90; a crit doubles each effect of the hit
        Hero.strength.current = 60 * 1000;
        Assert.Equal(90f, Hero.GetCrit());
        var hit = Enumerable.Range(0, 50).Select(_ => Hero.autoAttack.GetDamage(WeaponDamageType.Melee)).First(d => d.isCrit);
        Assert.Equal(2 * (int)(hit.damageValue * hit.effects[0].modifier), hit.effects[0].effectValue);
        Assert.Empty(DungeonErrors());
    }

    [Fact]
    public void TheBossIdlesHisFirstTurnInCombatThenWalksUpAndHits()
    {
        NewGameAt(10);
        Global.gameLevels[9].dungeonEvent = Global.dungeonEvent = new EventGenerator(ScenarioType.Linear, ConditionType.DefeatBoss).dungeonEvent;
        WalkIn();
        var boss = Global.dungeonController.characters.OfType<Boss>().Single();
        Assert.IsType<GiantMaulerBoss>(boss.behavior);
        var at = boss.location;
        // the hero set down in the boss's revealed room, two tiles off in a line, as a walk through the doors leaves him
        boss.room.roomRevealed = true;
        var to = boss.room.floors.Keys.First(k => !Blocked(k) && Vector2.Distance(k, at) == 2 && (k.x == at.x || k.y == at.y));
        PathController.ChangeCollisionMapTileState(new CollisionElement(Hero.location, false, 1));
        Hero.gameObject.transform.position = new Vector3(-to.x, 0, to.y);
        PathController.ChangeCollisionMapTileState(new CollisionElement(to, true, 1));
        boss.room.AddCharacterToRoom(Hero);
        Hero.dodge.modifier = -100;
        Run(10f, () => Hero.inCombat);
        UntilHerosTurn();
        Assert.True(boss.inCombat);
        int hp = Hero.health.current;

        EndTurn();
        // his first turn with the hero in range is spent idle
        Assert.Equal(at, boss.location);
        Assert.Equal(hp, Hero.health.current);

        EndTurn();
        // then he walks up and, beside the hero with nothing queued, falls back to his auto attack
        Assert.Equal(1f, Vector2.Distance(boss.location, Hero.location));
        Assert.True(Hero.health.current < hp);
        Assert.Contains("Giant mauler", Log);
        Assert.Empty(DungeonErrors());
    }

    [Fact]
    public void AnActionBarSkillIsRefusedWithItsReasonAndNothingPaid()
    {
        EnterDungeon(2, CharactersEnums.Mage);
        var m = Bring(Tile(k => Mathf.Abs(Vector2.Distance(k, Hero.location) - 1)));
        UntilHerosTurn();
        var skill = SkillBook.inst.GetSkill("Poisonous Strike");   // a melee strike: range 1
        skill.isLearned = true;
        Hero.skills[0] = skill;
        ActionBar.inst.UpdateActionBar();
        var button = ActionBar.inst.skillButtons[0];
        int mana = Hero.mana.current;

        // short of mana, or on cooldown, its key does not select it
        Hero.mana.current = skill.manaCost - 1;
        Input.PressKey(KeyCode.Alpha1);
        Run(0.05f);
        Assert.False(button.isSelected);
        Assert.Contains("Not enough mana to use this skill", Log);
        Hero.mana.current = mana;
        skill.currentCooldown = 1;
        Input.PressKey(KeyCode.Alpha1);
        Run(0.05f);
        Assert.False(button.isSelected);
        Assert.Contains("Skill is on cooldown", Log);
        skill.currentCooldown = 0;

        // selected, it is refused on a monster off the hero's row and column, and on one two tiles off in a line
        Input.PressKey(KeyCode.Alpha1);
        Run(0.05f);
        Assert.True(button.isSelected);
        var at = Hero.location;
        Bring(Tile(k => Mathf.Abs(k.x - at.x) == 1 && Mathf.Abs(k.y - at.y) == 1 ? 0 : 1));
        Click(FloorAt(m.location));
        Assert.Contains("Target is not in line of sight", Log);
        Input.PressKey(KeyCode.Alpha1);
        Run(0.05f);
        Bring(Tile(k => Vector2.Distance(k, at) == 2 && (k.x == at.x || k.y == at.y) ? 0 : 1));
        Click(FloorAt(m.location));
        Assert.Contains("Target is too far a way", Log);
        Run(1f);
        Assert.Equal(0, Hero.GetActionCount);
        Assert.Equal(mana, Hero.mana.current);
        Assert.Equal(0, skill.currentCooldown);
        Assert.Empty(DungeonErrors());
    }
}
