/*
 * Drives a pager of up to three numbered page markers placed between previous and next buttons.
 * Back and Next ask the OnPageChange callback whether the neighbouring page exists and move
 * currentSelectedPage only if it agrees. The callback's two out flags decide which marker is lit,
 * which numbers are shown and whether each arrow stays clickable. SetButtons lays out one, two or
 * three markers from a page count, and UpdateBtn lets outside code set the page directly.
 */
using UnityEngine;
using UnityEngine.UI;

public class Pagination
{
    private GameObject pages;
    private Image[] pageImages;
    private Text[] pageText;

    private SqueezeButton previousBtn;
    private SqueezeButton nextBtn;

    private int _currentSelectedPage;
    private float spaceBetweenButtons;

    /// <summary>
    /// Returns whether the requested page was accepted, and reports through its outs whether a
    /// later page and an earlier page exist.
    /// </summary>
    private OnPageChange onPageChange;

    public MyToggleButton toggleButton;

    public ComponentShift[] shifts = new ComponentShift[2];

    public int currentSelectedPage
    {
        get { return _currentSelectedPage; }
        // Setting 0 also resets the markers to labels 1, 2, 3 with only the first lit; any other
        // value is only stored.
        set
        {
            _currentSelectedPage = value;
            if (value == 0)
            {
                UpdateButtons(1, new bool[] { true, false, false });
            }
        }
    }

    public Pagination(SqueezeButton previousBtn, SqueezeButton nextBtn, GameObject pages, OnPageChange onPageChange, MyToggleButton toggleButton = null)
    {
        this.previousBtn = previousBtn;
        this.nextBtn = nextBtn;
        this.pages = pages;
        this.onPageChange = onPageChange;
        this._currentSelectedPage = 0;
        this.toggleButton = toggleButton;
        pageText = pages.GetComponentsInChildren<Text>();
        pageImages = pages.GetComponentsInChildren<Image>();

        // Measured from the markers' starting world positions, before SetButtons moves them. The
        // rest of the class indexes three images and three texts.
        spaceBetweenButtons = (pageImages[1].transform.position.x - pageImages[0].transform.position.x);
        // Only the first marker starts lit, and each label gets its one-based position. pageText
        // is indexed by the image count, so it needs at least as many entries.
        for (int i = 0; i < pageImages.Length; i++)
        {
            if (i > 0)
            {
                pageImages[i].enabled = false;
            }
            pageText[i].text = (i + 1).ToString();
        }

        // Each arrow changes the page first and then refreshes the skill list, so the list sees
        // the new page.
        previousBtn.onClick.AddListener(() =>
        {  
            Back();
            SkillBook.inst.UpdateListOfSkils();
            Global.uiSound.ButtonClick();
        });

        nextBtn.onClick.AddListener(() =>
        {
            Next();
            SkillBook.inst.UpdateListOfSkils();
            Global.uiSound.ButtonClick();
        });

        previousBtn.interactable = false;
    }

    public void Back()
    {
        bool probablyMore = false;
        bool probablyCanGoLower = false;

        // The callback gets the target page before the index changes. If it refuses, the index
        // stays put, but the markers and the previous arrow are still refreshed from the out
        // flags.
        if (onPageChange(currentSelectedPage - 1, out probablyMore, out probablyCanGoLower))
        {
            currentSelectedPage--;
            nextBtn.interactable = true;
        }

        // Marker states are: no earlier page; both directions open; no later page. Example: going
        // back from 3 to 2 with both flags true calls UpdateButtons(2, [false, true, false]),
        // giving labels 2, 3, 4 with the middle "3" lit. With no earlier page, the labels restart
        // at 1 with the first lit.
        UpdateButtons(!probablyCanGoLower ? 1 : (currentSelectedPage), new bool[] { !probablyCanGoLower, !probablyMore || !probablyCanGoLower ? false : true, !probablyMore });
        previousBtn.interactable = probablyCanGoLower;
    }

    public void Next()
    {
        bool probablyMore = false;
        bool probablyCanGoLower = false;

        if (onPageChange(currentSelectedPage + 1, out probablyMore, out probablyCanGoLower))
        {
            currentSelectedPage++;
            previousBtn.interactable = true;
        }

        // When a later page exists, the labels start at the current index. Otherwise they start
        // one lower, and the third marker is lit. Example: reaching index 5 with no later page
        // gives labels 5, 6, 7 with the third, "7", lit.
        UpdateButtons(probablyMore ? currentSelectedPage : (currentSelectedPage - 1), new bool[] { !probablyCanGoLower, !probablyMore || !probablyCanGoLower ? false : true, !probablyMore });
        nextBtn.interactable = probablyMore;

        // In the two-marker layout the third marker's object is inactive, so the second marker is
        // lit instead.
        if (!pageImages[2].gameObject.activeSelf)
        {
            pageImages[1].enabled = true;
        }
    }

