/*
 * Runs a quest crystal that the player strikes for one point per hit. Each hit tries to summon a
 * random monster valid for the current dungeon level onto a nearby free tile, and at zero health
 * the crystal goes dark and grey but stays in place. Start, which SetUp also runs once the entity
 * is known, picks a max health of 3 to 5 and builds the monster pool. Creatures handed in through
 * AddObject are tracked as puppets; on every turn change EntityUpdate prunes the dead ones and
 * shows the nameplate in combat state while any living puppet is in combat.
 */
using System.Collections.Generic;
using UnityEngine;
using HighlightingSystem;

public class CrystalHandler : MonoBehaviour, IQuestInteractableEntityController
{
    public QuestInteractableEntity entity;
    private CharactersEnums[] validMonsters;
    private Highlighter highlighter;

    private Resource _health = new Resource();
    /// <summary>
    /// The resource is bound to entity lazily, on the first read where it has no character; mana
    /// works the same way.
    /// </summary>
    public Resource health
    {
        get
        {
            if (_health.character == null)
            {
                _health.character = entity;
            }
            return _health;
        }
        set { _health = value; }
    }

    private Resource _mana = new Resource();
    public Resource mana
    {
        get
        {
            if (_mana.character == null)
            {
                _mana.character = entity;
            }
            return _mana;
        }
        set { _mana = value; }
    }

    public List<Character> puppets = new List<Character>();

    public void AddDamage(DamageData data)
    {
        // Only harmful hits whose source is a Player count, and only while health remains.
        if (data.isHarmful && health.current > 0 && (data.sourceCharacter as Player) != null)
        {
            // The hit is rewritten to a plain one-point hit, effects included, whatever its
            // original size.
            data.isCrit = false;
            data.damageValue = 1;
            for (int i = 0; i < data.effects.Count; i++)
            {
                data.effects[i].effectValue = 1;
            }

            health.current--;


            // A free tile is kept when a path to it exists for any character in the room or for
            // the player; the break stops one tile being added twice. The player test sits inside
            // the character loop, so a room with no characters yields no tiles.
            FloorScript[] freeSpace = PathController.GetEmptyTiles(transform.position, 5, false);
            List<FloorScript> freeRoomTiles = new List<FloorScript>();
            for (int i = 0; i < freeSpace.Length; i++)
            {
                for (int j = 0; j < entity.room.characters.Count; j++)
                {
                    if(PathController.GetPathTileLocations(entity.room.characters[j], freeSpace[i].entity.location) != null || PathController.GetPathTileLocations(Global.player, freeSpace[i].entity.location) != null)
                    {
                        freeRoomTiles.Add(freeSpace[i]);
                        break;
                    }
                }
            }            
                       
            if (freeRoomTiles.Count == 0)
            {
                Debug.Log("No Room");
            }
            else
            {
                // Integer Random.Range excludes its upper bound, so every kept tile and every
                // valid monster can be picked. validMonsters must already have been filled by
                // Start.
                FloorScript tile = freeRoomTiles[Random.Range(0, freeRoomTiles.Count)];
                SummonMonster summonSkill = new SummonMonster(entity, tile.entity, validMonsters[Random.Range(0, validMonsters.Length)]);
                summonSkill.Execute();
            }

            // GetPercent is divided by 100 for the nameplate bars.
            entity.nameplateController.UpdateNameplate(entity, health.GetPercent() / 100f, mana.GetPercent() / 100f, true);
            entity.nameplateController.SetNameplateState(true);

            // At zero the crystal becomes unhittable, loses its light and flashing, stops the
            // first Idle clip, hides its nameplate and turns every child mesh grey; its object is
            // not destroyed.
            if (health.current <= 0)
            {
                entity.isHitable = false;
                Highlighter hightlight = gameObject.GetComponentInChildren<Highlighter>();
                Light light = gameObject.GetComponentInChildren<Light>();
                light.enabled = false;
                hightlight.FlashingOff();

                Animation anim = GetComponent<Animation>();
                foreach (AnimationState state in anim)
                {
                    if (state.name.Contains("Idle"))
                    {
                         anim.Stop(state.name);
                        break;
                    }
                }

                entity.nameplateController.SetNameplateState(false);

                MeshRenderer[] meshAll = GetComponentsInChildren<MeshRenderer>();
                for (int i = 0; i < meshAll.Length; i++)
                {
                    // material returns a per-renderer instance, so only this crystal's meshes turn
                    // grey.
                    meshAll[i].material.color = Color.gray;
                }
            }            
        }
    }

