using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Hazards on the floor: the spike trap and the drain floor of the dungeon's rooms, and what the trap and zone skills
/// leave on a tile (their SkillTileControl), each driven through a move or a cast and the turn loop.
/// </summary>
public class HazardTests : DungeonTest
{
    static Player Hero => Global.player;

    /// <summary>The free plain floor tiles beside the hero (no drain floor, nothing on them).</summary>
    static Vector2[] FreeTilesBesideHero() => new[] { Vector2.up, Vector2.down, Vector2.left, Vector2.right }.Select(d => Hero.location + d)
        .Where(l => Hero.room.floors.ContainsKey(l) && Hero.room.floors[l].type == NonInteractableEntityType.Floor && !PathController.GetColisionMapState(l)
            && Hero.room.interactableEntities.All(e => e.location != l)).ToArray();

    /// <summary>The hero walks in (a click on the floor beside him) until two free tiles lie beside him: the door he
    /// came in by may leave him only one.</summary>
    void StepToTwoFreeTiles()
    {
        for (int i = 0; i < 3 && FreeTilesBesideHero().Length < 2; i++)
        {
            var to = FreeTilesBesideHero().Last();
            Click(Floor(to).gameObject);
            Run(5f, () => Hero.location == to && HeroFree());
        }
    }

    [Fact]
    public void ASpikeTrapAndADrainFloorHurtTheHeroWhoWalksOnThem()
    {
        EnterDungeon(2);
        // a spike trap beside the hero, built as the room builder builds a prop (it leaves the tile walkable); it finds
        // its tile by position, at the height the revealed room's tiles were given
        var at = FreeTilesBesideHero()[0];
        var trap = Global.dungeonController.AssembleInteractableEntity("SpikeTrap", Hero.room.floors[at].gameObject.transform.position, at, Hero.room);
        Hero.room.interactableEntities.Add(trap);
        trap.isRevealed = true;
        Run(0.1f);
        int hp = Hero.health.current;
        Click(Floor(at).gameObject);
        Run(5f, () => Hero.location == at && Hero.currentAction == null);
        Run(1f);
        Assert.Equal(at, Hero.location);
        Assert.InRange(hp - Hero.health.current, 1, Hero.health.max / 10);   // a tenth of his health, less his armour

        // a drain floor beside him, built as the room builder builds one in place of the floor tile (the rooms' own are
        // drawn at random), takes a tenth of his health as he steps on it
        var next = FreeTilesBesideHero()[0];
        var floor = Hero.room.floors[next];
        Hero.room.noninteractableEnties.Remove(floor);
        Object.Destroy(floor.gameObject);
        var drain = Global.dungeonController.AssembleNoninteractableEntity("DrainFloor", new Vector3(-next.x, 0, next.y), next, NonInteractableEntityType.DrainFloor, Hero.room);
        Hero.room.noninteractableEnties.Add(drain);
        Hero.room.floors[next] = drain;
        drain.isRevealed = true;
        Run(0.1f);
        hp = Hero.health.current;
        Click(Floor(next).gameObject);
        Run(5f, () => Hero.location == next && Hero.currentAction == null);
        Run(1f);
        Assert.Equal(next, Hero.location);
        Assert.InRange(hp - Hero.health.current, 1, Hero.health.max / 10);   // a tenth of his health, less his armour
        Assert.Empty(DungeonErrors());
    }

    /// <summary>The monster made to last several hits and to dodge none.</summary>
    static Monster Sturdy(Monster m)
    {
        m.endurance.initial = 500; m.RecalculateStats(); m.health.ResetCurrentValue();
        m.agility.current = 0;   // it dodges nothing
        return m;
    }

    /// <summary>Turns go by as the game counts them for what lies on the floor (DungeonController.onTurnChange): in combat
    /// the hero ends his turn, out of it each step he takes is one. Returns how many went by until the condition held.</summary>
    int Turns(int most, Func<bool> until)
    {
        int changes = 0;
        Action count = () => changes++;
        Global.dungeonController.onTurnChange += count;
        for (int i = 0; i < most && !until(); i++)
        {
            int before = changes;
            Run(20f, HeroFree);
            if (Hero.inCombat) Input.PressKey(KeyCode.Space);
            else Click(Floor(FreeTilesBesideHero()[0]).gameObject);
            Run(20f, () => changes > before);
            Run(0.5f);
        }
        Global.dungeonController.onTurnChange -= count;
        return changes;
    }

    [Fact]
    public void FireSetOnATileBurnsWhoStepsInAndWhoStaysEachTurnAndGoesOutAfterItsTurns()
    {
        EnterDungeon(2, CharactersEnums.Mage);
        var at = FreeTilesBesideHero()[0];
        Cast("Set on fire", at);
        var fire = Object.FindObjectsOfType<SetOnFireControl>().Single();
        Assert.Same(Hero, fire.master);

        // a monster that comes onto the tile burns, and burns again at the turn change while it stays
        var m = Sturdy(Monsters[0]);
        int hp = m.health.current;
        Place(m, at);
        Run(0.5f);
        Assert.True(m.health.current < hp);
        hp = m.health.current;
        Turns(1, () => false);
        Assert.True(m.health.current < hp);

        // it goes out when its turns are spent
        int left = fire.duration;
        Assert.Equal(left, Turns(6, () => fire == null));
        Assert.True(fire == null);
        Assert.Empty(DungeonErrors());
    }

