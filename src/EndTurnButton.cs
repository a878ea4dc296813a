/*
 * Keeps the end-turn button and a combat banner in step with the player's combat state by polling
 * Global state every fixed step. Out of combat the button animator stays on its open clip; in
 * combat it shows open during other characters' turns and closed on the player's. A banner text
 * and panel animation announce entering and leaving combat, at most one change per three seconds
 * through currentTime.
 */
using UnityEngine;
using UnityEngine.UI;

public class EndTurnButton : MonoBehaviour
{
    public Animation endTurnPanel;
    Animator actionBarAnimator;
    public bool animationIsPlayed;
    private bool endTurnButtonClosed;
    public RectTransform textBackground;
    public Text text;
    bool goingOutCombat;
    bool goingInCombat = true;
    /// <summary>
    /// Starts at -5 so the three-second gate is already open on the first step.
    /// </summary>
    float currentTime = -5;

    void Start()
    {
        actionBarAnimator = gameObject.GetComponent<Animator>();

        animationIsPlayed = true;
    }

    void FixedUpdate()
    {
        if (!Global.player.inCombat)
        {
            actionBarAnimator.Play("EndTurnButtonOpen");
            endTurnButtonClosed = false;
        }
        else
        {
            if (!endTurnButtonClosed)
            {
                actionBarAnimator.Play("EndTurnButtonClose");
                endTurnButtonClosed = true;
            }

            if (Global.dungeonController.currentCharacter != Global.player)
            {
                actionBarAnimator.Play("EndTurnButtonOpen");
            }
            else
            {
                actionBarAnimator.Play("EndTurnButtonClose");
            }
        }

        if (goingInCombat && Global.player.inCombat && currentTime < Time.time - 3f)
        {
            goingInCombat = false;
            textBackground.sizeDelta = new Vector2(340f, 103f);
            text.text = "Entering combat";
            goingOutCombat = true;
            currentTime = Time.time;
            endTurnPanel.Play("EndTurnPanelDown");
        }
        else if (!goingInCombat && Global.player.inCombat && currentTime < Time.time - 3f)
        {
            textBackground.sizeDelta = new Vector2(241f, 103f);
            text.text = "New turn";
            currentTime = Time.time;
        }

        if (goingOutCombat && !Global.player.inCombat && currentTime < Time.time - 3f && !Global.gamePaused)
        {
            EnableEndTurnPanel();
            goingOutCombat = false;
            goingInCombat = true;

            textBackground.sizeDelta = new Vector2(330f, 103f);
            text.text = "Leaving combat";
            currentTime = Time.time;
            endTurnPanel.Play("EndTurnPanelDown");
        }
    }

    /// <summary>
    /// Ignored unless it is the player's turn in combat; ending it zeroes the player's remaining
    /// distance and advances the turn index.
    /// </summary>
    public void endTurn()
    {
        Debug.Log(gameObject.GetComponent<RectTransform>().rect.width + " Test");
        if (Global.dungeonController.currentCharacter == Global.player && Global.player.inCombat)
        {
            actionBarAnimator.Play("EndTurnButton");
            Global.player.distanceLeft = 0;
            Global.dungeonController.currentCharacterIndex++;
            EnableEndTurnPanel();
        }
    }

    public void EnableEndTurnPanel()
    {
        // The panel replays only when animationIsPlayed has been cleared elsewhere or a combat
        // exit is pending.
        if (!animationIsPlayed || goingOutCombat)
        {
            endTurnPanel.Play("EndTurnPanelDown");
            animationIsPlayed = true;
        }
    }

   
}