    public void OnDestroy()
    {
        Global.dungeonController.onTurnChange -= EntityUpdate;
    }

    public void EntityUpdate()
    {
        var isInCombat = false;
        // Puppets are checked only while the crystal can still be hit, so after it breaks the
        // nameplate is shown out of combat.
        if (entity.isHitable)
        {
            for (int i = 0; i < puppets.Count; i++)
            {
                if (puppets[i].health.current <= 0)
                {
                    // i-- keeps the index on the element that shifted into the removed slot.
                    // Example: with [dead A, live B], A is removed, i goes back to -1 and then to
                    // 0, and B is checked next.
                    puppets.RemoveAt(i--);
                }
                else if (puppets[i].inCombat)
                {
                    isInCombat = true;
                }
            }
        }
        if (entity.isRevealed)
        {
            entity.nameplateController.UpdateNameplate(entity, health.GetPercent() / 100f, mana.GetPercent() / 100f, isInCombat);
        }
    }

    public void SetUp(QuestInteractableEntity entity)
    {
        this.entity = entity;
        // Start is called directly here because it needs entity.
        Start();
    }

    // Use this for initialization
    private void Start()
    {
        Animation anim = GetComponent<Animation>();
        foreach (AnimationState state in anim)
        {
            if (state.name.Contains("Idle"))
            {
                anim.Play(state.name);
                break;
            }
        }

        entity.isHitable = true;
        // Integer Random.Range(3, 6) gives 3, 4 or 5.
        health.max = Random.Range(3, 6);

        Monster[] allMonsters = Global.dungeonBuilder.allMonsters.ToArray();
        List<CharactersEnums> valid = new List<CharactersEnums>();
        // Levels are counted from 1 here, one above the level index. A monster qualifies when its
        // first level range covers that level: at index 2 (level 3), a range of 1 to 4 is kept and
        // a range of 4 to 6 is not.
        int currentLevel = Global.GetCurrentLevelIndex + 1;
        for (int j = 0; j < allMonsters.Length; j++)
        {
            if(allMonsters[j].levelRange[0].minValue <= currentLevel)
            {
                if (allMonsters[j].levelRange[0].maxValue >= currentLevel)
                {
                    valid.Add(allMonsters[j].type);
                }
            }
        }
        validMonsters = valid.ToArray();

        // An existing Highlighter is reused or one is added; it flashes red and is enabled only
        // while the crystal is hittable.
        highlighter = GetComponent<Highlighter>() ?? gameObject.AddComponent<Highlighter>();
        highlighter.FlashingOn(Color.red, Color.clear, 0.5f);
        highlighter.enabled = entity.isHitable;
    }

    public void OnDisable()
    {
        Global.dungeonController.onTurnChange -= EntityUpdate;
    }

    /// <summary>
    /// The subscription to turn changes follows enable and disable, and OnDestroy also removes it.
    /// </summary>
    public void OnEnable()
    {
        Global.dungeonController.onTurnChange += EntityUpdate;
    }

    public void AddObject(object obj)
    {
        if(obj == null || !(obj is Monster))
        {
            // Only Monster objects may become puppets; anything else, null included, throws.
            throw new System.Exception("Wrong object");
        }

        puppets.Add((Character)(obj as Monster));
    }
}
