using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Items and skills in a generated dungeon: the action bar's skills, the loot of barrels and shrines, equipping,
/// potions and food, and experience, each driven through its entry (a key, a click, a button) and the turn loop.
/// </summary>
public class DungeonItemTests : DungeonTest
{
    /// <summary>A free floor tile beside the hero, of his room alone (a door's tile answers a click for its other room).</summary>
    static Vector2 FreeTileBesideHero()
    {
        var p = Global.player;
        return new[] { Vector2.up, Vector2.down, Vector2.left, Vector2.right }.Select(d => p.location + d)
            .First(l => p.room.floors.ContainsKey(l) && !PathController.GetColisionMapState(l) && Floor(l).room == p.room
                && Global.dungeonController.rooms.SelectMany(r => r.interactableEntities).All(e => e.location != l));
    }

    /// <summary>A prop of the room data beside the hero, assembled and placed as the room builder does, revealed.</summary>
    internal static LootObjectScript PropBesideHero(string name)
    {
        var room = Global.player.room;
        var at = FreeTileBesideHero();
        var prop = Global.dungeonController.AssembleInteractableEntity(name, new Vector3(-at.x, 0, at.y), at, room);
        room.interactableEntities.Add(prop);
        PathController.ChangeCollisionMapTileState(new CollisionElement(at, true));
        prop.isRevealed = true;
        return prop.gameObject.GetComponentInChildren<LootObjectScript>();
    }


    /// <summary>A rat beside the hero, built and placed as the room builder places a monster, revealed.</summary>
    static Monster RatBesideHero()
    {
        var at = FreeTileBesideHero();
        var rat = (Monster)Character.Factory.Build(CharactersEnums.Rat);
        rat.ID = DungeonBuilder.characterID;
        rat.entityType = DynamicEntityType.NPC;
        rat.gameObject.transform.position = new Vector3(-at.x, 0, at.y);
        Global.player.room.AddCharacterToRoom(rat);
        Global.dungeonController.characters.Add(rat);
        PathController.ChangeCollisionMapTileState(new CollisionElement(rat, true));
        rat.isRevealed = true;
        return rat;
    }

    static FloorScript Floor(Vector2 at) => Global.player.room.floors[at].gameObject.GetComponentInChildren<FloorScript>();


    /// <summary>The skill put in the bar's first slot (as the book's drag leaves it), chosen with its key and, for a
    /// skill that needs a target, cast on the tile clicked; returns the mana paid.</summary>
    int Cast(string name, Vector2? at)
    {
        UntilHerosTurn(60f);   // the turns of the monsters the casts drew into combat (a key pressed as the turn ends is lost)
        var skill = SkillBook.inst.GetSkill(name);
        skill.isLearned = true;
        Global.player.skills[0] = skill;
        ActionBar.inst.UpdateActionBar();
        int mana = Global.player.mana.current;
        Input.PressKey(KeyCode.Alpha1);
        Run(0.05f);
        if (at != null) Click(Floor(at.Value).gameObject);
        Assert.Equal(skill.actionName, Global.player.GetAllActions().Last().GetType().Name);
        Assert.Equal(skill.initialCooldown, Global.player.skills[0].currentCooldown);
        Run(10f, () => Global.player.GetActionCount == 0);
        return mana - Global.player.mana.current;
    }