    [Fact]
    public void ABoneWallBlocksItsTilesAndFallsAfterItsTurns()
    {
        EnterDungeon(2, CharactersEnums.Mage);
        StepToTwoFreeTiles();   // one for the wall, one for the hero's steps while it stands
        var at = FreeTilesBesideHero()[0];
        Cast("Bone Wall", at);
        var cubes = Object.FindObjectsOfType<BoneWallControler>();
        Assert.NotEmpty(cubes);
        var tiles = cubes.Select(c => MathHelper.TranslateVector(c.transform.position)).ToArray();
        Assert.Contains(at, tiles);
        Assert.All(tiles, t => Assert.True(PathController.GetColisionMapState(t)));
        Assert.All(tiles, t => Assert.NotNull(Floor(t).skillEntityAbove));

        // a click on a walled tile does not take the hero there
        Click(Floor(at).gameObject);
        Run(3f);
        Assert.NotEqual(at, Hero.location);

        // it falls after its turns and gives its tiles back
        int left = cubes[0].duration;
        Assert.Equal(left, Turns(6, () => cubes.All(c => c == null)));
        Assert.All(tiles, t => Assert.False(PathController.GetColisionMapState(t)));
        Assert.All(tiles, t => Assert.Null(Floor(t).skillEntityAbove));
        Assert.Empty(DungeonErrors());
    }

    [Fact]
    public void APoisonTrapPoisonsTheFirstEnemyOnItsTileAndIsSpentButLetsItWalkOn()
    {
        EnterDungeon(2);
        bool Free(Vector2 l) => Hero.room.floors.ContainsKey(l) && !PathController.GetColisionMapState(l);
        var at = FreeTilesBesideHero().First(t => Free(t + (t - Hero.location)));
        var beyond = at + (at - Hero.location);
        Cast("Poison Trap", at);
        var trap = Object.FindObjectsOfType<Poisontrapcontrol>().Single();
        Assert.Same(Hero, trap.master);
        Assert.NotNull(Floor(at).skillEntityAbove);

        // a monster whose way leads over it is poisoned there and the trap is spent, but its way is kept (a bear trap
        // would drop the rest)
        var m = Sturdy(Monsters[0]);
        int hp = m.health.current;
        Place(m, beyond);
        m.AddAction(new MoveAction(m, null, Hero.room.floors[at].gameObject.transform.position));
        m.AddAction(new MoveAction(m, null, Hero.room.floors[beyond].gameObject.transform.position));
        Place(m, at);
        Run(0.5f);
        Assert.True(m.health.current < hp);
        Assert.Contains(m.buffs, b => b.skillName == "Poison Trap" && b.type == BuffEffectType.Health);
        Assert.True(trap == null);
        Assert.Null(Floor(at).skillEntityAbove);
        Assert.Equal(2, m.GetActionCount);

        // on its turn it walks on
        Run(20f, HeroFree);
        Input.PressKey(KeyCode.Space);   // the hero ends his turn
        Run(10f, () => m.location == beyond);
        Assert.Equal(beyond, m.location);
        Assert.Empty(DungeonErrors());
    }

    [Fact]
    public void ANetTrapAPoisonTrailAndAPoisonPuddleLieOnTheTilesTheirCastsLay()
    {
        EnterDungeon(2);
        StepToTwoFreeTiles();
        var tiles = FreeTilesBesideHero();
        // the net and the trail each lie on the tile they are cast at
        Cast("Net Trap", tiles[0]);
        var net = Object.FindObjectsOfType<NetTrapControl>().Single();
        Cast("Poison Trail", tiles[1]);
        var trail = Object.FindObjectsOfType<PoisonTrailController>().Single();
        Assert.Equal(new[] { tiles[0], tiles[1] }, new SkillTileControl[] { net, trail }.Select(c => MathHelper.TranslateVector(c.transform.position)));
        Assert.All(new SkillTileControl[] { net, trail }, c => Assert.Same(Hero, c.master));

        // the puddle, cast on no tile, covers every floor tile around the hero but his own
        Cast("Poison Puddle", null);
        var puddles = Object.FindObjectsOfType<PoisonPudddleControler>();
        var around = Hero.room.floors.Keys.Where(l => l != Hero.location && Mathf.Abs(l.x - Hero.location.x) <= 1 && Mathf.Abs(l.y - Hero.location.y) <= 1);
        Assert.Equal(around.OrderBy(l => l.x).ThenBy(l => l.y), puddles.Select(p => MathHelper.TranslateVector(p.transform.position)).OrderBy(l => l.x).ThenBy(l => l.y));
        Assert.All(puddles, p => Assert.Same(Hero, p.master));
        Assert.Empty(DungeonErrors());
    }

    [Fact]
    public void ATrapAimedAtAMonsterIsRefusedAndTheHeroPlacesItOnAFreeTile()
    {
        EnterDungeon(2);
        StepToTwoFreeTiles();
        var tiles = FreeTilesBesideHero();
        var m = Place(Sturdy(Monsters[0]), tiles[0]);
        var skill = Select("Bear Trap");
        int mana = Hero.mana.current;
        Click(m.gameObject.transform.FindDeepChildByTag("Model").gameObject);
        Run(1f);
        Assert.Equal(mana, Hero.mana.current);
        Assert.Equal(0, skill.currentCooldown);
        Assert.Equal(0, Hero.GetActionCount);
        Assert.Empty(Object.FindObjectsOfType<BearTrapControl>());
        Assert.Contains("Selected tile is occupied", Log);
        Assert.Empty(DungeonErrors());

        // his next action, the same trap on the free tile beside him, is placed
        Cast("Bear Trap", tiles[1]);
        Assert.Equal(tiles[1], MathHelper.TranslateVector(Object.FindObjectsOfType<BearTrapControl>().Single().transform.position));
        Assert.Empty(DungeonErrors());
    }
}