    public void SetButtons(int maxPageCount)
    {
        // Counts below 7 get one centred marker and both arrows disabled. Counts below 13 get two
        // markers, and larger counts get three.
        if (maxPageCount < 7)
        {
            pageImages[0].transform.position = (previousBtn.transform.position + nextBtn.transform.position) / 2;
            pageImages[0].gameObject.SetActive(true);
            pageImages[1].gameObject.SetActive(false);
            pageImages[2].gameObject.SetActive(false);
            previousBtn.interactable = false;
            nextBtn.interactable = false;
        }
        else if (maxPageCount < 13)
        {
            Vector3 pagePos = (previousBtn.transform.position + nextBtn.transform.position) / 2;
            // Two markers sit spaceBetweenButtons / 1.5 to either side of the midpoint. With a
            // spacing of 30 they land 20 units left and 20 units right of it.
            pagePos.x -= spaceBetweenButtons / 1.5f;
            pageImages[0].transform.position = pagePos;
            pageImages[0].gameObject.SetActive(true);
            pagePos.x += spaceBetweenButtons / 1.5f * 2;
            pageImages[1].transform.position = pagePos;
            pageImages[1].gameObject.SetActive(true);
            pageImages[2].gameObject.SetActive(false);
            previousBtn.interactable = false;
            nextBtn.interactable = true;
        }
        else
        {
            pageImages[0].gameObject.SetActive(true);
            pageImages[1].gameObject.SetActive(true);
            pageImages[2].gameObject.SetActive(true);
            pageImages[1].transform.position = (previousBtn.transform.position + nextBtn.transform.position) / 2;
            Vector3 pagePos = pageImages[1].transform.position;
            pagePos.x -= spaceBetweenButtons;
            pageImages[0].transform.position = pagePos;
            pagePos.x += spaceBetweenButtons * 2;
            pageImages[2].transform.position = pagePos;
            previousBtn.interactable = false;
            nextBtn.interactable = true;
        }
    }

    public delegate bool OnPageChange(int pageNumber, out bool enableNextPage, out bool enablePreviousPage);

    /// <summary>
    /// A start of 0 is raised to 1 so no label reads 0. Labels are start, start + 1 and start + 2.
    /// </summary>
    private void UpdateButtons(int pageNumber, bool[] pageStates)
    {
        if (pageNumber == 0)
        {
            pageNumber++;
        }

        pageImages[0].enabled = pageStates[0];
        pageImages[1].enabled = pageStates[1];
        pageImages[2].enabled = pageStates[2];

        pageText[0].text = (pageNumber).ToString();
        pageText[1].text = (pageNumber + 1).ToString();
        pageText[2].text = (pageNumber + 2).ToString();

        // When a toggle button was given, its group is deselected on every marker refresh.
        if (toggleButton != null)
        {
            ToggleController.inst.DeselectGroup(toggleButton);
        }
    }

    /// <summary>
    /// Matches UpdateButtons except when the third marker's object is inactive: its state is then
    /// ignored and the second marker is lit.
    /// </summary>
    private void UpdateButtonsTemp(int pageNumber, bool[] pageStates)
    {
        if (pageNumber == 0)
        {
            pageNumber++;
        }

        pageImages[0].enabled = pageStates[0];
        pageImages[1].enabled = pageStates[1];
        if (pageImages[2].gameObject.activeSelf)
        {
            pageImages[2].enabled = pageStates[2];
        }
        else
        {
            pageImages[1].enabled = true;
        }

        pageText[0].text = (pageNumber).ToString();
        pageText[1].text = (pageNumber + 1).ToString();
        pageText[2].text = (pageNumber + 2).ToString();

        if (toggleButton != null)
        {
            ToggleController.inst.DeselectGroup(toggleButton);
        }
    }

    /// <summary>
    /// Sets the page from outside, taking the arrow states as given rather than asking the
    /// callback. Labels start one below pageNumber.
    /// </summary>
    public void UpdateBtn(int pageNumber, bool nextButton, bool previousButton)
    {
        // If the page is unchanged, the variant that handles the two-marker layout is used.
        if (pageNumber == currentSelectedPage)
            UpdateButtonsTemp(pageNumber - 1, new bool[] {!previousButton, !nextButton || !previousButton ? false : true, !nextButton });
        else
            UpdateButtons(pageNumber - 1, new bool[] { !previousButton, !nextButton || !previousButton ? false : true, !nextButton });

        // Assigned after the markers are drawn. For pageNumber 0, the setter's reset then replaces
        // the labels -1, 0, 1 with 1, 2, 3.
        currentSelectedPage = pageNumber;
        previousBtn.interactable = previousButton;
        nextBtn.interactable = nextButton;

    }
}