    [Fact]
    public void EachKindOfSkillIsCastFromTheActionBarAndPaysItsCost()
    {
        EnterDungeon(2, CharactersEnums.Mage);
        var rat = RatBesideHero();
        rat.agility.current = 0;   // it dodges nothing
        var hero = Global.player;

        int hp = rat.health.current;
        Assert.Equal(8, Cast("Fire Ball", rat.location));            // single target
        Assert.True(rat.health.current < hp);
        Assert.Contains("Fireball", HerosNewestLogLine);            // each log line names its skill
        hp = rat.health.current;
        Assert.Equal(6, Cast("Cleave", rat.location));              // area
        Assert.True(rat.health.current < hp);
        int strength = hero.strength.current, initialStrength = hero.strength.initial;
        Assert.Equal(4, Cast("War Cry", null));                     // buff
        Assert.Contains("War cry", HerosNewestLogLine);
        Assert.Contains(hero.buffs, b => b.skillName == "War Cry");
        Assert.True(hero.strength.current > strength);
        var tile = FreeTileBesideHero();
        Assert.Equal(4, Cast("Summon Skeleton", tile));             // summon
        Assert.Contains(hero.room.characters, c => c.name == "Summoned Skeleton" && c.behavior is SummonBehaviour);
        tile = FreeTileBesideHero();
        Assert.Equal(3, Cast("Bear Trap", tile));                   // trap
        Assert.NotNull(Floor(tile).skillEntityAbove);
        Assert.Contains("Bear trap", HerosNewestLogLine);
        tile = hero.room.floors.Keys.First(l => Vector2.Distance(l, hero.location) == 2 && !PathController.GetColisionMapState(l));
        Assert.Equal(4, Cast("Teleport", tile));                    // teleport
        Assert.Equal(tile, hero.location);
        Assert.DoesNotContain(hero.buffs, b => b.skillName == "War Cry");
        Assert.Equal((strength, initialStrength), (hero.strength.current, hero.strength.initial));   // its strength goes when it ends
        Assert.Empty(DungeonErrors());
    }

    [Fact]
    public void ABarrelOpensWithItsLootAndTheLootGoesToTheBagAndThePurse()
    {
        EnterDungeon(2);
        var barrel = PropBesideHero("Barrel");
        Run(0.1f);   // it fills itself from the item generator
        var loot = barrel.items.ToList();
        Assert.NotEmpty(loot);
        int purse = Global.player.goldValue, gold = loot.OfType<Gold>().Sum(g => g.itemValue);

        Click(barrel.gameObject);
        var window = LootContainer.inst;
        Run(5f, () => window.gameObject.activeSelf);
        Assert.True(barrel.chestOpened);
        Assert.Equal(loot, window.grid.Take(loot.Count).Select(c => c.item));

        Button(window, "TakeAllBtn").onClick.Invoke();
        Run(1f);
        Assert.False(window.gameObject.activeSelf);
        Assert.Equal(purse + gold, Global.player.goldValue);
        Assert.All(loot.Where(i => !(i is Gold)), i => Assert.True(Global.player.CheckItemInInventory(i)));
        Run(0.5f);
        Assert.True(barrel.chestIsEmpty);

        // a skill shrine teaches the skill it holds (a shrine's single item, as a saved one is restored)
        var shrine = PropBesideHero("SkillShrine");
        var skill = SkillBook.inst.GetSkill("War Cry");
        Assert.False(skill.isLearned);
        shrine.items.Add(new SkillItem(skill.Clone()));
        Run(0.1f);
        Click(shrine.gameObject);
        Run(3f, () => shrine.chestIsEmpty);
        Assert.True(SkillBook.inst.GetSkill("War Cry").isLearned);
        Assert.Empty(DungeonErrors());
    }

    /// <summary>A left double click on the hero window's cell holding the item, as the event system gives it.</summary>
    void DoubleClick(BaseItem item)
    {
        var cell = Inventory.inst.inventoryCells.First(c => c.item != null && c.item.itemName == item.itemName).gameObject;
        for (int i = 1; i <= 2; i++)
        {
            Input.ClickMouse(0);
            ExecuteEvents.Execute<IPointerDownHandler>(cell, new PointerEventData(null) { clickCount = i }, (h, d) => h.OnPointerDown((PointerEventData)d));
            Run(0.05f);
        }
        Run(0.5f);
    }

    [Fact]
    public void AnIdentifiedHelmetOfTheHerosLevelIsEquippedByDoubleClickAndItsStatsCount()
    {
        EnterDungeon(2);
        var hero = Global.player;
        var helmet = Global.itemGenerator.GenerateHemlet(1, 4, ItemMaterialType.Iron);   // epic
        helmet.IdentifyItem(false);
        hero.AddItemToInventory(helmet, false);
        float defense = hero.GetDefense();
        Input.PressKey(KeyCode.I);   // the hero window
        Run(0.5f);
        Assert.True(Inventory.inst.gameObject.activeSelf);

        DoubleClick(helmet);
        Assert.Equal(helmet.itemName, hero.helmet?.itemName);
        Assert.DoesNotContain(hero.inventory[0].items, c => c.item?.itemName == helmet.itemName);
        Assert.True(hero.GetDefense() > defense);
        Assert.True(hero.epicSetEquiped);   // an epic piece in any slot counts for its achievement
        Assert.Empty(DungeonErrors());
    }

