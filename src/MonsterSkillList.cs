/*
 * Shows a window of up to three monster skill icons, with back and next arrows for scrolling. The
 * constructor finds the icons under skillPosition's first child. It forwards pointer-enter on an
 * icon, with the slot index and pointer data, to the caller, while pointer-exit hides the shared
 * tooltip. UpdateSkillList then fills the slots from an offset into one monster type's skill list
 * and sets the arrows.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public class MonsterSkillList{
    private GameObject[] skills = new GameObject[3];
    private Image[] skillIcon = new Image[3];
    public Button nextButton;
    public Button backButton;
    /// <summary>
    /// GetComponentInChildren checks the object itself first, so panel is the transform of
    /// skillPosition's first child, and its children 0 to 2 are the skill slots. Children 1 and 2
    /// of skillPosition are the back and next buttons.
    /// </summary>
    public MonsterSkillList(GameObject skillPosition, UnityEngine.Events.UnityAction<int, PointerEventData> pointerEnterEventOnMonsterSkill , UnityEngine.Events.UnityAction nextButtonClickEvent, UnityEngine.Events.UnityAction backButtonClickEvent){
        Transform panel = skillPosition.transform.GetChild(0).GetComponentInChildren<Transform>();
        for (int i = 0; i < 3; i++) {
            skills[i] = panel.GetChild(i).gameObject;
            skillIcon[i] = skills[i].transform.GetChild(0).GetComponent<Image>();
            // Copy of the index so each trigger reports its own slot rather than the loop's final
            // value.
            int x = i;
            EventTrigger.Entry eventEnter = new EventTrigger.Entry();
            eventEnter.eventID = EventTriggerType.PointerEnter;
            eventEnter.callback.AddListener((eventData) => { pointerEnterEventOnMonsterSkill(x, eventData as PointerEventData); });
            skillIcon[i].GetComponent<EventTrigger>().triggers.Add(eventEnter);
            EventTrigger.Entry eventExit = new EventTrigger.Entry();
            eventExit.eventID = EventTriggerType.PointerExit;
            eventExit.callback.AddListener((eventData) => { Tooltip.inst.HideTooltip(); });
            skillIcon[i].GetComponent<EventTrigger>().triggers.Add(eventExit);
        }
        backButton = skillPosition.transform.GetChild(1).gameObject.GetComponent<Button>();
        backButton.onClick.AddListener(() => {
            backButtonClickEvent();
            Global.uiSound.ButtonClick();
		});
        nextButton = skillPosition.transform.GetChild(2).gameObject.GetComponent<Button>();
        nextButton.onClick.AddListener(() => {
            nextButtonClickEvent();
            Global.uiSound.ButtonClick();
		});
        
    }
    /// <summary>
    /// Slot i shows skill i+current, so with more than three skills current must keep current+2
    /// below the skill count. With three or fewer skills the arrows are hidden. Example: five
    /// skills give a maximum offset of 2. Current 0 disables back and enables next; current 2 shows
    /// skills 2 to 4 and disables next.
    /// </summary>
    public void UpdateSkillList(int current, MonsterData monsterData, int monsterType){
        int skillcount = monsterData.skillData[monsterType].Count;
        for (int i = 0; i < 3; i++) {
            if(i < skillcount){
                skills[i].SetActive(true);
                SetMonsterSkillImages(i, monsterData.skillData[monsterType][i+current]);
            } else {
                skills[i].SetActive(false);
            }
        }
        if(skillcount <= 3){
            backButton.gameObject.SetActive(false);
            nextButton.gameObject.SetActive(false);
            return;
        } else {
            backButton.gameObject.SetActive(true);
            nextButton.gameObject.SetActive(true);
        }
        // Largest valid offset. Past the early return it always equals skillcount - 3 and is at
        // least 1.
        int countOfBackButtonVisibility = skillcount - 3 <= 0 ? 0 : skillcount - 3;
        if(current != 0 && countOfBackButtonVisibility > 0) {
            backButton.interactable = true;
        } else {
            backButton.interactable = false;
        }
        if(countOfBackButtonVisibility != current && countOfBackButtonVisibility != 0) {
            nextButton.interactable = true;
        } else {
            nextButton.interactable = false;
        }
    }
    public void SetMonsterSkillImages(int id, MonsterSkillData monsterSkill){
        // The icon sprite is fetched by the skill's texture name through ResourceManager.
        skillIcon[id].sprite = ResourceManager.GetObject<Sprite>(monsterSkill.textureName);
    }
}
