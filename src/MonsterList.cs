/*
 * Drives a paged grid of monster frames. The constructor finds each frame's image layers, the page
 * markers and the arrow buttons by child index under leftPanel, hooks up clicks and hover, and
 * loads the shared sprites from Resources. Callers then fill slots with SetMonsterImages or empty
 * them with ClearMonsterImage, mark one slot with MonsterFramerSelect, refresh arrows and page
 * markers with UpdatePages, and swap every frame's backdrop with ChangedTilesetBackground. Hover
 * and selection share one overlay Image per slot and are told apart by sprite name, so the hover
 * handlers leave a selected slot alone.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public class MonsterList{
    private MonsterImageHolder monsterImageHolder;
    public SqueezeButton nextButton;
    public SqueezeButton backButton;
    private Sprite borderBoss, borderDefault, selectedFrame, selectedFrameOver, ribbonNormaltBronze, ribbonNormaltSilver, ribbonNormaltGold, ribbonLieutenantBronze, ribbonLieutenantSilver, ribbonLieutenantGold, glowNormal, glowBoss;
    /// <summary>
    /// Per-slot flag, set by SetMonsterImages and cleared by ClearMonsterImage; ContainsMonster
    /// reads it.
    /// </summary>
    private bool[] containsMonster = new bool[WorldDesignManager.MAX_MONSTER_TYPE_COUNT_ON_ROOM];
    public Button[] monsterFrame = new Button[WorldDesignManager.MAX_MONSTER_TYPE_COUNT_ON_ROOM];
    private Image[] selectedMonsterEffect = new Image[WorldDesignManager.MAX_MONSTER_TYPE_COUNT_ON_ROOM];
    public Image[] tilesetBackground = new Image[WorldDesignManager.MAX_MONSTER_TYPE_COUNT_ON_ROOM];
    public Image[] monsterImage = new Image[WorldDesignManager.MAX_MONSTER_TYPE_COUNT_ON_ROOM];
    public Image[] monsterBorder = new Image[WorldDesignManager.MAX_MONSTER_TYPE_COUNT_ON_ROOM];
    public Image[] monsterRibbonNormal = new Image[WorldDesignManager.MAX_MONSTER_TYPE_COUNT_ON_ROOM];
    public Image[] monsterRibbonLieutenant = new Image[WorldDesignManager.MAX_MONSTER_TYPE_COUNT_ON_ROOM];
    private Image[] glowEffect = new Image[WorldDesignManager.MAX_MONSTER_TYPE_COUNT_ON_ROOM];
    /// <summary>
    /// Up to three page markers. UpdatePages turns on showMaskGraphic only for the marker of the
    /// current page.
    /// </summary>
    public GameObject[] pages = new GameObject[3];
    public Mask[] pagesMask = new Mask[3];

    /// <summary>
    /// Backdrop sprites indexed by tileset id from 0; entry i is loaded from the resource
    /// TilesetBG(i+1), so id 0 maps to TilesetBG1.
    /// </summary>
    private Sprite[] tilesetBackgrounds = new Sprite[WorldDesignManager.TILESET_COUNT];
    /// <summary>
    /// Relies on a fixed hierarchy. leftPanel child 0 holds one Button per slot, in slot order,
    /// each with an EventTrigger and a backdrop child. That backdrop's children are, by index, the
    /// selection overlay, monster image, border, ribbon holder (normal, then lieutenant) and glow.
    /// leftPanel child 1 holds the back button, the next button and the page-marker group.
    /// Reordering any of these children breaks the lookups.
    /// </summary>
    public MonsterList(GameObject leftPanel, UnityEngine.Events.UnityAction<int> clickOnMonsterEvent, UnityEngine.Events.UnityAction nextButtonClickEvent, UnityEngine.Events.UnityAction backButtonClickEvent){
        GameObject objectList = leftPanel.transform.GetChild(0).gameObject;
        for (int i = 0; i < WorldDesignManager.MAX_MONSTER_TYPE_COUNT_ON_ROOM; i++) {
            monsterFrame[i] = objectList.transform.GetChild(i).GetComponent<Button>();
            // Copy of the loop index so each closure keeps its own slot number. A for-loop
            // variable is shared, so capturing i would make every listener see its value after the
            // loop ends.
            int x = i;
            monsterFrame[i].onClick.AddListener(() =>
                {
                        clickOnMonsterEvent(x);
                        Global.uiSound.ButtonClick();
                }
            );
            EventTrigger.Entry eventEnter = new EventTrigger.Entry();
            eventEnter.eventID = EventTriggerType.PointerEnter ;
            eventEnter.callback.AddListener((eventData) => { MonsterFramerMouseEnter(x); });
            monsterFrame[i].GetComponent<EventTrigger>().triggers.Add(eventEnter);
            EventTrigger.Entry eventExit = new EventTrigger.Entry();
            eventExit.eventID = EventTriggerType.PointerExit ;
            eventExit.callback.AddListener((eventData) => { MonsterFramerMouseExit(x); });
            monsterFrame[i].GetComponent<EventTrigger>().triggers.Add(eventExit);
            tilesetBackground[i] = monsterFrame[i].transform.GetChild(0).GetComponent<Image>();
            selectedMonsterEffect[i] = tilesetBackground[i].transform.GetChild(0).GetComponent<Image>();
            monsterImage[i] = tilesetBackground[i].transform.GetChild(1).GetComponent<Image>();
            monsterBorder[i] = tilesetBackground[i].transform.GetChild(2).GetComponent<Image>();
            GameObject tempRibbonObject = tilesetBackground[i].transform.GetChild(3).gameObject;
            glowEffect[i] = tilesetBackground[i].transform.GetChild(4).GetComponent<Image>();
            monsterRibbonNormal[i] = tempRibbonObject.transform.GetChild(0).GetComponent<Image>() ;
            monsterRibbonLieutenant[i] = tempRibbonObject.transform.GetChild(1).GetComponent<Image>();

        }
        backButton = leftPanel.transform.GetChild(1).GetChild(0).gameObject.GetComponent<SqueezeButton>();
        backButton.onClick.AddListener(() => {
            backButtonClickEvent();
            Global.uiSound.ButtonClick();
		});
        nextButton = leftPanel.transform.GetChild(1).GetChild(1).gameObject.GetComponent<SqueezeButton>();
        nextButton.onClick.AddListener(() => {
            nextButtonClickEvent();
            Global.uiSound.ButtonClick();
		});
        GameObject pageUI = leftPanel.transform.GetChild(1).GetChild(2).gameObject;
        pages[0] = pageUI.transform.GetChild(0).gameObject;
        pages[1] = pageUI.transform.GetChild(1).gameObject;
        pages[2] = pageUI.transform.GetChild(2).gameObject;
        pagesMask[0] = pages[0].gameObject.GetComponent<Mask>();
        pagesMask[1] = pages[1].gameObject.GetComponent<Mask>();
        pagesMask[2] = pages[2].gameObject.GetComponent<Mask>();

        for (int i = 0; i < WorldDesignManager.TILESET_COUNT; i++) {
            tilesetBackgrounds[i] = Resources.Load<Sprite>("Sprites/Monstropedia/TilesetBG" + (i+1));
        }
        borderBoss = Resources.Load<Sprite>("Sprites/Monstropedia/BorderBoss");
        borderDefault  = Resources.Load<Sprite>("Sprites/Monstropedia/BorderDefault");

        ribbonNormaltBronze  = Resources.Load<Sprite>("Sprites/Monstropedia/RibbonNormaltBronze");
        ribbonNormaltSilver  = Resources.Load<Sprite>("Sprites/Monstropedia/RibbonNormalSilver");
        ribbonNormaltGold  = Resources.Load<Sprite>("Sprites/Monstropedia/RibbonNormalGold");

        ribbonLieutenantBronze  = Resources.Load<Sprite>("Sprites/Monstropedia/RibbonLieutenantBronze");
        ribbonLieutenantSilver  = Resources.Load<Sprite>("Sprites/Monstropedia/RibbonLieutenantSilver");
        ribbonLieutenantGold  = Resources.Load<Sprite>("Sprites/Monstropedia/RibbonLieutenantGold");

        selectedFrame = Resources.Load<Sprite>("Sprites/Monstropedia/SelectedFrame");
        selectedFrameOver = Resources.Load<Sprite>("Sprites/Monstropedia/SelectedFrameHover");

        glowNormal = Resources.Load<Sprite>("Sprites/Monstropedia/GlowNormal");
        glowBoss = Resources.Load<Sprite>("Sprites/Monstropedia/GlowBoss");
        monsterImageHolder = new MonsterImageHolder();
    }
    /// <summary>
    /// Shows the hover sprite on the overlay unless the overlay already holds the selected-frame
    /// sprite, compared by sprite name. Hovering a selected slot therefore keeps its selection
    /// look.
    /// </summary>
    private void MonsterFramerMouseEnter(int id){
        if(selectedMonsterEffect[id].sprite.name != selectedFrame.name){
            selectedMonsterEffect[id].sprite = selectedFrameOver;
            selectedMonsterEffect[id].gameObject.SetActive(true);
        }
        
    }
    /// <summary>
    /// Hides the overlay on pointer exit, except on the selected slot, whose overlay must stay
    /// visible.
    /// </summary>
    private void MonsterFramerMouseExit(int id){
        if(selectedMonsterEffect[id].sprite.name != selectedFrame.name){
            selectedMonsterEffect[id].gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Makes id the only selected slot. Every overlay is first reset to the hidden hover sprite,
    /// which clears any earlier selection. The name check then passes, so slot id gets the selected
    /// frame, is shown, and has its glow hidden.
    /// </summary>
    public void MonsterFramerSelect(int id){
        for (int i = 0; i < WorldDesignManager.MAX_MONSTER_TYPE_COUNT_ON_ROOM; i++) {
            selectedMonsterEffect[i].sprite = selectedFrameOver;
            selectedMonsterEffect[i].gameObject.SetActive(false);
        }
        if(selectedMonsterEffect[id].sprite.name != selectedFrame.name){
            selectedMonsterEffect[id].sprite = selectedFrame;
            selectedMonsterEffect[id].gameObject.SetActive(true);
            glowEffect[id].gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// count is the number of pages, with markers for at most three, and current is the zero-based
    /// page. Example: count 3 and current 2 show all markers, light the third, enable back and
    /// disable next. Count 1 disables both arrows. Marker 0 is never hidden, even when count is 0.
    /// </summary>
    public void UpdatePages(int count, int current){
        for (int i = 0; i < 3; i++) {
            if(i < count){
                pages[i].SetActive(true);
                if(i == current){
                    pagesMask[i].showMaskGraphic = true;
                } else {
                    pagesMask[i].showMaskGraphic = false;
                }
            } else if(i != 0){
                pages[i].SetActive(false);
            }
        }
        if(current != 0 && count > 1) {
            backButton.interactable = true;
        } else {
            backButton.interactable = false;
        }
        // count - current - 1 is the number of pages after the current one; next stays enabled
        // while that number is not zero.
        if(count - current - 1 != 0 && count != 0)  {
            nextButton.interactable = true;
        } else {
            nextButton.interactable = false;
        }
    }
    /// <summary>
    /// Puts the same tileset backdrop on every slot, filled or not; id must be below TILESET_COUNT.
    /// </summary>
    public void ChangedTilesetBackground(int id){
        for (int i = 0; i < WorldDesignManager.MAX_MONSTER_TYPE_COUNT_ON_ROOM; i++) {
            tilesetBackground[i].sprite = tilesetBackgrounds[id];
        }
    }
    /// <summary>
    /// Fills slot id. The picture is looked up by monsterName first, then by monster.textureName,
    /// and stays null if the holder has neither key. Glow, border and ribbons then follow the
    /// monster's state, and the slot is marked filled and its backdrop activated.
    /// </summary>
    public void SetMonsterImages(int id, string monsterName, MonsterData monster){
        Sprite spriteToLoad = null;
        if(monsterName != null && monsterImageHolder.monsterImages.ContainsKey(monsterName)){
            spriteToLoad = monsterImageHolder.monsterImages[monsterName];
        } else if(monster.textureName != null && monsterImageHolder.monsterImages.ContainsKey(monster.textureName)){
            spriteToLoad = monsterImageHolder.monsterImages[monster.textureName];
        }
        // A monster whose IsLooked is false gets a glow, boss or normal, sized to the sprite's
        // native size; otherwise the glow is hidden.
        if(!monster.IsLooked()){
            if(monster.isBoss && glowEffect[id].sprite != glowBoss){
                glowEffect[id].sprite = glowBoss;
            } else if(!monster.isBoss && glowEffect[id].sprite != borderDefault){
                glowEffect[id].sprite = glowNormal;
            }
            glowEffect[id].SetNativeSize();
            glowEffect[id].gameObject.SetActive(true);
        } else {
            glowEffect[id].gameObject.SetActive(false);
        }
        // The border sprite and size change only when the monster type differs from what the slot
        // already shows, so repeated calls on the same slot leave the border untouched.
        if(monster.isBoss && monsterBorder[id].sprite != borderBoss){
            monsterBorder[id].sprite = borderBoss;
            monsterBorder[id].SetNativeSize();
        } else if(!monster.isBoss && monsterBorder[id].sprite != borderDefault){
            monsterBorder[id].sprite = borderDefault;
            monsterBorder[id].SetNativeSize();
        }
        // Ribbon tiers by normal kill count: below 10 none, 10-24 bronze, 25-49 silver, 50 or more
        // gold.
        if(monster.killCount[(int)MonsterSkill.TargetType.Normal] < 10){
            monsterRibbonNormal[id].gameObject.SetActive(false);
        } else if(monster.killCount[(int)MonsterSkill.TargetType.Normal] >= 10  && monster.killCount[(int)MonsterSkill.TargetType.Normal] < 25){
            monsterRibbonNormal[id].gameObject.SetActive(true);
            monsterRibbonNormal[id].sprite = ribbonNormaltBronze;
        } else if(monster.killCount[(int)MonsterSkill.TargetType.Normal] >= 25  && monster.killCount[(int)MonsterSkill.TargetType.Normal] < 50){
            monsterRibbonNormal[id].gameObject.SetActive(true);
            monsterRibbonNormal[id].sprite = ribbonNormaltSilver;
        } else if(monster.killCount[(int)MonsterSkill.TargetType.Normal] >= 50){
            monsterRibbonNormal[id].gameObject.SetActive(true);
            monsterRibbonNormal[id].sprite = ribbonNormaltGold;
        }
        // Lieutenant ribbons use the same thresholds on the lieutenant kill count; for example, 30
        // gives silver and 9 hides the ribbon.
        if(monster.killCount[(int)MonsterSkill.TargetType.Lieutenant] < 10){
            monsterRibbonLieutenant[id].gameObject.SetActive(false);
        } else if(monster.killCount[(int)MonsterSkill.TargetType.Lieutenant] >= 10  && monster.killCount[(int)MonsterSkill.TargetType.Lieutenant] < 25){
            monsterRibbonLieutenant[id].gameObject.SetActive(true);
            monsterRibbonLieutenant[id].sprite = ribbonLieutenantBronze;
        } else if(monster.killCount[(int)MonsterSkill.TargetType.Lieutenant] >= 25  && monster.killCount[(int)MonsterSkill.TargetType.Lieutenant] < 50){
            monsterRibbonLieutenant[id].gameObject.SetActive(true);
            monsterRibbonLieutenant[id].sprite = ribbonLieutenantSilver;
        } else if(monster.killCount[(int)MonsterSkill.TargetType.Lieutenant] >= 50){
            monsterRibbonLieutenant[id].gameObject.SetActive(true);
            monsterRibbonLieutenant[id].sprite = ribbonLieutenantGold;
        }
        monsterImage[id].sprite = spriteToLoad;
        containsMonster[id] = true;
        if(!tilesetBackground[id].isActiveAndEnabled){
            tilesetBackground[id].gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// Empties slot id by hiding its backdrop and every layer under it. When the backdrop is not
    /// active and enabled, including when a parent is inactive, nothing changes and the slot's flag
    /// keeps its value.
    /// </summary>
    public void ClearMonsterImage(int id){
        if(tilesetBackground[id].isActiveAndEnabled){
            tilesetBackground[id].gameObject.SetActive(false);
            containsMonster[id] = false;
        }
    }
    /// <summary>
    /// True from SetMonsterImages until a ClearMonsterImage call that finds the backdrop active.
    /// </summary>
    public bool ContainsMonster(int id){
        return containsMonster[id];
    }
}