    [Fact]
    public void AKillFillsTheExperienceAndTheTurnLoopLevelsTheHeroUp()
    {
        EnterDungeon(2, CharactersEnums.Mage);
        var hero = Global.player;
        var rat = RatBesideHero();
        rat.agility.current = 0;
        rat.health.current = 1;
        hero.experience = hero.NextLevel() - 1;   // one point short of the next level
        hero.health.current = 20;
        int intellect = hero.intellect.initial, points = hero.levelIncreaseData.statPointsLeft;

        Cast("Fire Ball", rat.location);
        Run(20f, () => hero.level == 2);
        Assert.True(rat.isDying);
        Assert.Equal(2, hero.level);
        Assert.Equal(intellect + hero.levelIncreaseData.intellect, hero.intellect.initial);
        Assert.Equal(points + hero.levelIncreaseData.distributionPoints, hero.levelIncreaseData.statPointsLeft);
        Assert.Equal(hero.health.max, hero.health.current);
        Assert.Equal(hero.mana.max, hero.mana.current);
        Assert.Empty(DungeonErrors());
    }


    [Fact]
    public void InCombatAHealthPotionFromTheBarHealsAndCoolsDownAndAStatPotionFromTheBagBuffsForItsTurns()
    {
        EnterDungeon(2);
        var hero = Global.player;
        hero.AddItemToInventory(Global.itemGenerator.GeneratePotion(BuffEffectType.Health, 3), false);
        hero.AddItemToInventory(Global.itemGenerator.GeneratePotion(BuffEffectType.Strength, 2), false);
        var potion = hero.potions[0];
        var stat = (Potion)hero.inventory[0].items.First(c => c.item?.itemName == "Potion of strength").item;
        Assert.Same(potion, ActionBar.inst.potionButtons[0].potion);
        RatBesideHero();
        UntilHerosTurn();
        Assert.True(hero.inCombat);

        // the health potion's key (Q): a share of the maximum health, one from the stack, the cooldown set; the turn spent
        hero.health.current = hero.health.max / 2;
        int hp = hero.health.current, turn = Global.turnCounter;
        Input.PressKey(KeyCode.Q);
        Run(0.05f);
        Assert.Equal(hp + (int)(potion.effects[0].modifier * hero.health.max * hero.consumableReduce), hero.health.current);
        Assert.Equal(2, potion.itemsInStack);
        var cooldown = hero.potions[0].consumeSkill;
        Assert.Equal(potion.initialCooldown, cooldown.currentCooldown);
        UntilHerosTurn();
        Assert.Equal(turn + 1, Global.turnCounter);
        Assert.Equal(potion.initialCooldown, cooldown.currentCooldown);   // the turn of the drink does not count

        // the stat potion, double clicked in the bag: its share of the stat, one from the stack
        int strength = hero.strength.current;
        Input.PressKey(KeyCode.I);
        Run(0.5f);
        DoubleClick(stat);
        Assert.Equal(1, stat.itemsInStack);
        Assert.Equal(strength + Mathf.Max(1, (int)(stat.effects[0].modifier * strength)), hero.strength.current);

        // that drink spent its turn too; each new turn (then Space) the cooldown runs down, and the buff holds within its
        // turns, the drink's among them
        var cooldowns = new System.Collections.Generic.List<int>();
        var buffed = new System.Collections.Generic.List<bool>();
        for (int i = 0; i < stat.effects[0].intitialDuration; i++)
        {
            UntilHerosTurn();
            cooldowns.Add(cooldown.currentCooldown);
            buffed.Add(hero.buffs.Any(b => b.skillName == "Potion of strength"));
            Input.PressKey(KeyCode.Space);
            Run(0.1f);
        }
        Assert.Equal(new[] { 2, 1, 0, 0, 0 }, cooldowns);
        Assert.True(buffed[0] && !buffed.Last());
        Assert.Empty(DungeonErrors());
    }
}
