using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rooms of a generated level as characters walk through them: each keeps the room of the floor it stands on
/// (UpdateCharacterRoom, by the floors' trigger), and doors opened by a click let attacks through.
/// </summary>
public class RoomTests : DungeonTest
{
    static Player Hero => Global.player;

    static Room RoomOf(Vector2 at) => Global.dungeonController.rooms.First(r => r.floors.ContainsKey(at));

    static bool Free(Vector2 at) => Global.dungeonController.rooms.Any(r => r.floors.ContainsKey(at)) && !PathController.GetColisionMapState(at);

    [Fact]
    public void AMonsterThatWalkedIntoAnotherRoomIsHitByAClickOnHim()
    {
        // a monster revealed behind a door; the hero walks up to it until combat begins, then back out of its room to a tile
        // beside the one he opened the door from, and it follows him out (a level where it does not, as now and then, is
        // drawn again)
        Monster m = null;
        Room from = null;
        System.Func<bool> followed = () => m != null && Vector2.Distance(m.location, Hero.location) == 1 && RoomOf(m.location) != from;
        for (int tries = 0; tries < 5 && !followed(); tries++)
        {
            if (tries > 0) NewStart();
            EnterDungeon(2);
            if ((m = RevealAMonster()) == null) continue;
            from = RoomOf(m.location);
            var at = Hero.location;
            var back = new[] { Vector2.up, Vector2.down, Vector2.left, Vector2.right }.Select(v => at + v).Where(k => Free(k) && RoomOf(k) != from)
                .OrderBy(k => -Vector2.Distance(k, m.location)).FirstOrDefault();
            for (int i = 0; i < 3 && !Hero.inCombat; i++)
            {
                Click(Floor(from.floors.Keys.Where(Free).OrderBy(k => Vector2.Distance(k, m.location)).First()).gameObject);
                Run(10f, () => Hero.inCombat);
            }
            for (int turn = 0; turn < 5 && back != default(Vector2) && Hero.inCombat && !followed(); turn++)
            {
                UntilHerosTurn();
                if (Hero.location != back) { Click(Floor(back).gameObject); Run(10f, HeroFree); }
                EndTurn();
            }
        }
        Assert.True(followed());

        Click(m.chip.gameObject);
        Assert.IsType<BasicAttackAction>(Hero.currentAction);
        Assert.Empty(DungeonErrors());
    }

    [Fact]
    public void AFireballFliesThroughADoorOpenedByAClickOnIt()
    {
        // a door of the hero's room clicked open; a rat two tiles off, beyond it (a level where the tile beyond is no free
        // floor, as now and then, is drawn again)
        SimpleDoor door = null;
        var beyond = Vector2.zero;
        for (int tries = 0; tries < 5 && !(door != null && door.doorState && Free(beyond)); tries++)
        {
            if (tries > 0) NewStart();
            EnterDungeon(2, CharactersEnums.Mage);
            door = Hero.room.interactableEntities.OfType<SimpleDoor>().First(d => d.entityType != InteractableEntityType.FakeDoor);
            Click(door.gameObject.GetComponentInChildren<HighlightScriptDoors>().gameObject);
            Run(15f, () => door.doorState && HeroFree());
            beyond = 2 * door.location - Hero.location;
        }
        var rat = Place(Monsters[0], beyond);
        rat.agility.current = 0;   // it dodges nothing
        int hp = rat.health.current;

        Cast("Fire Ball", beyond);
        Assert.True(rat.health.current < hp);
        Assert.Empty(DungeonErrors());
    }
}
