using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Items and skills in a generated dungeon: the action bar's skills, the loot of barrels and shrines, equipping,
/// potions and food, and experience, each driven through its entry (a key, a click, a button) and the turn loop.
/// </summary>
public class DungeonItemTests : DungeonTest
{
    /// <summary>A click as the engine gives it to the object under the mouse: its OnMouseDown handlers.</summary>
    static void Click(GameObject go)
    {
        foreach (var b in go.GetComponents<MonoBehaviour>())
            b.GetType().GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(b, null);
    }

    static Button Button(Component window, string name) => window.GetComponentsInChildren<Button>(true).First(b => b.name == name);

    [Fact]
    public void ABarrelOpensAndItsLootGoesToTheBagAndThePurse()
    {
        EnterDungeon(1);
        var barrel = Global.player.room.interactableEntities.OfType<Loot>().First().lootObjectScript;
        var loot = barrel.items.ToList();
        Assert.NotEmpty(loot);
        int purse = Global.player.goldValue, gold = loot.OfType<Gold>().Sum(g => g.itemValue);

        var rm = Global.player.room;
        System.IO.File.WriteAllText("/tmp/pb/d0.txt", $"barrel {barrel.interactableEntity.location} floors {string.Join(" ", rm.noninteractableEnties.Select(n => n.location + ":" + n.type + (n.isRevealed ? "" : "-")))}");
        System.IO.File.WriteAllText("/tmp/pb/d1.txt", $"allowed {Global.player.lootinAllowed} rev {barrel.interactableEntity.isRevealed} done {Global.player.dungeonLevelCompleted} tp {Global.player.teleportingToExit} master {barrel.master} opening {barrel.chestIsOpenning} empty {barrel.chestIsEmpty} check {Global.player.CheckOpenLootAction()} dist {Vector3.Distance(Global.player.gameObject.transform.position, barrel.transform.position)} pos {barrel.transform.position} hero {Global.player.gameObject.transform.position}");
        barrel.OnMouseDown();
        System.IO.File.AppendAllText("/tmp/pb/d1.txt", $"\nafter loot {string.Join(",", Global.player.GetAllActions().Select(a => a.GetType().Name))}");
        Click(barrel.gameObject);   // the hero walks to it and opens it
        System.IO.File.AppendAllText("/tmp/pb/d1.txt", $"\nactions {string.Join(",", Global.player.GetAllActions().Select(a => a.GetType().Name + (a is MoveAction m ? m.targetPosition.ToString() : "")))}");
        Run(3f);
        System.IO.File.AppendAllText("/tmp/pb/d1.txt", $"\nactions {Global.player.GetActionCount} {Global.player.currentAction} at {Global.player.location} errors {string.Join("\n", DungeonErrors())}");
        var window = LootContainer.inst;
        Run(15f, () => window.gameObject.activeSelf);
        Assert.True(barrel.chestOpened);
        Assert.Equal(loot, window.grid.Take(loot.Count).Select(c => c.item));

        Button(window, "TakeAllBtn").onClick.Invoke();
        Run(1f);
        Assert.False(window.gameObject.activeSelf);
        Assert.Equal(purse + gold, Global.player.goldValue);
        Assert.All(loot.Where(i => !(i is Gold)), i => Assert.True(Global.player.CheckItemInInventory(i)));
        Assert.True(barrel.chestIsEmpty);
        Assert.Empty(DungeonErrors());
    }
}
