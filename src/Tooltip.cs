/*
 * Keeps one persistent tooltip manager that owns every hover and popup tooltip panel of the UI and
 * sends each show request to the right panel. Awake wires each nested panel struct to fixed slots
 * of the serialized Text, Image and Transform arrays. Callers use ShowTooltip, which waits half a
 * second in a coroutine and then, if the pointer is still over the same object, picks a panel by
 * the type or tag string in its args. Each panel struct fills its texts and images in SetData,
 * places itself through SetTooltipPosition or SetMapTooltipPosition on the shared instance, and
 * shows or hides itself in EnableTooltip and DisableTooltip. The item panels share
 * SetItemDescription for their stat rows, while HideTooltip and ReloadTooltip act on several
 * panels at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using I2.Loc;

/// <summary>
/// Holds the serialized UI references and one wrapper per tooltip kind. The wrappers are structs
/// stored in fields and their methods are called on those fields directly, so changes made in
/// SetData persist in the fields rather than in copies.
/// </summary>
public class Tooltip:MonoBehaviour {
    /// <summary>
    /// Backing field for the singleton, set by the first Awake or by the first read of inst.
    /// </summary>
    private static Tooltip _instance;
    /// <summary>
    /// Lazy accessor: when no instance is registered yet, it finds one in the scene and marks its
    /// GameObject to survive scene loads. The panel structs call it to reach the positioning
    /// methods and colours.
    /// </summary>
    public static Tooltip inst {
        get {
            if (_instance == null) {
                _instance = GameObject.FindObjectOfType<Tooltip>();
                DontDestroyOnLoad( _instance.gameObject );
            }
            return _instance;
        }
    }
    /// <summary>
    /// Keeps one instance across scene loads and then builds every panel wrapper. The index lists
    /// below are fixed slots in the inspector arrays, so reordering txts, imgs or trans changes
    /// which Text, Image or Transform each panel writes to.
    /// </summary>
    public void Awake() {
        if (_instance == null) {
            // This is the first instance - make it persist
            _instance = this;
            DontDestroyOnLoad(this);
        } else if (this != _instance) {
            // This must be a duplicate from a scene reload - DESTROY!
            Destroy(this.gameObject);
        }
        canvas = GetComponent<Canvas>();
        generalTooltip = new GeneralTooltip( trans[0], txts[0], txts[1] );
        // SkillTooltip takes trans[2] as the parent whose children become its stat rows. Texts 2,
        // 3 and 4 become title, description and level, and images 0, 1 and 5 become icon, progress
        // bar and element icon.
        skillTooltip = new SkillTooltip( trans[1], trans[2], txts.GetArrayElements( new int[] { 2, 3, 4 } ), imgs.GetArrayElements( new int[] { 0, 1, 5 } ) );
        newSkillTooltip = new NewSkillTooltip( trans[3], txts.GetArrayElements( new int[] { 5, 6 } ), imgs[2] );
        parametressTooltip = new ParametressTooltip( trans[4], txts.GetArrayElements( new int[] { 7, 8, 9, 10 } ), trans[5] );
        itemTooltip = new ItemTooltip(trans.GetArrayElements(new int[] { 6, 7, 8 }), txts.GetArrayElements(new int[] { 11, 12, 13 }));
        // Both compare panels receive txts[14] as their first text, which ItemTooltipWithCompare
        // stores as its description, so the two panels write to that one Text.
        comparedTooltipWithDescription = new ItemTooltipWithCompare(trans.GetArrayElements(new int[] { 9, 10, 11, 12 }), txts.GetArrayElements(new int[] { 14, 15, 16, 17 }), imgs[3], imgs[6]);
        comparedTooltip = new ItemTooltipWithCompare(trans.GetArrayElements(new int[] { 13, 14, 15, 16 }), txts.GetArrayElements(new int[] { 14, 18, 19, 20 }), imgs[4], imgs[7]);
        worldMapTooltip = new WorldMapTooltip(trans[17], imgs.GetArrayElements(new int[] { 8, 9, 10, 11, 12, 13, 15 }), imgs[14]);
        itemQuestTooltip = new QuestItemTooltip(trans[18], txts[21], trans[19], txts[22]);
        gemTooltip = new GemTooltip(trans.GetArrayElements(new int[] { 20, 21, 22 }), txts.GetArrayElements(new int[] { 23, 24, 25, 26 }));
        monsterSkillTooltip = new MonsterSkillTooltip(trans[23], trans[24], txts.GetArrayElements(new int[] { 27, 28 }), imgs.GetArrayElements(new int[] { 16, 17 }));
        // Clicking the first child of the new skill panel closes it. The EventTrigger already on
        // that child is reused if present, otherwise one is added.
        EventTrigger trigger = newSkillTooltip.tooltipObject.transform.GetChild(0).GetComponent<EventTrigger>() ?? newSkillTooltip.tooltipObject.transform.GetChild(0).gameObject.AddComponent<EventTrigger>();
        // Assigning a fresh list drops any entries already set on the trigger, leaving this click
        // handler as the only one.
        trigger.triggers = new List<EventTrigger.Entry>();
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerClick;
        entry.callback.AddListener( ( eventData ) => { newSkillTooltip.DisableTooltip(); } );
        trigger.triggers.Add( entry );
    }
    private SkillTooltip skillTooltip;
    private MonsterSkillTooltip monsterSkillTooltip;
    private GeneralTooltip generalTooltip;
    private NewSkillTooltip newSkillTooltip;
    private ParametressTooltip parametressTooltip;
    private ItemTooltip itemTooltip;
    private ItemTooltipWithCompare comparedTooltipWithDescription;
    private ItemTooltipWithCompare comparedTooltip;
    private WorldMapTooltip worldMapTooltip;
    private QuestItemTooltip itemQuestTooltip;
    /// <summary>
    /// Last pointer data passed to ShowTooltip. The delayed coroutine receives its own reference as
    /// a parameter.
    /// </summary>
    private BaseEventData eventData;
    private GemTooltip gemTooltip;
    private Canvas canvas;
    /// <summary>
    /// Seconds the pointer must stay over an object before its tooltip appears.
    /// </summary>
    private float timeDelay=0.5f;
    /// <summary>
    /// Pivot value used by both positioning methods: 1.1 puts the panel past its anchor on one
    /// side, and 1 - 1.1 = -0.1 puts it on the other.
    /// </summary>
    private float offset=1.1f;
    /// <summary>
    /// Instance ID of the object under the pointer at the latest ShowTooltip call; the delayed
    /// coroutine compares against it.
    /// </summary>
    private int objID;
    /// <summary>
    /// The pending delayed show, kept so that a newer request can stop it.
    /// </summary>
    private IEnumerator coroutine;

    [SerializeField]
    private Text[] txts;
    [SerializeField]
    private Image[] imgs;
    [SerializeField]
    private Transform[] trans;

    [System.NonSerialized]
    public Color32 enabledStatColor = new Color32(82, 62, 42, 255);
    [System.NonSerialized]
    public Color32 disableStatColor = new Color32(196, 163, 122, 255);


    #region Common functions for tooltip
    /// <summary>
    /// Entry point for hover tooltips. Any pending delayed show is stopped first, so only the
    /// latest request can open a panel. For example, hovering A and then B within 0.5 s cancels A's
    /// show and only B's panel appears. args[0] selects the panel: an InventoryCell,
    /// ActionBarButton or MonsterSkillData, or a tag string such as "world map tooltip",
    /// "SkillToolTip", "Health", "Mana", "GeneralTooltip", "NewQuestItem" or "NewSkill". Further
    /// values follow in later slots.
    /// </summary>
    public void ShowTooltip(PointerEventData eventData,params object[] args){
        this.eventData=eventData;
        if(eventData!=null&&eventData.pointerEnter!=null){
            // When eventData or its pointerEnter is null, objID keeps the value from the previous
            // call.
            objID=eventData.pointerEnter.GetInstanceID();
        }
        if(coroutine!=null){
            StopCoroutine(coroutine);
        }
        // Each call starts a new enumerator; keeping it in coroutine lets the next call stop
        // exactly this one.
        coroutine=ShowTooltipWithDelay(timeDelay,eventData,args);
        StartCoroutine(coroutine);
    }

    /// <summary>
    /// Waits, then dispatches on args, and finally sets coroutine back to null so that ShowTooltip
    /// sees nothing pending.
    /// </summary>
    IEnumerator ShowTooltipWithDelay(float time,PointerEventData eventData,params object[] args)
    {
        yield return new WaitForSeconds(time);
        // After the wait, the pointer must still be over the object recorded by ShowTooltip. If it
        // moved to another object in the meantime, nothing in this block opens.
        if(eventData!=null&&eventData.pointerEnter!=null&&objID==eventData.pointerEnter.GetInstanceID()&&args!=null){
            // Inventory cells are handled by item type: skills, consumables, sealed or
            // miscellaneous items, each equipable slot type, and any other item with the general
            // name and description panel. An empty cell shows nothing.
            if(args[0] is InventoryCell){
                InventoryCell temp=args[0] as InventoryCell;
                if(temp.item!=null){
                    if(temp.item is SkillItem){
                        // Passing false makes the skill panel follow the pointer-side rule of
                        // SetTooltipPosition instead of sitting centred above the cell.
                        skillTooltip.SetData(((SkillItem)temp.item).skill,eventData,false);
                        skillTooltip.EnableTooltip();
                    }
                    else if(temp.item is ConsumableItem){
                        parametressTooltip.SetData(temp.item,eventData);
                        parametressTooltip.EnableTooltip();
                    }
                    else if(temp.item is SealedItem || temp.item.IsOrInherits<Miscellaneous>()){
                        parametressTooltip.SetData(temp.item,eventData);
                        parametressTooltip.EnableTooltip();
                    }
                    else if(temp.item.IsOrInherits<EquipableItem>()){
                        if(temp.item is Helmet){

                            // When the hovered item is the worn helmet, it is compared with
                            // itself, so every stat difference comes out as 0.
                            if(Global.player.helmet==null || temp.item==Global.player.helmet){
                                comparedTooltip.SetData(temp.item as EquipableItem,Global.player.helmet,eventData);
                                comparedTooltip.EnableTooltip();
                            }
                            else {
                                comparedTooltip.SetData(temp.item as EquipableItem,Global.player.helmet,eventData);
                                comparedTooltip.EnableTooltip();
                            }
                        }
                        else if(temp.item is Armor){
                            if(Global.player.armor==null || temp.item==Global.player.armor){
                                comparedTooltip.SetData(temp.item as EquipableItem,Global.player.armor,eventData);
                                comparedTooltip.EnableTooltip();
                            }
                            else {
                                comparedTooltip.SetData(temp.item as EquipableItem,Global.player.armor,eventData);
                                comparedTooltip.EnableTooltip();
                            }
                        }
                        else if(temp.item is Amulet ){
                            itemTooltip.SetData(temp.item as EquipableItem,Global.player.amulet,eventData);
                            itemTooltip.EnableTooltip();
                        }
                        else if(temp.item is Gem){
                            // Gems get their own panel, which also prints the gem's buff message.
                            gemTooltip.SetData(temp.item as EquipableItem,Global.player.gem,eventData);
                            gemTooltip.EnableTooltip();
                        }
                        else if(temp.item is Shield){
                            if(Global.player.leftHand==null || temp.item==Global.player.leftHand){
                                comparedTooltip.SetData(temp.item as EquipableItem,Global.player.leftHand,eventData);
                                comparedTooltip.EnableTooltip();
                            }
                            else {
                                comparedTooltip.SetData(temp.item as EquipableItem,Global.player.leftHand,eventData);
                                comparedTooltip.EnableTooltip();
                            }
                        }
                        else if(temp.item is Ring){
                            if(Global.player.ringL==null || temp.item==Global.player.ringL){
                                itemTooltip.SetData(temp.item as EquipableItem,Global.player.ringL,eventData);
                                itemTooltip.EnableTooltip();
                            }
                            else if(Global.player.ringR==null || temp.item==Global.player.ringR){
                                itemTooltip.SetData(temp.item as EquipableItem,Global.player.ringR,eventData);
                                itemTooltip.EnableTooltip();
                            }
                            else {
                                itemTooltip.SetData(temp.item as EquipableItem,Global.player.ringL,eventData);
                                itemTooltip.EnableTooltip();
                            }
                        }
                        else if(temp.item is Weapon){
                            comparedTooltip.SetData(temp.item as EquipableItem,Global.player.rightHand,eventData);
                            comparedTooltip.EnableTooltip();
                        }
                    }
                    else {
                        generalTooltip.SetData(temp.item.itemName,temp.item.description,eventData);
                        generalTooltip.EnableTooltip();
                    }
                }
            }
            else if(args[0] is ActionBarButton){
                ActionBarButton temp=args[0] as ActionBarButton;
                if(temp.potion!=null){
                    parametressTooltip.SetData(temp.potion,eventData,new Vector2(0.5f,-0.25f));
                    parametressTooltip.EnableTooltip();
                }
                else if(temp.skill!=null){
                    // The default position=true pins the skill panel centred above the button.
                    skillTooltip.SetData(temp.skill,eventData);
                    skillTooltip.EnableTooltip();
                }
            }
            else if(args[0] is MonsterSkillData){
                MonsterSkillData temp = args[0] as MonsterSkillData;
                // args[1] is cast to int and passed as the monster type; the value 1 raises the
                // loaded skill to level 10.
                monsterSkillTooltip.SetData(temp,(int)args[1],eventData);
                monsterSkillTooltip.EnableTooltip();
            }
            else if(args[0] != null&&args[0].ToString()== "world map tooltip") {
                // For world map levels, args[1] is the index into Global.gameLevels and args[2]
                // chooses free players (true) or captured ones (false).
                worldMapTooltip.SetData(eventData, (int)args[1],(bool)args[2]);
                worldMapTooltip.EnableTooltip();
            } else if (args[0] != null && args[0].ToString() == "SkillToolTip" && args[1] is int || args.Length > 1 && args[1] is BaseSkill) {
                if(args[1] is BaseSkill) {
                    skillTooltip.SetData(args[1] as BaseSkill, eventData, false);
                    skillTooltip.EnableTooltip();
                } else {
                    // For buff icons, args[1] indexes ActionBar.inst.buffList, and every branch
                    // repeats the bounds and null check, so an index past the list opens nothing.
                    // The order decides the text: gem buffs first, then roulette buffs, then
                    // non-skill buffs whose name is not in the skill book (shown as their item),
                    // then the crystal buff, then any other buff described by its effect and its
                    // localized skill name.
                    if (ActionBar.inst.buffList.Count > (int)args[1] && ActionBar.inst.buffList[(int)args[1]] != null && ActionBar.inst.buffList[(int)args[1]].effectSource == BuffEffectSource.Gem) {
                        // Gem and roulette buffs pass their stored message, the hovered object and
                        // a localized heading to ToolTip.inst.ShowToolTip instead of using a panel
                        // of this class.
                        ToolTip.inst.ShowToolTip(ActionBar.inst.buffList[(int)args[1]].message, eventData.pointerEnter.transform.gameObject, 4, true, string.Format(ScriptLocalization.Get("Gem buff")));
                    } else if (ActionBar.inst.buffList.Count > (int)args[1] && ActionBar.inst.buffList[(int)args[1]] != null && ActionBar.inst.buffList[(int)args[1]].effectSource == BuffEffectSource.Roulette) {
                        ToolTip.inst.ShowToolTip(ActionBar.inst.buffList[(int)args[1]].message, eventData.pointerEnter.transform.gameObject, 4, true, string.Format(ScriptLocalization.Get("Roulette buff")));
                    } else if (ActionBar.inst.buffList.Count > (int)args[1] && ActionBar.inst.buffList[(int)args[1]] != null && SkillBook.inst.GetSkill(ActionBar.inst.buffList[(int)args[1]].skillName) == null && ActionBar.inst.buffList[(int)args[1]].effectSource != BuffEffectSource.Skill) {
                        // The buff's item is shown in the parameter panel, so its price,
                        // description and level requirement appear.
                        parametressTooltip.SetData(ActionBar.inst.buffList[(int)args[1]].item, eventData);
                        parametressTooltip.EnableTooltip();
                    } else if(ActionBar.inst.buffList.Count > (int)args[1] && ActionBar.inst.buffList[(int)args[1]] != null && ActionBar.inst.buffList[(int)args[1]].effectSource == BuffEffectSource.Skill && ActionBar.inst.buffList[(int)args[1]].skillName == "Crystal Buff") {
                        // The crystal buff shows its effect description under a localized heading
                        // of its own rather than its skill name.
                        ToolTip.inst.ShowToolTip(ActionBar.inst.buffList[(int)args[1]].effectDescription(), eventData.pointerEnter.transform.gameObject, 4, true, string.Format(ScriptLocalization.Get("Crystal buff")));
                    } else if(ActionBar.inst.buffList.Count > (int)args[1] && ActionBar.inst.buffList[(int)args[1]] != null) {
                        ToolTip.inst.ShowToolTip(ActionBar.inst.buffList[(int)args[1]].effectDescription(), eventData.pointerEnter.transform.gameObject, 4, true, string.Format(ScriptLocalization.Get(ActionBar.inst.buffList[(int)args[1]].skillName)));
                    }
                }
            }else if(args!=null && (string)args[0]=="Health"){
                generalTooltip.SetData((string)args[0],string.Format(ScriptLocalization.Get("Player has mana or healt"),((int)args[1]).ToString(),Global.player.health.max.ToString(),(string.Format(ScriptLocalization.Get("health")))),eventData);
                generalTooltip.EnableTooltip();
            }else if(args!=null && (string)args[0]=="Mana"){
                generalTooltip.SetData((string)args[0],string.Format(ScriptLocalization.Get("Player has mana or healt"),((int)args[1]).ToString(),Global.player.mana.max.ToString(),(string.Format(ScriptLocalization.Get("mana")))),eventData);
                generalTooltip.EnableTooltip();
            }else if(args!=null && (string)args[0]=="GeneralTooltip"){
                // For free text, args[1] is the title and args[2] the description.
                generalTooltip.SetData((string)args[1],(string)args[2],eventData);
                generalTooltip.EnableTooltip();
            }
        }else if(args[0] != null && args[0].ToString() == "NewQuestItem"){
            // The quest panel gets null eventData, so it keeps its current position and its
            // HideObjectWithDelay is set to 2.
            itemQuestTooltip.SetData(args[1] as QuestItem, null);
            itemQuestTooltip.EnableTooltip();
        }else if (args[0] != null && args[0].ToString() == "NewSkill"){
            // The player's actions are cleared before the new skill announcement opens. Its
            // EnableTooltip then blocks path recreation, the inventory and the dungeon map until
            // the panel is clicked away.
            Global.player.ClearActions();
            newSkillTooltip.SetData(args[1] as BaseSkill);
            newSkillTooltip.EnableTooltip();
        }
        // Clearing the field marks that no delayed show is pending.
        coroutine = null;
    }

    /// <summary>
    /// Refreshes whichever of the compare, parameter and item panels is open with new item data;
    /// closed panels are not touched. The compare and item panels get null eventData, so
    /// SetTooltipPosition returns at once and they stay where they are.
    /// </summary>
    public void ReloadTooltip(BaseItem item,BaseItem comparedItem=null,PointerEventData eventdata=null,Vector2 pivotPosition=new Vector2()){
        if(comparedTooltip.tooltipObject.gameObject.activeSelf){
            comparedTooltip.SetData(item as EquipableItem,comparedItem as EquipableItem, null);
        }
        if(parametressTooltip.tooltipObject.gameObject.activeSelf){
            // An equipable item in the parameter panel gets null eventData, which sets its
            // auto-hide delay to 2. Other items are cast to ConsumableItem and keep the caller's
            // eventdata and pivot.
            if(item is EquipableItem){
                parametressTooltip.SetData(item as EquipableItem, null);
            }
            else {
                parametressTooltip.SetData(item as ConsumableItem,eventdata,pivotPosition);
            }
        }
        if(itemTooltip.tooltipObject.gameObject.activeSelf){
            itemTooltip.SetData(item as EquipableItem, comparedItem as EquipableItem, null);
        }
    }

    /// <summary>
    /// Closes every panel except the quest item panel. Each DisableTooltip only deactivates its
    /// object, except the new skill panel's, which also lifts the blocks on inventory and map.
    /// </summary>
    public void HideTooltip(){
        generalTooltip.DisableTooltip();
        newSkillTooltip.DisableTooltip();
        parametressTooltip.DisableTooltip();
        skillTooltip.DisableTooltip();
        monsterSkillTooltip.DisableTooltip();
        itemTooltip.DisableTooltip();
        gemTooltip.DisableTooltip();
        comparedTooltipWithDescription.DisableTooltip();
        comparedTooltip.DisableTooltip();
        worldMapTooltip.DisableTooltip();
    }

    /// <summary>
    /// Places a panel beside the hovered object on the side facing the screen centre. The pointer
    /// position and the canvas centre are turned into world points with the UI camera and compared
    /// per axis. With offset 1.1, a pointer left of centre gives pivot x = -0.1, so the panel
    /// extends to the right of the object, and a pointer right of centre gives 1.1, so it extends
    /// left. The vertical axis works the same way, so a pointer below centre puts the panel above.
    /// Null eventData or pointerEnter leaves the panel untouched.
    /// </summary>
    public void SetTooltipPosition(RectTransform source,PointerEventData eventData){
        if(eventData!=null && eventData.pointerEnter!=null){
            Vector3 mousePosition = Global.uiCamera.ScreenToWorldPoint(new Vector3(eventData.position.x, eventData.position.y, this.transform.position.z));
            Vector3 sizeCamera = Global.uiCamera.ScreenToWorldPoint(new Vector3(canvas.pixelRect.center.x, canvas.pixelRect.center.y,Global.uiCamera.nearClipPlane));
            sizeCamera.z = source.transform.position.z;
            source.pivot = new Vector2(mousePosition.x < sizeCamera.x ? -offset+1: offset, mousePosition.y<sizeCamera.y ? -offset+1: offset);
            // The panel is placed on the hovered object's position, not on the pointer's.
            source.position=eventData.pointerEnter.transform.position;
        }
    }

    /// <summary>
    /// Map variant of the positioning rule. The centre comes from the main camera's viewport
    /// midpoint, and the panel is placed at the pointer's world point rather than on an object.
    /// This method reads eventData without a null check, so callers must pass it.
    /// </summary>
    public void SetMapTooltipPosition(RectTransform source, PointerEventData eventData) {
        Vector3 mousePosition = Global.uiCamera.ScreenToWorldPoint(new Vector3(eventData.position.x, eventData.position.y, this.transform.position.z));
        Vector3 sizeCamera = Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 0));
        source.pivot = new Vector2(mousePosition.x < sizeCamera.x ? -offset + 1 : offset, mousePosition.y < sizeCamera.y ? -offset + 1 : offset);
        source.position = mousePosition;
    }
    #endregion


    #region Specific functions for some tooltips
    //fill stat rows of an item tooltip, the last row holds durability
    private ItemTooltipDescription[] SetItemDescription(EquipableItem item, EquipableItem comparedItem, ItemTooltipDescription[] descriptions) {
        // Expects ItemStatDescription to return name/value pairs followed by a Durability object,
        // and fills descriptions.Length - 1 rows from those pairs. For example, with 4 rows, rows
        // 0-2 read itemStats[0..5] two at a time and row 3 gets durability. The difference is 0
        // for unidentified items, the raw value when nothing is compared, and otherwise item minus
        // compared, so 12 against 9 gives 3.
        object[] itemStats = item.ItemStatDescription();
        object[] comparedStats = comparedItem == null ? null : comparedItem.ItemStatDescription();
        int statIndex = 0;
        for (int i = 0; i < descriptions.Length - 1; i++) {
            int difference;
            if (!item.isIdentified) {
                difference = 0;
            } else if (comparedStats == null) {
                difference = (int)itemStats[statIndex + 1];
            } else {
                difference = (int)itemStats[statIndex + 1] - (int)comparedStats[statIndex + 1];
            }
            // Unidentified items hide every value behind "?".
            string value = item.isIdentified ? itemStats[statIndex + 1].ToString() : "?";
            descriptions[i].SetData(itemStats[statIndex].ToString(), value, difference);
            statIndex += 2;
        }
        Durability durability = itemStats[itemStats.Length - 1] as Durability;
        string durabilityText = item.isIdentified ? durability.current + "/" + durability.initial : "?/?";
        // The durability difference compares initial durability only. For example, 40/50 against a
        // worn item with an initial durability of 60 gives -10.
        int durabilityDifference = (comparedStats == null || !item.isIdentified) ? 0 : durability.initial - ((Durability)comparedStats[comparedStats.Length - 1]).initial;
        // The last row is titled with the localized "Durability", lowercased.
        descriptions[descriptions.Length - 1].SetData(ScriptLocalization.Get("Durability").ToLower(), durabilityText, durabilityDifference);
        return descriptions;
    }
    #endregion

    /// <summary>
    /// Title and description panel; the RectTransform of child 0 is the part that gets positioned.
    /// </summary>
    private struct GeneralTooltip {
        private GameObject tooltipObject;
        private Text title;
        private Text description;
        private RectTransform rTransform;

        private Vector3
            defaultSize;

        public GeneralTooltip( Transform tooltipObject, Text title, Text description ) {
            this.tooltipObject = tooltipObject.gameObject;
            this.title = title;
            this.description = description;
            // defaultSize is child 0's scale at construction and is handed to OpenWindowAnimation
            // each time the panel opens.
            this.defaultSize = tooltipObject.transform.GetChild( 0 ).gameObject.transform.localScale;
            rTransform = tooltipObject.GetChild( 0 ).gameObject.GetComponent<RectTransform>();
        }

        public void SetData( string title, string description, PointerEventData eventData ) {
            this.title.text = title;
            this.description.text = description;
            Tooltip.inst.SetTooltipPosition( rTransform, eventData );
        }

        public void EnableTooltip() {
            // The object is activated before the open animation is started on its first child.
            tooltipObject.SetActive( true );
            tooltipObject.transform.GetChild( 0 ).gameObject.OpenWindowAnimation( defaultSize );
        }

        public void DisableTooltip() {
            tooltipObject.SetActive( false );
        }
    }

    /// <summary>
    /// Player skill panel with title, description, level, icon, element, experience bar and stat
    /// rows built from the children of skillInfo. SetData uses the rows as 0 damage, 1 cost, 2
    /// cooldown, 3 duration, 4 radius and 5 range, so skillInfo needs at least six children.
    /// </summary>
    private struct SkillTooltip {
        private GameObject tooltipObject;
        private Text title;
        private Text description;
        private RectTransform rectTransform;
        private SkillDescription[] descriptions;
        private Image skillImage;
        private Image progressBar;
        private Image elementImage;
        private Text level;
        private VerticalLayoutGroup layout;

        private Vector3
            defaultSize;

        public SkillTooltip( Transform tooltipObject, Transform skillInfo, Text[] txts, Image[] imgs ) {
            this.tooltipObject = tooltipObject.gameObject;
            this.defaultSize = tooltipObject.transform.GetChild( 0 ).gameObject.transform.localScale;
            title = txts[0];
            description = txts[1];
            level = txts[2];
            rectTransform = tooltipObject.GetChild( 0 ).gameObject.GetComponent<RectTransform>();
            skillImage = imgs[0];
            progressBar=imgs[1];
            elementImage=imgs[2];
            layout = tooltipObject.GetComponentInChildren<VerticalLayoutGroup>();
            descriptions = new SkillDescription[skillInfo.childCount];
            for ( int i = 0; i < descriptions.Length; i++ ) {
                descriptions[i] = new SkillDescription( skillInfo.GetChild( i ).gameObject );
            }
        }

        public void SetData(BaseSkill skill, PointerEventData eventData,bool position=true)
        {
            title.text = ScriptLocalization.Get(skill.name);
            description.text = skill.GetSkillDescription();
            level.text = skill.level.ToString();
            // For a current-level tooltip, the progress bar reads experience from the skill book's
            // copy with the same name, and the last match wins. With nextLevelTooltip set, the
            // passed skill itself is used.
            BaseSkill ourClientSkill = skill;
            if (!skill.nextLevelTooltip)
            {
                for (int i = 0; i < SkillBook.inst.allSkills.Count; i++)
                {
                    if (SkillBook.inst.allSkills[i].name == skill.name)
                    {
                        ourClientSkill = SkillBook.inst.allSkills[i];
                    }
                }
            }
            // The fill is experience plus dungeon gain, divided by the experience needed for the
            // level.
            progressBar.fillAmount = (ourClientSkill.experience + ourClientSkill.experienceGainInDungeon)/ ourClientSkill.experienceForLevel;
            skillImage.sprite = skill.skillImage;
            elementImage.sprite = skill.elementImage;

            // The damage range is the player's minimum and maximum skill damage, each scaled by
            // the first effect's modifier, rounded and raised to at least 1. For example, 10-16
            // with modifier 1.5 shows "15 - 24".
            int minDamage = Global.player.GetMinSkillDamage(skill.damageType, true);
            minDamage = Mathf.RoundToInt(minDamage * skill.effect[0].modifier);
            if (minDamage <= 0)
            {
                minDamage = 1;
            }
            int maxDamage = Global.player.GetMaxSkillDamage(skill.damageType);
            maxDamage = Mathf.RoundToInt(maxDamage * skill.effect[0].modifier);
            if(maxDamage <= 0)
            {
                maxDamage = 1;
            }
            // The damage row is hidden when the first modifier is 0 or below, and also for
            // Execution, Magic Shield and the two Leech skills. Leap shows it only at max level.
            if (skill.effect[0].modifier <= 0)
            {
                descriptions[0].gameObject.SetActive(false);
            }
            else if (skill.name == "Execution")
            {
                descriptions[0].gameObject.SetActive(false);
            }
            else if (skill.name == "Leap")
            {
                // At max level, Leap shows a quarter of the player's weapon-free minimum and
                // maximum damage, so 20-40 gives "5 - 10". It writes level 1 into the skill book's
                // Stomp entry, and that value stays set after this call.
                if (skill.maxLevel)
                {
                    BaseSkill skill2 = SkillBook.inst.GetSkill("Stomp");
                    skill2.level = 1;
                    minDamage = Global.player.GetMinDamage(WeaponDamageType.None, true, false, false);
                    minDamage = Mathf.RoundToInt(minDamage * 0.25f);
                    maxDamage = Global.player.GetMaxDamage(WeaponDamageType.None, false, false);
                    maxDamage = Mathf.RoundToInt(maxDamage * 0.25f);
                    // A single number is shown when both ends match or when the minimum is 0 or
                    // below.
                    descriptions[0].value.text = (minDamage != maxDamage && minDamage > 0) ? minDamage + " - " + maxDamage : maxDamage.ToString();
                    descriptions[0].gameObject.SetActive(true);
                }
                else
                {
                    descriptions[0].gameObject.SetActive(false);
                }
            }
            else if (skill.name == "Magic Shield" || skill.name == "Leech Life" || skill.name == "Leech Mana")
            {
                descriptions[0].gameObject.SetActive(false);
            }
            else
            {
                descriptions[0].value.text = (minDamage != maxDamage && minDamage > 0) ? minDamage + " - " + maxDamage : maxDamage.ToString();
                // In the general case, the damage row appears only for harmful skills.
                descriptions[0].gameObject.SetActive((skill.damageData.isHarmful));
            }
            // Mana cost is shown when non-zero, otherwise health cost; the row hides when the
            // shown text is "0".
            descriptions[1].value.text = skill.manaCost != 0 ? skill.manaCost.ToString() : skill.healthCost.ToString();
            descriptions[1].title.text = skill.manaCost != 0 ? ScriptLocalization.Get("MANA COST") : ScriptLocalization.Get("HEALTH COST");
            descriptions[1].gameObject.SetActive((descriptions[1].value.text != "0"));

            //special cases for our skills
            if (skill.name == "Arcane Blast")
            {
                // For Arcane Blast, row 4 shows an action parameter (index 2 at max level, 1
                // otherwise), while its visibility still follows radius. Range always shows,
                // printing the localized "inf" when it equals int.MaxValue.
                descriptions[2].value.text = skill.initialCooldown.ToString();
                descriptions[2].gameObject.SetActive((skill.initialCooldown > 0));
                descriptions[3].value.text = skill.effect[0].intitialDuration.ToString();
                descriptions[3].gameObject.SetActive((skill.effect[0].intitialDuration > 0));
                // If the first effect has no duration, the first later effect with a non-zero
                // duration fills the duration row.
                if (skill.effect.Count > 1 && skill.effect[0].intitialDuration == 0)
                {
                    for (int i = 0; i < skill.effect.Count; i++)
                    {
                        if (skill.effect[i].intitialDuration != 0)
                        {
                            descriptions[3].value.text = skill.effect[i].intitialDuration.ToString();
                            descriptions[3].gameObject.SetActive((skill.effect[i].intitialDuration > 0));
                            break;
                        }
                    }
                }
                if (skill.maxLevel)
                {
                    descriptions[4].value.text = skill.actionParams[2].ToString();
                }
                else
                {
                    descriptions[4].value.text = skill.actionParams[1].ToString();
                }
                descriptions[4].gameObject.SetActive((skill.radius > 0));
                descriptions[5].value.text = skill.range == int.MaxValue ? ScriptLocalization.Get("inf") : skill.range.ToString();
                descriptions[5].gameObject.SetActive(true);
            }
            else if (skill.name == "Heal Wounds")
            {
                // Heal Wounds shows a fixed cooldown text, visible only when initialCooldown is
                // positive, and hides duration, radius and range.
                descriptions[2].value.text = "6";
                descriptions[2].gameObject.SetActive((skill.initialCooldown > 0));
                descriptions[3].gameObject.SetActive(false);
                descriptions[4].gameObject.SetActive(false);
                descriptions[5].gameObject.SetActive(false);
            }
            else if (skill.name == "Bone Wall")
            {
                descriptions[2].value.text = skill.initialCooldown.ToString();
                descriptions[2].gameObject.SetActive((skill.initialCooldown > 0));
                // Bone Wall's duration row reads actionParams[3] cast to int instead of an effect
                // duration.
                descriptions[3].value.text = ((int)skill.actionParams[3]).ToString();
                descriptions[3].gameObject.SetActive(true);
                descriptions[4].value.text = skill.radius == int.MaxValue ? ScriptLocalization.Get("inf") : skill.radius.ToString();
                descriptions[4].gameObject.SetActive((skill.radius > 0));
                descriptions[5].value.text = skill.range == int.MaxValue ? ScriptLocalization.Get("inf") : skill.range.ToString();
                descriptions[5].gameObject.SetActive((skill.range > 0));
            }
            else if(skill.name == "Counterattack" || skill.name == "Riposte")
            {
                // Counterattack and Riposte hide cooldown and duration and show only radius and
                // range.
                descriptions[2].gameObject.SetActive(false);
                descriptions[3].gameObject.SetActive(false);
                descriptions[4].value.text = skill.radius == int.MaxValue ? ScriptLocalization.Get("inf") : skill.radius.ToString();
                descriptions[4].gameObject.SetActive((skill.radius > 0));
                descriptions[5].value.text = skill.range == int.MaxValue ? ScriptLocalization.Get("inf") : skill.range.ToString();
                descriptions[5].gameObject.SetActive((skill.range > 0));
            }
            else if(skill.name == "Meteorite")
            {
                descriptions[2].value.text = skill.initialCooldown.ToString();
                descriptions[2].gameObject.SetActive((skill.initialCooldown > 0));
                descriptions[3].value.text = skill.effect[0].intitialDuration.ToString();
                descriptions[3].gameObject.SetActive((skill.effect[0].intitialDuration > 0));
                // At max level, Meteorite takes the duration of upgraded normal effect 0, or of
                // upgraded gold effect 1 for a gold skill, when that effect exists and is
                // non-zero.
                if (skill.maxLevel && !skill.isGoldSkill)
                {
                    if (skill.upgradedNormalEffects[0] != null && skill.upgradedNormalEffects[0].intitialDuration != 0)
                    {
                        descriptions[3].value.text = skill.upgradedNormalEffects[0].intitialDuration.ToString();
                        descriptions[3].gameObject.SetActive((skill.upgradedNormalEffects[0].intitialDuration > 0));
                    }
                }else if(skill.maxLevel && skill.isGoldSkill && skill.upgradedGoldEffects[1]!=null && skill.upgradedGoldEffects[1].intitialDuration != 0)
                {
                    descriptions[3].value.text = skill.upgradedGoldEffects[1].intitialDuration.ToString();
                    descriptions[3].gameObject.SetActive((skill.upgradedGoldEffects[1].intitialDuration > 0));
                }
                descriptions[4].value.text = skill.radius == int.MaxValue ? ScriptLocalization.Get("inf") : skill.radius.ToString();
                descriptions[4].gameObject.SetActive((skill.radius > 0));
                descriptions[5].value.text = skill.range == int.MaxValue ? ScriptLocalization.Get("inf") : skill.range.ToString();
                descriptions[5].gameObject.SetActive((skill.range > 0));
            }
            else
            {
                // Default path: cooldown, first non-zero effect duration, radius and range, each
                // row hidden at 0. int.MaxValue prints the localized "inf".
                descriptions[2].value.text = skill.initialCooldown.ToString();
                descriptions[2].gameObject.SetActive((skill.initialCooldown > 0));
                descriptions[3].value.text = skill.effect[0].intitialDuration.ToString();
                descriptions[3].gameObject.SetActive((skill.effect[0].intitialDuration > 0));
                if (skill.effect.Count > 1 && skill.effect[0].intitialDuration == 0)
                {
                    for (int i = 0; i < skill.effect.Count; i++)
                    {
                        if (skill.effect[i].intitialDuration != 0)
                        {
                            descriptions[3].value.text = skill.effect[i].intitialDuration.ToString();
                            descriptions[3].gameObject.SetActive((skill.effect[i].intitialDuration > 0));
                            break;
                        }
                    }
                }
                descriptions[4].value.text = skill.radius == int.MaxValue ? ScriptLocalization.Get("inf") : skill.radius.ToString();
                descriptions[4].gameObject.SetActive((skill.radius > 0));
                descriptions[5].value.text = skill.range == int.MaxValue ? ScriptLocalization.Get("inf") : skill.range.ToString();
                descriptions[5].gameObject.SetActive((skill.range > 0));
                
            }

            // The checks below run after the per-skill block and override it; self-targeted skills
            // and Whirlwind lose the range row.
            if ((skill.skillTypes.Contains(SkillType.SelfTarget)) || skill.name == "Whirlwind")
            {
                descriptions[5].gameObject.SetActive(false);
            }
            // At max level these three skills take their duration from upgraded effect 0, gold or
            // normal according to isGoldSkill. Below max level, the value set earlier stays.
            if (skill.name == "Leech Life" || skill.name == "Leech Mana" || skill.name == "Frost Bolt")
            {
                if (skill.isGoldSkill)
                {
                    if (skill.maxLevel)
                    {
                        descriptions[3].value.text = skill.upgradedGoldEffects[0].intitialDuration.ToString();
                        descriptions[3].gameObject.SetActive((skill.upgradedGoldEffects[0].intitialDuration > 0));
                    }
                }
                else
                {
                    if (skill.maxLevel)
                    {
                        descriptions[3].value.text = skill.upgradedNormalEffects[0].intitialDuration.ToString();
                        descriptions[3].gameObject.SetActive((skill.upgradedNormalEffects[0].intitialDuration > 0));
                    }
                }
            }
            // Scorch and Ice Nova read the second effect of their gold or normal effect list at
            // every level.
            if (skill.name == "Scorch" || skill.name == "Ice Nova")
            {
                if (skill.isGoldSkill)
                {
                    descriptions[3].value.text = skill.goldEffects[1].intitialDuration.ToString();
                    descriptions[3].gameObject.SetActive((skill.goldEffects[1].intitialDuration > 0));
                }
                else
                {
                    descriptions[3].value.text = skill.normalEffects[1].intitialDuration.ToString();
                    descriptions[3].gameObject.SetActive((skill.normalEffects[1].intitialDuration > 0));
                }
            }
            // At max level, Leap shows the duration of Stomp's second normal effect and Stomp's
            // radius, again after setting Stomp to level 1. Otherwise both rows hide.
            if (skill.name == "Leap")
            {
                if (skill.maxLevel)
                {
                    BaseSkill skill2 = SkillBook.inst.GetSkill("Stomp");
                    skill2.level = 1;
                    descriptions[3].value.text = skill2.normalEffects[1].intitialDuration.ToString();
                    descriptions[3].gameObject.SetActive(true);
                    descriptions[4].value.text = skill2.radius.ToString();
                    descriptions[4].gameObject.SetActive(true);
                }
                else
                {
                    descriptions[3].gameObject.SetActive(false);
                    descriptions[4].gameObject.SetActive(false);
                }
            }
            if(skill.name == "Bear Trap")
            {
                if (skill.maxLevel)
                {
                    // At max level, Bear Trap shows its second effect's duration minus one, so 4
                    // shows 3. Otherwise the row hides.
                    descriptions[3].value.text = (skill.effect[1].intitialDuration - 1).ToString();
                    descriptions[3].gameObject.SetActive(true);
                }
                else
                {
                    descriptions[3].gameObject.SetActive(false);
                }
            }
            if(skill.name == "Stomp")
            {
                descriptions[5].gameObject.SetActive(false);
            }
            int activeDescriptionCount = 0;
            for (int i = 0; i < descriptions.Length; i++)
            {
                if (descriptions[i].gameObject.activeSelf)
                {
                    activeDescriptionCount++;
                }
            }
            // With position true, the panel is pinned centred above the hovered object with pivot
            // (0.5, -0.3), which needs non-null eventData and pointerEnter. With position false,
            // it uses the pointer-side rule.
            if (position)
            {
                rectTransform.pivot = new Vector2(0.5f, -0.3f);
                tooltipObject.transform.GetChild(0).position = eventData.pointerEnter.gameObject.transform.position;
            }
            else
            {
                Tooltip.inst.SetTooltipPosition(rectTransform, eventData);
            }
        }

        public void EnableTooltip() {
            tooltipObject.SetActive( true );
            tooltipObject.transform.GetChild( 0 ).gameObject.OpenWindowAnimation(defaultSize);
        }

        public void DisableTooltip() {
            tooltipObject.SetActive( false );
        }
    }

    /// <summary>
    /// Monster skill panel with the same six-row layout as the player panel, but its values come
    /// from the parameters of MonsterSkillData.
    /// </summary>
    private struct MonsterSkillTooltip
    {
        private GameObject tooltipObject;
        private Text title;
        private Text description;
        private RectTransform rectTransform;
        private SkillDescription[] descriptions;
        private Image skillImage;
        private Image elementImage;

        private VerticalLayoutGroup layout;

        private Vector3
            defaultSize;

        public MonsterSkillTooltip(Transform tooltipObject, Transform skillInfo, Text[] txts, Image[] imgs)
        {
            this.tooltipObject = tooltipObject.gameObject;
            this.defaultSize = tooltipObject.transform.GetChild(0).gameObject.transform.localScale;
            this.title = txts[0];
            this.description = txts[1];
            this.rectTransform = tooltipObject.GetChild(0).gameObject.GetComponent<RectTransform>();
            this.skillImage = imgs[0];
            this.elementImage = imgs[1];
            this.layout = tooltipObject.GetComponentInChildren<VerticalLayoutGroup>();
            this.descriptions = new SkillDescription[skillInfo.childCount];
            for (int i = 0; i < descriptions.Length; i++)
            {
                descriptions[i] = new SkillDescription(skillInfo.GetChild(i).gameObject);
            }
        }

        public void SetData(MonsterSkillData skill, int monsterType, PointerEventData eventData, bool position=true)
        {
            // The panel is positioned by the pointer-side rule before any text is filled.
            Tooltip.inst.SetTooltipPosition(rectTransform, eventData);
            title.text = ScriptLocalization.Get(skill.skillName);
            BaseSkill temp = null;
            // Most names load a BaseSkill from the text asset at Resources path "Skills/<name>"
            // through SaveManager. Five names are instead built here with one zero-duration enemy
            // effect, a name and an icon name.
            if (skill.skillName != "Respawn" && skill.skillName != "Werewolf Summon" && skill.skillName != "Crazed Miner Monster Spawn" && skill.skillName!="Gem Spawn" && skill.skillName!="Miners Dynamite")
            {
                temp = SaveManager.inst.Deserialize<BaseSkill>(Resources.Load<TextAsset>("Skills/" + skill.skillName));
            }
            else
            {
                if (skill.skillName == "Respawn")
                {
                    temp = new BaseSkill();
                    temp.enemyEffects = new System.Collections.Generic.List<BuffEffect>();
                    temp.enemyEffects.Add(new BuffEffect("Respawn", 0f, BuffEffectType.Teleport, ElementType.Nature, BuffEffectSource.Skill, string.Empty, 0, true));
                    temp.enemyEffects[temp.enemyEffects.Count - 1].intitialDuration = 0;
                    temp.name = skill.skillName;
                    temp.iconName = "Respawn";
                }
                else if(skill.skillName == "Werewolf Summon")
                {
                    temp = new BaseSkill();
                    temp.enemyEffects = new System.Collections.Generic.List<BuffEffect>();
                    temp.enemyEffects.Add(new BuffEffect("Werewolf Summon", 0f, BuffEffectType.Summon, ElementType.Nature, BuffEffectSource.Skill, string.Empty, 0, true));
                    temp.enemyEffects[temp.enemyEffects.Count - 1].intitialDuration = 0;
                    temp.name = skill.skillName;
                    temp.iconName = "Werewolf Summon";
                }else if(skill.skillName == "Crazed Miner Monster Spawn")
                {
                    temp = new BaseSkill();
                    temp.enemyEffects = new System.Collections.Generic.List<BuffEffect>();
                    temp.enemyEffects.Add(new BuffEffect("Crazed Miner Monster Spawn", 0f, BuffEffectType.Summon, ElementType.Nature, BuffEffectSource.Skill, string.Empty, 0, true));
                    temp.enemyEffects[temp.enemyEffects.Count - 1].intitialDuration = 0;
                    temp.name = skill.skillName;
                    temp.iconName = "Crazed Miner Monster Spawn";
                }
                else if (skill.skillName == "Gem Spawn")
                {
                    temp = new BaseSkill();
                    temp.enemyEffects = new System.Collections.Generic.List<BuffEffect>();
                    temp.enemyEffects.Add(new BuffEffect("Gem Spawn", 0f, BuffEffectType.None, ElementType.Nature, BuffEffectSource.Skill, string.Empty, 0, true));
                    temp.enemyEffects[temp.enemyEffects.Count - 1].intitialDuration = 0;
                    temp.name = skill.skillName;
                    temp.iconName = "Gem Spawn";
                }
                else if (skill.skillName == "Miners Dynamite")
                {
                    temp = new BaseSkill();
                    temp.enemyEffects = new System.Collections.Generic.List<BuffEffect>();
                    temp.enemyEffects.Add(new BuffEffect("Miners Dynamite", 0f, BuffEffectType.None, ElementType.Fire, BuffEffectSource.Skill, string.Empty, 0, true));
                    temp.enemyEffects[temp.enemyEffects.Count - 1].intitialDuration = 0;
                    temp.name = skill.skillName;
                    temp.iconName = "DynamiteThrow";
                }
            }
            // Monster type 1 sets the skill to level 10 before its description is generated.
            if(monsterType==1){
                temp.level = 10;
            }
            description.text = temp.GetSkillDescription();
            // The five built-in skills replace the generated description with a localized "<name>
            // Normal Tooltip" key.
            if (skill.skillName == "Respawn")
            {
                description.text = ScriptLocalization.Get("Respawn Normal Tooltip");
            }
            else if (skill.skillName == "Werewolf Summon")
            {
                description.text = ScriptLocalization.Get("Werewolf Summon Normal Tooltip");
            }
            else if (skill.skillName == "Crazed Miner Monster Spawn")
            {
                description.text = ScriptLocalization.Get("Crazed Miner Monster Spawn Normal Tooltip");
            }else if (skill.skillName == "Gem Spawn")
            {
                description.text = ScriptLocalization.Get("Gem Spawn Normal Tooltip");
            }
            else if (skill.skillName == "Miners Dynamite")
            {
                description.text = ScriptLocalization.Get("Miners Dynamite Normal Tooltip");
            }
            skillImage.sprite = temp.skillImage;
            elementImage.sprite = temp.elementImage;
            // Each row hides when its parameter is 0. The damage row needs both min and max at 0
            // to hide, and its text comes from GetStringValueInRange.
            if(skill.damage.parameterValueMin==0 &&skill.damage.parameterValueMax==0)
            {
                descriptions[0].gameObject.SetActive(false);
            }
            else
            {
                descriptions[0].gameObject.SetActive(true);
                descriptions[0].value.text = skill.damage.GetStringValueInRange();
            }

            if(skill.manaCost.parameterValue==0 && skill.healthCost.parameterValue == 0)
            {
                descriptions[1].gameObject.SetActive(false);
            }
            else
            {
                descriptions[1].gameObject.SetActive(true);
                // Mana cost is shown when non-zero, otherwise health cost, matching the player
                // panel.
                descriptions[1].value.text = (skill.manaCost.parameterValue != 0 ? skill.manaCost.parameterValue.ToString() : skill.healthCost.parameterValue.ToString());
                descriptions[1].title.text = (skill.manaCost.parameterValue != 0 ? ScriptLocalization.Get("MANA COST") : ScriptLocalization.Get("HEALTH COST"));
            }
            // Counterattack and Heal Wounds never show cooldown, and Heal Wounds also never shows
            // duration.
            if(skill.coolDown.parameterValue==0 || skill.skillName == "Counterattack" || skill.skillName == "Heal Wounds")
            {
                descriptions[2].gameObject.SetActive(false);
            }
            else
            {
                descriptions[2].gameObject.SetActive(true);
                descriptions[2].value.text = skill.coolDown.parameterValue.ToString();
            }
            if (skill.duration.parameterValue == 0 || skill.skillName == "Heal Wounds")
            {
                descriptions[3].gameObject.SetActive(false);
            }
            else
            {
                descriptions[3].gameObject.SetActive(true);
                descriptions[3].value.text = skill.duration.parameterValue.ToString();
            }
            if (skill.radius.parameterValue == 0)
            {
                descriptions[4].gameObject.SetActive(false);
            }
            else
            {
                descriptions[4].gameObject.SetActive(true);
                descriptions[4].value.text = skill.radius.parameterValue.ToString();
            }
            // The range row hides when range is 0 and, for the names listed, even when it is not.
            if (skill.range.parameterValue == 0 ||
                skill.skillName == "Blizzard" || skill.skillName == "Chain Lightning" || skill.skillName == "Charge" || skill.skillName == "Dynamite"
                || skill.skillName == "Dagger Throw" || skill.skillName == "Dynamite Throw" || skill.skillName == "Fire Ball" || skill.skillName == "Fire Breath Dragon"
                || skill.skillName == "Firestorm" || skill.skillName == "Frost Bolt" || skill.skillName == "Haunt" || skill.skillName == "Icicles Drop" || skill.skillName == "Leech Life" || skill.skillName == "Meteorite" || skill.skillName == "Mind Control" 
                || skill.skillName == "Power Shot" || skill.skillName == "Ricocheting throw" || skill.skillName == "Rock Drop" || skill.skillName == "Scorch" || skill.skillName == "Set on fire" || skill.skillName == "Set on fire Dragon" || skill.skillName == "Teleport"
                || skill.skillName == "Thunderstorm"
            )
            {
                descriptions[5].gameObject.SetActive(false);
            }
            else
            {
                descriptions[5].gameObject.SetActive(true);
                descriptions[5].value.text = skill.range.parameterValue.ToString();
            }
        }

        public void EnableTooltip()
        {
            tooltipObject.SetActive(true);
            tooltipObject.transform.GetChild(0).gameObject.OpenWindowAnimation(defaultSize);
        }

        public void DisableTooltip()
        {
            tooltipObject.SetActive(false);
        }
    }

    /// <summary>
    /// Modal announcement for a new or gold-upgradeable skill. It stays open until its first child
    /// is clicked (wired in Awake) and blocks some actions while open.
    /// </summary>
    private struct NewSkillTooltip{
        public GameObject tooltipObject;
        private Text title;
        private Text description;
        private Text label;
        private Image skillImage;
        private Image skillBorder;

        private Vector3
            defaultSize;

        public NewSkillTooltip( Transform tooltipObject, Text[] txts, Image skillImage ) {
            this.tooltipObject = tooltipObject.gameObject;
            this.defaultSize = tooltipObject.transform.GetChild( 0 ).gameObject.transform.localScale;
            title = txts[0];
            description = txts[1];
            this.skillImage = skillImage;
            // The label is the child Text named "Label"; if several exist, the last one found is
            // kept, and if none exists, label stays null.
            var allTexts = this.tooltipObject.GetComponentsInChildren<Text>();
            label = null;
            for ( int i = 0; i < allTexts.Length; i++ ) {
                if ( allTexts[i].name == "Label" ) {
                    label = allTexts[i];
                }
            }
            // The frame image is child 4 of child 0, so the hierarchy must keep that order.
            skillBorder = tooltipObject.GetChild( 0 ).GetChild( 4 ).GetComponent<Image>();
        }

        public void SetData( BaseSkill skill ) {
            // Frame and label change only when the current frame sprite name differs, so repeated
            // calls do not reload the sprite. Skills that can upgrade to gold get the gold frame
            // and label; others get the base frame.
            if (skill.canUpgradeToGold)
            {
                if (skillBorder.sprite.name != "Skill base gold frame")
                {
                    label.text = ScriptLocalization.Get("Gold skill");
                    skillBorder.sprite = Resources.Load<Sprite>("Sprites/SkillBook/Skill base gold frame");
                }
            }else if(skillBorder.sprite.name != "Skill base")
            {
                label.text = ScriptLocalization.Get("New Skill");
                skillBorder.sprite = Resources.Load<Sprite>("Sprites/Tooltips/1/Skill base");
            }

			title.text = ScriptLocalization.Get(skill.name);
            description.text = skill.GetSkillDescription();
            skillImage.sprite = skill.skillImage;
        }

        public void EnableTooltip() {
            // While the panel is open, path recreation, the inventory and the dungeon map are
            // blocked; DisableTooltip lifts these blocks.
            Global.player.pathRecreateAllowed = false;
            tooltipObject.SetActive( true );
            tooltipObject.transform.GetChild( 0 ).gameObject.OpenWindowAnimation( defaultSize );
            ActionBar.inst.dontOpenInventory = true;
            ActionBar.inst.dontOpenDungeonMap = true;
        }

        public void DisableTooltip() {
            // Path recreation is turned back on only inside a dungeon; outside one it stays off.
            if (Global.player.enteredDungeon)
            {
                Global.player.pathRecreateAllowed = true;
            }
            tooltipObject.SetActive( false );
            ActionBar.inst.dontOpenDungeonMap = false;
            ActionBar.inst.dontOpenInventory = false;
        }
    }

    /// <summary>
    /// Panel for consumables, sealed and miscellaneous items and buff items: name coloured by
    /// quality, description, price, level requirement and an item cell. Its HideObjectWithDelay
    /// controls how long it lingers.
    /// </summary>
    private struct ParametressTooltip {
        public GameObject tooltipObject;
        private Text title;
        private Text description;
        private Text money;
        private Text requirments;
        private InventoryCell itemCell;
        private RectTransform rectTransform;
        private HideObjectWithDelay delay;

        private Vector3
            defaultSize;

        public ParametressTooltip( Transform tooltipObject, Text[] txts, Transform itemCell ) {
            this.tooltipObject = tooltipObject.gameObject;
            this.defaultSize = tooltipObject.transform.GetChild( 0 ).gameObject.transform.localScale;
            delay = tooltipObject.gameObject.GetComponent<HideObjectWithDelay>();
            rectTransform = tooltipObject.GetChild( 0 ).gameObject.GetComponent<RectTransform>();
            title = txts[0];
            description = txts[1];
            money = txts[2];
            requirments = txts[3];
            this.itemCell = new InventoryCell();
            this.itemCell.gameObject = itemCell.gameObject;
        }

        public void SetData( BaseItem item, PointerEventData eventData, Vector2 pivotPosition = new Vector2() ) {
            // Quality 0 uses enabledStatColor; other levels index Inventory.inst.qualityColors
            // directly, so quality 2 reads qualityColors[2].
            title.text = ExtensionMethods.SetColor( item.itemName.ToString(), item.qualitylevel==0? Tooltip.inst.enabledStatColor: (Color32)Inventory.inst.qualityColors[item.qualitylevel] , true);
            description.text = item.description;
            // The price is formatted with a group separator, so 12500 prints as 12,500 under a
            // culture that uses commas.
            money.text = TradeScreen.inst.GetItemDisplayPrice(item).ToString("##,##0");
            requirments.text = ScriptLocalization.Get("Level requirment") + " " + item.itemLevel.ToString();
            // The requirement line appears only when the item's level is above the player's.
            requirments.enabled = item.itemLevel > Global.player.level;
            itemCell.item = null;
            itemCell.item = item;
            Tooltip.inst.SetTooltipPosition(rectTransform,eventData);
            if ( eventData != null ) {
                // A pivot passed in replaces the computed one only when pointer data exists and
                // the pivot is not (0, 0). The default Vector2 is (0, 0), so (0, 0) itself cannot
                // be requested.
                if ( pivotPosition != new Vector2() ) {
                    rectTransform.pivot = pivotPosition;
                }
            }
            // Without pointer data, delayTime is 2; with pointer data it is int.MaxValue, so the
            // panel stays until closed.
            if ( eventData == null ) {
                delay.delayTime = 2;
            } else {
                delay.delayTime = int.MaxValue;
            }
        }

        public void EnableTooltip() {
            tooltipObject.SetActive( true );
            tooltipObject.transform.GetChild( 0 ).gameObject.OpenWindowAnimation( defaultSize );
        }

        public void DisableTooltip() {
            // The null check skips deactivation when the panel object is gone.
            if ( tooltipObject != null ) {
                tooltipObject.SetActive( false );
            }
        }
    }

    /// <summary>
    /// Gem panel, laid out like ItemTooltip, plus the gem's buff message, which shows "?" until the
    /// gem is identified.
    /// </summary>
    private struct GemTooltip
    {
        public Transform tooltipObject;
        private Text title;
        private Text requirments;
        private Text money;
        private Text gemBuff;
        private ItemTooltipDescription[] descriptions;
        private InventoryCell itemCell;
        private RectTransform rTransform;

        private Vector3
            defaultSize;

        public GemTooltip(Transform[] transforms, Text[] txts)
        {
            tooltipObject = transforms[0];
            this.defaultSize = tooltipObject.transform.GetChild(0).gameObject.transform.localScale;
            title = txts[0];
            requirments = txts[1];
            money = txts[2];
            gemBuff = txts[3];
            itemCell = new InventoryCell();
            itemCell.gameObject = transforms[2].gameObject;
            descriptions = new ItemTooltipDescription[transforms[1].childCount];
            rTransform = tooltipObject.GetChild(0).gameObject.GetComponent<RectTransform>();
            for (int i = 0; i < transforms[1].childCount; i++)
            {
                descriptions[i] = new ItemTooltipDescription(transforms[1].GetChild(i).gameObject);
            }
        }

        public void SetData(EquipableItem item, EquipableItem comparedItem, PointerEventData eventData)
        {
            if (item.isIdentified)
            {
                // Quality 1 uses enabledStatColor; higher levels index qualityColors at level
                // minus one, so quality 3 reads qualityColors[2].
                title.text = ExtensionMethods.SetColor(item.itemName.ToString(), item.qualitylevel == 1 ? Tooltip.inst.enabledStatColor : (Color32)Inventory.inst.qualityColors[item.qualitylevel - 1], true);
                // The item is cast to Gem here, so only gems may be passed.
                gemBuff.text = (item as Gem).ability.buff.message;
                requirments.text = ScriptLocalization.Get("Level requirment") + " " + item.itemLevel.ToString();
            }
            else
            {
                title.text = ExtensionMethods.SetColor(ScriptLocalization.Get("Unknown") + " " + ScriptLocalization.Get("gem"), item.qualitylevel == 1 ? Tooltip.inst.enabledStatColor : (Color32)Inventory.inst.qualityColors[item.qualitylevel - 1], true);
                gemBuff.text = "?";
                requirments.text = ScriptLocalization.Get("Level requirment") + " ?";
            }
            money.text = TradeScreen.inst.GetItemDisplayPrice(item).ToString("##,##0");
            itemCell.item = null;
            itemCell.item = item;
            // The requirement text is red only for an identified item above the player's level,
            // and brown (118, 74, 24 out of 255) otherwise.
            Color brownColor = new Color(118f / 255f, 74f / 255f, 24f / 255f);
            if (item.isIdentified)
            {
                if (Global.player.level < item.itemLevel)
                {
                    requirments.color = Color.red;
                }
                else
                {
                    requirments.color = brownColor;
                }
            }
            else
            {
                requirments.color = brownColor;
            }
            requirments.enabled = true;
            // SetItemDescription fills the rows in place and returns the same array.
            descriptions = Tooltip.inst.SetItemDescription(item, comparedItem, descriptions);
            Tooltip.inst.SetTooltipPosition(rTransform, eventData);
        }

        public void EnableTooltip()
        {
            tooltipObject.gameObject.SetActive(true);
            tooltipObject.transform.GetChild(0).gameObject.OpenWindowAnimation(defaultSize);
        }

        public void DisableTooltip()
        {
            tooltipObject.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Stat panel for amulets and rings with name, requirement, price, an item cell and stat rows.
    /// transforms[1] holds the rows and transforms[2] is the cell object.
    /// </summary>
    private struct ItemTooltip {
        public Transform tooltipObject;
        private Text title;
        private Text requirments;
        private Text money;
        private ItemTooltipDescription[] descriptions;
        private InventoryCell itemCell;
        private RectTransform rTransform;

        private Vector3
            defaultSize;

        public ItemTooltip(Transform[] transforms, Text[] txts) {
            tooltipObject = transforms[0];
            this.defaultSize = tooltipObject.transform.GetChild(0).gameObject.transform.localScale;
            title = txts[0];
            requirments = txts[1];
            money = txts[2];
            itemCell = new InventoryCell();
            itemCell.gameObject = transforms[2].gameObject;
            descriptions = new ItemTooltipDescription[transforms[1].childCount];
            rTransform = tooltipObject.GetChild( 0 ).gameObject.GetComponent<RectTransform>();
            for (int i = 0; i < transforms[1].childCount; i++)
            {
                descriptions[i] = new ItemTooltipDescription(transforms[1].GetChild(i).gameObject);
            }
        }

        public void SetData(EquipableItem item, EquipableItem comparedItem, PointerEventData eventData) {
            if (item.isIdentified) {
                title.text = ExtensionMethods.SetColor(item.itemName.ToString(), item.qualitylevel == 1 ? Tooltip.inst.enabledStatColor : (Color32)Inventory.inst.qualityColors[item.qualitylevel - 1], true);
                requirments.text = ScriptLocalization.Get("Level requirment") + " " + item.itemLevel.ToString();
            } else {
                if (item is Amulet) {
                    title.text = ExtensionMethods.SetColor(ScriptLocalization.Get("Unknown") + " " + ScriptLocalization.Get("amulet"), item.qualitylevel == 1 ? Tooltip.inst.enabledStatColor : (Color32)Inventory.inst.qualityColors[item.qualitylevel - 1], true);
                } else if (item is Ring) {
                    title.text = ExtensionMethods.SetColor(ScriptLocalization.Get("Unknown") + " " + ScriptLocalization.Get("ring"), item.qualitylevel == 1 ? Tooltip.inst.enabledStatColor : (Color32)Inventory.inst.qualityColors[item.qualitylevel - 1], true);
                } else {
					// Unidentified items other than amulets and rings are titled with their
					// runtime type name rather than a localized word.
					title.text = ExtensionMethods.SetColor(ScriptLocalization.Get("Unknown") + " " + item.GetType().ToString(), item.qualitylevel == 1 ? Tooltip.inst.enabledStatColor : (Color32)Inventory.inst.qualityColors[item.qualitylevel - 1], true);
				}
                requirments.text = ScriptLocalization.Get("Level requirment") + " ?";
            }
            money.text = TradeScreen.inst.GetItemDisplayPrice(item).ToString("##,##0");
            itemCell.item = null;
            itemCell.item = item;
            Color brownColor = new Color(118f / 255f, 74f / 255f, 24f / 255f);
            if (item.isIdentified)
            {
                if (Global.player.level < item.itemLevel)
                {
                    requirments.color = Color.red;
                }
                else
                {
                    requirments.color = brownColor;
                }
            }
            else
            {
                requirments.color = brownColor;
            }
            requirments.enabled = true;
            descriptions = Tooltip.inst.SetItemDescription(item, comparedItem, descriptions);
            Tooltip.inst.SetTooltipPosition(rTransform,eventData);
        }

        public void EnableTooltip() {
            tooltipObject.gameObject.SetActive( true );
            tooltipObject.transform.GetChild( 0 ).gameObject.OpenWindowAnimation( defaultSize );
        }

        public void DisableTooltip() {
            tooltipObject.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Compare panel for helmets, armour, shields and weapons. Stat rows come from transforms[1],
    /// the main-stat comparer from transforms[2] and the item cell from transforms[3], with an
    /// arrow image and an element icon.
    /// </summary>
    private struct ItemTooltipWithCompare {
        public Transform tooltipObject;
        private Text title;
        private Text description;
        private Text money;
        private Text requirments;
        private InventoryCell itemCell;
        private Image arrowImage;
        private Image elementImage;
        private ItemTooltipComparer compareDescription;
        private ItemTooltipDescription[] descriptions;
        private RectTransform rTransform;

        private Vector3
            defaultSize;

        public ItemTooltipWithCompare(Transform[] transforms, Text[] txts, Image arrowImage, Image elementImage) {
            tooltipObject = transforms[0];
            this.defaultSize = tooltipObject.transform.GetChild( 0 ).gameObject.transform.localScale;
            rTransform=tooltipObject.GetChild( 0 ).gameObject.GetComponent<RectTransform>();
            // txts[1] is the title and txts[0] the description, the reverse of their order in the
            // argument array.
            title = txts[1];
            description = txts[0];
            money = txts[2];
            requirments = txts[3];
            itemCell = new InventoryCell();
            itemCell.gameObject = transforms[3].gameObject;
            this.arrowImage = arrowImage;
            this.elementImage = elementImage;
            descriptions = new ItemTooltipDescription[transforms[1].childCount];
            for (int i = 0; i < transforms[1].childCount; i++) {
                descriptions[i] = new ItemTooltipDescription(transforms[1].GetChild(i).gameObject);
            }
            compareDescription = new ItemTooltipComparer(transforms[2].gameObject);
        }

        public void SetData(EquipableItem item, EquipableItem comparedItem,PointerEventData eventData) {
            itemCell.item = null;
            itemCell.item = item;
            // The element sprite is looked up by the name of the item's element type.
            elementImage.sprite = ResourceManager.GetObject<Sprite>( item.elementType.ToString() );
            // The element icon's parent is shown only for weapons.
            elementImage.gameObject.transform.parent.gameObject.SetActive(item is Weapon);
            requirments.enabled = true;
            Color brownColor = new Color(118f / 255f, 74f / 255f, 24f / 255f);
            if (item.isIdentified)
            {
                if (Global.player.level < item.itemLevel)
                {
                    requirments.color = Color.red;
                }
                else
                {
                    requirments.color = brownColor;
                }
            }
            else
            {
                requirments.color = brownColor;
            }
            // The requirement text is rebuilt from the localized label on each call, with the
            // level or "?" appended.
            requirments.text = ScriptLocalization.Get("Level requirment");
            if (item.isIdentified) {
                title.text = ExtensionMethods.SetColor(item.itemName.ToString(), item.qualitylevel == 1 ? Tooltip.inst.enabledStatColor : (Color32)Inventory.inst.qualityColors[item.qualitylevel-1],true);
                requirments.text += " " + item.itemLevel.ToString();
            } else {
                if (item is Weapon) {
                    title.text = ExtensionMethods.SetColor(ScriptLocalization.Get("Unknown") + " " + ScriptLocalization.Get("weapon"), item.qualitylevel == 1 ? Tooltip.inst.enabledStatColor : (Color32)Inventory.inst.qualityColors[item.qualitylevel - 1], true);
                } else if (item is Helmet) {
					title.text = ExtensionMethods.SetColor(ScriptLocalization.Get("Unknown") + " " + ScriptLocalization.Get("helmet"), item.qualitylevel == 1 ? Tooltip.inst.enabledStatColor : (Color32)Inventory.inst.qualityColors[item.qualitylevel - 1], true);
				} else if (item is Armor) {
					title.text = ExtensionMethods.SetColor(ScriptLocalization.Get("Unknown") + " " + ScriptLocalization.Get("armor"), item.qualitylevel == 1 ? Tooltip.inst.enabledStatColor : (Color32)Inventory.inst.qualityColors[item.qualitylevel - 1], true);
				} else if (item is Shield) {
					title.text = ExtensionMethods.SetColor(ScriptLocalization.Get("Unknown") + " " + ScriptLocalization.Get("shield"), item.qualitylevel == 1 ? Tooltip.inst.enabledStatColor : (Color32)Inventory.inst.qualityColors[item.qualitylevel - 1], true);
				} else {
                    title.text = ExtensionMethods.SetColor(ScriptLocalization.Get("Unknown") + " " + item.GetType().ToString(), item.qualitylevel == 1 ? Tooltip.inst.enabledStatColor : (Color32)Inventory.inst.qualityColors[item.qualitylevel - 1], true);
                }
                requirments.text += " ?";
            }
            money.text = TradeScreen.inst.GetItemDisplayPrice(item).ToString("##,##0");

            descriptions = Tooltip.inst.SetItemDescription(item, comparedItem, descriptions);
            // The main-stat comparison is delegated to the item, which writes into
            // compareDescription.
            item.MainStatCompare(item, comparedItem, compareDescription);
            Tooltip.inst.SetTooltipPosition(rTransform, eventData);
        }

        public void EnableTooltip() {
            tooltipObject.gameObject.SetActive( true );
            tooltipObject.transform.GetChild( 0 ).gameObject.OpenWindowAnimation( defaultSize );
        }

        public void DisableTooltip() {
            tooltipObject.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// World map level panel that lists free or captured characters as small ribbon sprites, on a
    /// background chosen by how many are shown.
    /// </summary>
    private struct WorldMapTooltip {
        private Transform tooltipObject;
        private Image[] playerImages;
        private RectTransform rTransform;
        private Image background;
        private Image title;
        private Dictionary<CharactersEnums, Sprite> ribbons;
        private Sprite[] backgrounds;
        private Vector3
            defaultSize;

        public WorldMapTooltip(Transform mainObject, Image[] playerImages,Image title) {
            tooltipObject = mainObject;
            this.defaultSize = tooltipObject.transform.GetChild( 0 ).gameObject.transform.localScale;
            this.playerImages = playerImages;
            rTransform = mainObject.GetChild(0).GetComponent<RectTransform>();
            background = rTransform.GetComponent<Image>();
            // Backgrounds are used by their position in the loaded array, indices 0 to 3. Only
            // ribbon sprites whose names contain "Small" are kept.
            backgrounds = Resources.LoadAll<Sprite>("Sprites/WorldMap/Tooltips");
            Sprite[] allRibbons= Resources.LoadAll<Sprite>("Sprites/SkillBook/Ribbons");
            List<Sprite> needRibbons = new List<Sprite>();
            for (int i = 0; i < allRibbons.Length; i++)
            {
                if (allRibbons[i].name.Contains("Small"))
                {
                    needRibbons.Add(allRibbons[i]);
                }
            }
            this.title = title;
            ribbons = new Dictionary<CharactersEnums, Sprite>();
            // Each ribbon goes to the first player in the initial save whose lowercased character
            // enum name appears in the sprite name. Dictionary.Add throws if two ribbons match the
            // same character.
            for (int i = 0; i < needRibbons.Count; i++)
            {
                for (int j = 0; j < SaveManager.inst.initialSave.players.Count; j++)
                {
                    if (needRibbons[i].name.Contains(SaveManager.inst.initialSave.players[j].characterEnum.ToString().ToLower()))
                    {
                        ribbons.Add(SaveManager.inst.initialSave.players[j].characterEnum, needRibbons[i]);
                        break;
                    }
                }
            }
        }

        public void SetData(PointerEventData eventData,int index,bool showPlayers) {
            // The background is chosen by count: up to 2 uses backgrounds[0], 3-4 uses [1], 5-6
            // uses [2] and more uses [3], so 5 free players use backgrounds[2]. The free count is
            // the number of players minus the number captured.
            int playersOnTheLevelCount = Global.gameLevels[index].players.Count - Global.gameLevels[index].capturedPlayers.Length;
            int playersWillShowOnTheMap = showPlayers? playersOnTheLevelCount : Global.gameLevels[index].capturedPlayers.Length;
            background.sprite = playersWillShowOnTheMap <= 2 ? backgrounds[0]: playersWillShowOnTheMap <= 4 ? backgrounds[1]:playersWillShowOnTheMap <= 6 ? backgrounds[2]:backgrounds[3];
            background.SetNativeSize();
            // All player images are hidden first, so images left over from a level with more
            // characters do not remain.
            for (int i = 0; i < playerImages.Length; i++)
            {
                playerImages[i].gameObject.SetActive(false);
            }
            if (showPlayers)
            {
                playersWillShowOnTheMap = 0;
                // Free players are those whose saved status does not contain Captured, packed into
                // images from index 0. playerImages needs an entry for each shown character, and
                // ribbons needs a key for each.
                for (int i = 0; i < Global.gameLevels[index].players.Count; i++)
                {
                    if (!SaveManager.inst.GetPlayerData(Global.gameLevels[index].players[i]).characterStatus.Contains(CharacterStatus.Captured))
                    {
                        playerImages[playersWillShowOnTheMap].sprite = ribbons[Global.gameLevels[index].players[i]];
                        playerImages[playersWillShowOnTheMap].gameObject.SetActive(true);
                        playersWillShowOnTheMap++;
                    }
                }
                // The heading reads "Characters" for free players and "imprisoned" for captured
                // ones.
                title.transform.GetChild(0).GetComponent<Text>().text = ScriptLocalization.Get("Characters");
            }
            else
            {
                playersWillShowOnTheMap = Global.gameLevels[index].capturedPlayers.Length;
                for (int i = 0; i < playersWillShowOnTheMap; i++)
                {
                    playerImages[i].sprite = ribbons[Global.gameLevels[index].capturedPlayers[i]];
                    playerImages[i].gameObject.SetActive(true);
                }
                title.transform.GetChild(0).GetComponent<Text>().text = ScriptLocalization.Get("imprisoned");
            }
            Tooltip.inst.SetMapTooltipPosition(rTransform, eventData);
            // Subtracting the z component sets the anchored z to 0 while keeping x and y.
            rTransform.anchoredPosition3D -= new Vector3(0, 0, rTransform.anchoredPosition3D.z);
        }

        public void EnableTooltip() {
            tooltipObject.gameObject.SetActive( true );
            tooltipObject.transform.GetChild( 0 ).gameObject.OpenWindowAnimation( defaultSize );
        }

        public void DisableTooltip() {
            tooltipObject.gameObject.SetActive( false );
        }
    }

    /// <summary>
    /// Quest item panel with name, description and item cell. It uses the same linger rule as
    /// ParametressTooltip: 2 without pointer data, int.MaxValue with it.
    /// </summary>
    private struct QuestItemTooltip {
        public GameObject tooltipObject;
        private Text title;
        private Text description;
        private InventoryCell itemCell;
        private RectTransform rectTransform;
        private HideObjectWithDelay delay;

        private Vector3
            defaultSize;

        /// <summary>
        /// Description comes before title in the arguments; Awake passes txts[21] as the
        /// description and txts[22] as the title.
        /// </summary>
        public QuestItemTooltip( Transform tooltipObject, Text description, Transform itemCell, Text title) {
            this.tooltipObject = tooltipObject.gameObject;
            this.defaultSize = tooltipObject.transform.GetChild( 0 ).gameObject.transform.localScale;
            delay = tooltipObject.gameObject.GetComponent<HideObjectWithDelay>();
            rectTransform = tooltipObject.GetChild( 0 ).gameObject.GetComponent<RectTransform>();
            this.title = title;
            this.description = description;
            this.itemCell = new InventoryCell();
            this.itemCell.gameObject = itemCell.gameObject;
        }

        public void SetData( BaseItem item, PointerEventData eventData, Vector2 pivotPosition = new Vector2() ) {
            title.text = item.itemName.ToString();
            description.text = item.description;
            itemCell.item = null;
            itemCell.item = item;
            Tooltip.inst.SetTooltipPosition( rectTransform, eventData );
            if ( eventData != null ) {
                if ( pivotPosition != new Vector2() ) {
                    rectTransform.pivot = pivotPosition;
                }
            }
            if ( eventData == null ) {
                delay.delayTime = 2;
            } else {
                delay.delayTime = int.MaxValue;
            }
        }

        public void EnableTooltip() {
            tooltipObject.SetActive( true );
            tooltipObject.transform.GetChild( 0 ).gameObject.OpenWindowAnimation( defaultSize );
        }

        public void DisableTooltip() {
            if ( tooltipObject != null ) {
                tooltipObject.SetActive( false );
            }
        }
    }
}
