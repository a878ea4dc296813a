/*
 * Drives highlighting and mouse input for an interactable object that stands on a floor tile.
 * Start finds the floor or drain-floor tile whose entityAbove is this entity and keeps its
 * FloorScript and floor highlighter. Mouse events are then passed on to that tile, and Start runs
 * again when no tile was found. On level index 1 the object flashes yellow until hovered and
 * resumes when the pointer leaves. ShowHighlight, HideHighlight and the flashing methods set
 * steady or flashing colors according to the interactable state.
 */
using UnityEngine;
using HighlightingSystem;
using UnityEngine.EventSystems;

public class HighlightScriptInteractable : MonoBehaviour {

    HighlightScriptFloor floor;
    FloorScript floorscript;
    LootObjectScript lootScript;
    EntityId entityId;

    protected Highlighter _highlight;

    void Start()
    {
        entityId = gameObject.GetComponent<EntityId>();
        // Every run of Start adds another Highlighter component; the highlight getter removes the
        // disabled extras.
        highlight = gameObject.AddComponent<Highlighter>();
        lootScript = gameObject.GetComponent<LootObjectScript>();

        // ToArray makes the loop run over a copy of the room's list.
        foreach (NoninteractableEntity noninteractableEntity in entityId.room.noninteractableEnties.ToArray())
        {
            if(noninteractableEntity.type == NonInteractableEntityType.Floor || noninteractableEntity.type == NonInteractableEntityType.DrainFloor)
            {
                FloorScript tile = noninteractableEntity.gameObject.GetComponentInChildren<FloorScript>();
               if(tile.entityAbove == entityId.entity)
                {
                    floorscript = tile;
                    floor = noninteractableEntity.gameObject.GetComponentInChildren<HighlightScriptFloor>();
                    break;
                }
            }
           
        }
        if(Global.GetCurrentLevelIndex == 1)
        {
            // Chests are left out of the initial flashing.
            if(lootScript == null || (lootScript != null && lootScript.type != Props.Chest))
            {
                highlight.FlashingOn(Color.yellow, Color.clear, 0.5f);
            }           
        }             
    }

    public Highlighter highlight
    {
        get
        {
            // When more than one Highlighter is on the object, the disabled ones are destroyed and
            // the first in the array becomes the cached one.
            Highlighter[] highlighters = GetComponents<Highlighter>();            

            if (highlighters != null && highlighters.Length > 1)
            {
                for (int i = 0; i < highlighters.Length; i++)
                {
                    if (!highlighters[i].enabled)
                    {
                        Destroy(highlighters[i]);
                    }
                }
                _highlight = highlighters[0];
            }

            // Always returns a highlighter, adding one when none is cached.
            if (_highlight == null)
            {
                _highlight = gameObject.AddComponent<Highlighter>();
            }

            return _highlight;
        }
        set
        {
            _highlight = value;
        }
    }

    public void OnMouseEnter()
    {        if (InputBlocker.inst.blockEnable)
        {
            return;
        }
        if (Global.GetCurrentLevelIndex == 1)
        {
            highlight.FlashingOff();
        }       
        if (floor != null)
        {
            floor.OnMouseEnter();
        }
        else
        {
            // No tile was found earlier, so the search runs again. This also adds a Highlighter
            // and, on level 1, can restart flashing.
            Start();
        }
    }

    public void OnMouseDown()
    {

        if (floorscript == null)
        {
            return;
        }
        // Clicks are not passed to the tile when the entity standing on it has a loot object.
        if(floorscript.entityAbove != null)
        {
            if(floorscript.entityAbove.gameObject.GetComponentInChildren<LootObjectScript>() != null)
            {
                return;
            }
        }
        floorscript.SimulatOnMouseDown();
    }
    
    public void OnMouseOver()
    {
        if (floorscript == null)
        {
            return;
        }
        floorscript.OnMouseOver();
    }

    public void OnMouseExit()
    {
        if (InputBlocker.inst.blockEnable)
        {
            return;
        }
        // Leaving the object restores the default cursor.
        CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.defaultCursor;
      
        if (floor != null)
        {
            floor.OnMouseExitFromObjectAbove();
        }
        else
        {
            Start();
        }
        if (Global.GetCurrentLevelIndex == 1 && entityId.state == EntityState.IsInteractable)
        {
           
            bool show = true;
            // A chest stays unlit while any character in the room is of the tutorial lieutenant
            // type or has prisoner behavior.
            if (lootScript != null && lootScript.type == Props.Chest)
            {
                for (int i = 0; i < entityId.room.characters.Count; i++)
                {
                    if (entityId.room.characters[i].type == CharactersEnums.TutorialLieutenant || entityId.room.characters[i].behavior is PrisonerBehavior)
                    {
                        show = false;
                        break;
                    }
                }
            }
            if(show)
            {
                highlight.FlashingOn(Color.yellow, Color.clear, 0.5f);
            }
        }
        
    }

    public void ShowHighlight()
    {
        LootObjectScript lootObject = gameObject.GetComponentInChildren<LootObjectScript>();

        // Dynamite that can be interacted with is lit yellow.
        if (gameObject.name.Contains("Dynamite") && entityId != null && entityId.state == EntityState.IsInteractable)
        {
            highlight.ConstantOn(Color.yellow);
        }

        CrystalHandler crystal = gameObject.GetComponentInChildren<CrystalHandler>();
        
        // A crystal with no health left is lit grey.
        if (crystal != null && crystal.health.current <= 0)
        {
            highlight.ConstantOn(Color.grey);
        }
        // The state colors apply when there is no loot object, or when its master is missing, dead
        // or out of combat. Because these calls run in order, a color set here is applied after
        // the dynamite or crystal color.
        if ((lootObject == null || (lootObject.master == null || lootObject.master.health.current <= 0 || !lootObject.master.inCombat)))
        {
            if (entityId != null && entityId.state == EntityState.IsInteractable)
            {
                highlight.ConstantOn(Color.yellow);
            }
            else if (entityId != null && entityId.state == EntityState.NotInteractable )
            {
                highlight.ConstantOn(Color.grey);
            }
        }
    }

    public void HideHighlight()
    {
        if(highlight == null)
        {
            Start();
        }
        highlight.ConstantOffImmediate();
    }

    /// <summary>
    /// Startflashing and Stopflashing act only on interactable entities; other states keep their
    /// current highlight.
    /// </summary>
    public void Startflashing()
    {
        if (entityId != null && entityId.state == EntityState.IsInteractable)
        {
            highlight.FlashingOn(Color.yellow, Color.clear, 0.5f);
        }
    }

    public void Stopflashing()
    {
        if(entityId !=null && entityId.state == EntityState.IsInteractable)
        {
            highlight.FlashingOff();
        }
    }
}
