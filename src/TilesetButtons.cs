/*
 * Manages one back button and one front image per tileset, each found by child index i under its
 * parent. Clicking a back button passes its tileset index to the caller. UpdateAllButtonState
 * shows or hides each tileset by its flag with the plain look. It then gives the current tileset
 * the selected look, with the front masks drawn and the front image receiving raycasts.
 */
using UnityEngine;
using UnityEngine.UI;
public class TilesetButtons{
    public Button[] tilesetBackButton = new Button[WorldDesignManager.TILESET_COUNT];
    public Mask[] tilesetBackButtonMask = new Mask[WorldDesignManager.TILESET_COUNT];
    public Mask[] tilesetFrontButtonMask = new Mask[WorldDesignManager.TILESET_COUNT];
    public Image[] tilesetFrontButtonImage = new Image[WorldDesignManager.TILESET_COUNT];
    public Mask[] tilesetFrontButtonIconMask = new Mask[WorldDesignManager.TILESET_COUNT];
    public TilesetButtons(GameObject tilesetFrontPart, GameObject tilesetBackPart, bool[] tilesetState, UnityEngine.Events.UnityAction<int> clickEvent){
        for (int i = 0; i < WorldDesignManager.TILESET_COUNT; i++) {
            tilesetFrontButtonMask[i] = tilesetFrontPart.transform.GetChild(i).GetComponent<Mask>();
            tilesetFrontButtonImage[i] = tilesetFrontButtonMask[i].gameObject.GetComponent<Image>();
            tilesetFrontButtonIconMask[i] = tilesetFrontButtonMask[i].transform.GetChild(0).GetComponent<Mask>();
            tilesetBackButton[i] = tilesetBackPart.transform.GetChild(i).GetComponent<Button>();
            tilesetBackButtonMask[i] = tilesetBackButton[i].gameObject.GetComponent<Mask>();
            // Copy of the index so each click listener reports its own tileset.
            int x = i;
            tilesetBackButton[i].onClick.AddListener(() =>
                {       
                        clickEvent(x);
                        Global.uiSound.ButtonClick();
                }
            );
        }
    }
    public void UpdateAllButtonState(bool[] tilesetState,int currentTileset, int lastSelectedTileset){
        for (int i = 0; i < WorldDesignManager.TILESET_COUNT; i++) {
            UpdateTilesetButtonState(i, tilesetState[i]);
        }
        UpdateTilesetButtonState(currentTileset, -1, true, true, true);
    }
    /// <summary>
    /// Plain look: the button and front image follow stateOfButton, and the back mask graphic is
    /// drawn only when stateOfButton is true. The front masks and front-image raycasts are turned
    /// off.
    /// </summary>
    public void UpdateTilesetButtonState(int id, bool stateOfButton){
        tilesetBackButton[id].gameObject.SetActive(stateOfButton);
        tilesetBackButtonMask[id].showMaskGraphic = stateOfButton;

        tilesetFrontButtonImage[id].gameObject.SetActive(stateOfButton);
        tilesetFrontButtonMask[id].showMaskGraphic = false;
        tilesetFrontButtonImage[id].raycastTarget = false;
        tilesetFrontButtonIconMask[id].showMaskGraphic = false;
    }
    /// <summary>
    /// Applies the given flags to id. A lastSelectedTileset other than id and -1 is first put back
    /// to the plain, available look, so moving the selection needs only this call.
    /// </summary>
    public void UpdateTilesetButtonState(int id, int lastSelectedTileset, bool stateOfButton, bool stateOfButtonMask, bool stateOfMask){
        if(lastSelectedTileset != id && lastSelectedTileset != -1){
            UpdateTilesetButtonState(lastSelectedTileset, true);
        }
        tilesetBackButton[id].gameObject.SetActive(stateOfButton);
        tilesetBackButtonMask[id].showMaskGraphic = stateOfButtonMask;

        tilesetFrontButtonImage[id].gameObject.SetActive(stateOfButton);
        tilesetFrontButtonMask[id].showMaskGraphic = stateOfMask;
        tilesetFrontButtonImage[id].raycastTarget = stateOfMask;
        tilesetFrontButtonIconMask[id].showMaskGraphic = stateOfMask;
    }
}
