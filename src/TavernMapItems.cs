/*
 * Draws the tavern world map. On enable it collects the gate and path children and hides them all.
 * It then shows the gates and paths of levels the save marks as revealed, and moves away the
 * clouds near those gates. While isInteractable is set, the player can drag the map with the left
 * mouse button, and LoadLevel and MoveCameraToGate tween this object so that a chosen gate comes
 * to the centre. The reveal coroutines animate gates one at a time, sharing the index and
 * pathIndex fields with the updateValue callbacks that LeanTween calls on every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public class TavernMapItems : MonoBehaviour
{
    [SerializeField] public GameObject map;
    [SerializeField] public GameObject mapGatesGroup;
    [SerializeField] public GameObject mapPathsGroup;
    [SerializeField] public GameObject dungeonObjective;
    [SerializeField] public GameObject gameLevelLoading;

    /// <summary>
    /// Filled once, the first time the map is enabled; entry i of mapGates is paired with entry i
    /// of Global.gameLevels. A path entry is found by adding the gate number and pathIndex.
    /// </summary>
    private List<RectTransform> mapGates = new List<RectTransform>();
    private List<Image> mapPaths = new List<Image>();

    /// <summary>
    /// State shared between the reveal coroutines and the updateValue callbacks. A callback reads
    /// these fields on every call, so they are set before each tween starts and left unchanged
    /// until its wait ends.
    /// </summary>
    private int index;
    private int pathIndex;

    /// <summary>
    /// Drag state recorded at press time: the world point under the mouse, the screen point, and
    /// this object's position. Each drag frame moves the map to startPos plus the offset from the
    /// press point, not from the previous frame.
    /// </summary>
    private Vector3 mouseLastFramePosition;
    private Vector2 mouseInitialPosition;
    private Vector3 startPos;
    private bool isDragging;
    [SerializeField] public Image darkPanel;

    [SerializeField] public Transform mapClouds; 
    private List<GameObject> clouds = new List<GameObject>(); 
    /// <summary>
    /// Kept parallel to clouds, with the same index. These positions are recorded only on the first
    /// enable and are used to put the clouds back on every later enable.
    /// </summary>
    private List<Vector3> cloudsPositions = new List<Vector3>(); //Clouds initial positions

    public Vector3 lastGatePosition;
    /// <summary>
    /// Gates dragging, the reveal-all button and LoadLevel. LoadSelectedLevel and MoveCameraToGate
    /// do not check it.
    /// </summary>
    public bool isInteractable;

    /// <summary>
    /// Runs on every enable. The lists are filled only once, but everything is hidden again and the
    /// revealed state is reapplied from SaveManager, so the map is rebuilt each time it opens.
    /// </summary>
    void OnEnable()
    {
        // collecting all of the MapGates and MapPaths
        if (mapGates.Count == 0)
            mapGates.AddRange(mapGatesGroup.GetComponentsInChildren<RectTransform>());
        if (mapPaths.Count == 0)
            mapPaths.AddRange(mapPathsGroup.GetComponentsInChildren<Image>());

        // remove some elements from reveal batch coz they dont have to be revealed during animation
        for (int i = 0; i < mapGates.Count; i++)
        {
            if (mapGates[i].gameObject.name == "MapGates" || mapGates[i].gameObject.name == "GateNumber")
            {
                mapGates.Remove(mapGates[i]);
            }
        }

        // each element in array disappear
        for (int i = 0; i < mapGates.Count; i++)
        {
            mapGates[i].gameObject.SetActive(false);
            // Scale is set to zero as well as the object deactivated, so that updateValue1 can
            // later grow the gate from 0 to 1.
            mapGates[i].transform.localScale = new Vector2(0, 0);
        }

        // each element in array disappear
        for (int i = 0; i < mapPaths.Count; i++)
        {
            mapPaths[i].gameObject.SetActive(false);
            // A fill of 0 lets updateValue2 and updateValue3 draw the path in from empty.
            mapPaths[i].fillAmount = 0;
        }

        // getting info about revealed levels
        Global.gamePaused = false;
        // Reset to null before the copy, so an array from an earlier load is not kept when the
        // save has none.
        Global.gameLevels = null;
        if (SaveManager.inst.initialSave.gameLevels != null)
            Global.gameLevels = SaveManager.inst.initialSave.gameLevels;

        //Clouds positions initialization/update
        if (clouds.Count > 0)
        {
            for (int i = 0; i < clouds.Count; i++)
            {
                // On later enables each cloud is put back at its first position before clouds are
                // hidden again, because earlier reveals moved some of them away.
                clouds[i].gameObject.transform.position = cloudsPositions[i]; //Position reset
            }
        }
        else
        {
            mapClouds.gameObject.SetActive(true); //Computing in order to get all child objects
            // Iterating a Transform visits only its direct children, so only top-level children of
            // mapClouds count as clouds.
            foreach (Transform cloudTransform in mapClouds)
            {
                clouds.Add(cloudTransform.gameObject); //Object
                cloudsPositions.Add(cloudTransform.position); //Object initial position
            }
        }
        // Clouds are handled before the levels are shown; both steps index mapGates by the
        // position in Global.gameLevels.
        HideRevealedLevelsClouds();
        ShowRevealedLevels();

        isDragging = false;
    }

    /// <summary>
    /// A press starts a drag only when the game is not paused and the map is interactable.
    /// </summary>
    void Update()
    {
        if (Input.GetMouseButtonDown(0) && !Global.gamePaused && isInteractable)
        {
            isDragging = true;
            // Converts the mouse screen point to a world point on this RectTransform's plane, so
            // the offset below is in world units.
            RectTransformUtility.ScreenPointToWorldPointInRectangle(gameObject.GetComponent<RectTransform>(), (Vector2)Input.mousePosition, Camera.main, out mouseLastFramePosition);
            startPos = gameObject.transform.position;
            mouseInitialPosition = Input.mousePosition;
        }

        // The map stays still until the mouse leaves its press point, so a click without movement
        // leaves the position unchanged.
        if (isDragging && (Vector2)Input.mousePosition != mouseInitialPosition)
        {
            Vector3 mousePosition;
            RectTransformUtility.ScreenPointToWorldPointInRectangle(gameObject.GetComponent<RectTransform>(), (Vector2)Input.mousePosition, Camera.main, out mousePosition);
            Vector3 off = mousePosition - mouseLastFramePosition;
            Vector3 position = startPos + off;
            // temp holds the position from before this frame's move, so the move can be rolled
            // back when the anchored position goes past ±1000.
            Vector3 temp = gameObject.transform.position;
            gameObject.transform.position = position;
            Vector2 pos = gameObject.GetComponent<RectTransform>().anchoredPosition;
            // The whole move is kept when the new anchored position is strictly inside ±1000 on
            // both axes; for example, (999, -500) keeps it.
            if (pos.x < 1000 && pos.x > -1000 && pos.y < 1000 && pos.y > -1000)
            {
                gameObject.transform.position = position;
            }
            else
            {
                // Worked cases: an anchored position of (1200, 300) first rolls back to temp, then
                // the y branch applies position with x copied from temp, so only the vertical part
                // of the move stays. An anchored position of (300, 1200) applies the move, then
                // the y branch restores temp, so the map does not move that frame.
                if (pos.x < 1000 && pos.x > -1000)
                {
                    position.z = gameObject.transform.position.z;
                    gameObject.transform.position = position;
                }
                else
                {
                    gameObject.transform.position = temp;
                }

                if (pos.y < 1000 && pos.y > -1000)
                {
                    position.x = gameObject.transform.position.x;
                    gameObject.transform.position = position;
                }
                else
                {
                    gameObject.transform.position = temp;
                }
            }
        }

        // Release skips the pause and isInteractable checks, so a drag always ends when the button
        // is released.
        if (Input.GetMouseButtonUp(0))
        {
            isDragging = false;
        }
    }

    // this function set some clouds when scene is loaded
    private void HideRevealedLevelsClouds()
    {
        // For each revealed level, every cloud within 200 anchored units of that level's gate is
        // parked at world (1000, 1000, 0). This needs a mapGates entry for each index of
        // Global.gameLevels.
        for (int i = 0; i < Global.gameLevels.Length; i++)
        {
            if (Global.gameLevels[i].isRevealed)
            {
                for (int j = 0; j < clouds.Count; j++)
                {
                    if (Vector2.Distance(mapGates[i].anchoredPosition, clouds[j].gameObject.GetComponent<RectTransform>().anchoredPosition) < 200f)
                    {
                        clouds[j].gameObject.transform.position = new Vector3(1000f, 1000f, 0);
                    }
                }
            }
        }
    }

    // this function set some clouds when next gate is revealed
    private void CheckRevealedLevels(int gateNumber)
    {
        // gateNumber must be at least 1, because the previous gate sets the direction. Clouds near
        // the new gate are pushed along the diagonal, or the axis, from the previous gate toward it. For
        // example, previous gate (0, 0) and new gate (300, 200) give index 0, which is world
        // (1000, 1000, 0).
        int distance = -1;
        float fromGateX = mapGates[gateNumber - 1].anchoredPosition.x;
        float fromGateY = mapGates[gateNumber - 1].anchoredPosition.y;
        float toGateX = mapGates[gateNumber].anchoredPosition.x;
        float toGateY = mapGates[gateNumber].anchoredPosition.y;

        Vector3[] directions =
        {
            new Vector3(1000, 1000, 0),
            new Vector3(1000, 0, 0),
            new Vector3(1000, -1000, 0),
            new Vector3(0, -1000, 0),
            new Vector3(-1000, -1000, 0),
            new Vector3(-1000, 0, 0),
            new Vector3(-1000, 1000, 0),
            new Vector3(0, 1000, 0)
        };

        for (int i = 0; i < clouds.Count; i++)
        {
            // Only clouds within 200 anchored units of the newly revealed gate move; all other
            // clouds stay where they are.
            if (Vector2.Distance(mapGates[gateNumber].anchoredPosition, clouds[i].gameObject.GetComponent<RectTransform>().anchoredPosition) < 200f)
            {
                Vector3 endPos = clouds[i].gameObject.transform.position;
                if (distance == -1)
                {
                    // A diagonal is used, or a straight axis when the gates share a coordinate, and
                    // the index is chosen once per call, so all clouds near one gate leave the same way.
                    if (fromGateX < toGateX && fromGateY < toGateY) distance = 0;
                    else if (fromGateX > toGateX && fromGateY < toGateY) distance = 6;
                    else if (fromGateX < toGateX && fromGateY > toGateY) distance = 2;
                    else if (fromGateX > toGateX && fromGateY > toGateY) distance = 4;
                    else if (fromGateX == toGateX && fromGateY < toGateY) distance = 7;
                    else if (fromGateX == toGateX && fromGateY > toGateY) distance = 3;
                    else if (fromGateY == toGateY && fromGateX < toGateX) distance = 1;
                    else if (fromGateY == toGateY && fromGateX > toGateX) distance = 5;
                }
                // directions holds fixed world targets, not offsets, so every affected cloud is
                // tweened to the same point in 0.1 s. For example, it goes to (1000, 0, 0) when
                // the new gate lies directly to the right of the previous one.
                endPos = directions[distance];
                LeanTween.move(clouds[i], endPos, 0.1f).setEase(LeanTweenType.linear);
            }
        }
    }

    /// <summary>
    /// Shows each revealed gate at full scale at once and, from gate 1 onward, fills in the path
    /// that leads into it.
    /// </summary>
    private void ShowRevealedLevels()
    {
        for (int i = 0; i < Global.gameLevels.Length; i++)
        {
            if (Global.gameLevels[i].isRevealed)
            {
                // Integer division gives the number of extra path entries before this gate. Gates
                // 1 to 10 get 0 and gates 11 to 20 get 1, so gate 11 uses path 11. Gate 0 gives 0,
                // because C# division truncates toward zero.
                pathIndex = (i - 1) / 10;
                mapGates[i].gameObject.SetActive(true);
                mapGates[i].transform.localScale = new Vector2(1, 1);
                if (i >= 1)
                {
                    mapPaths[i - 1 + pathIndex].gameObject.SetActive(true);
                    mapPaths[i - 1 + pathIndex].fillAmount = 1;
                    // A path named "10", "20", "30" or "40" is followed by a second entry for the
                    // same gate, which is shown too. For example, gate 10 uses path 9 and, if path
                    // 9 has one of those names, path 10 as well.
                    if (mapPaths[i - 1 + pathIndex].name == "10" ||
                        mapPaths[i - 1 + pathIndex].name == "20" ||
                        mapPaths[i - 1 + pathIndex].name == "30" ||
                        mapPaths[i - 1 + pathIndex].name == "40")
                    {
                        pathIndex++;
                        mapPaths[i - 1 + pathIndex].gameObject.SetActive(true);
                        mapPaths[i - 1 + pathIndex].fillAmount = 1;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Immediate-mode button at the top left, drawn only while interactable. It hides all clouds
    /// and shows the gate and path entries up to the gate count, without changing Global.gameLevels
    /// or the save.
    /// </summary>
    void OnGUI()
    {
        if (!isInteractable)
            return;
        // just button to reveal all levels
        if (GUI.Button(new Rect(10, 10, 150, 40), "Reveal all map"))
        {
            mapClouds.gameObject.SetActive(false);
            for (int i = 0; i < mapGates.Count; i++)
            {
                mapGates[i].gameObject.SetActive(true);
                mapGates[i].transform.localScale = new Vector3(1, 1, 1);
                mapPaths[i].gameObject.SetActive(true);
                mapPaths[i].fillAmount = 1;
            }
        }
    }

    // === CAMERA CONTROLLING FUNCTIONS ===

    // this function send camera to the selected gate
    public void LoadLevel(int levelIndex)
    {
        if (!isInteractable)
            return;
        // just moving camera with some gate to the center of the screen
        if (!Global.gamePaused)
        {
            // Moving the map by minus the gate's world position puts a gate that moves with the
            // map at world (0, 0, 0). For example, a map at (5, 0, 0) with a gate at (2, 3, 0)
            // gives endPos (3, -3, 0).
            Vector3 endPos = -mapGates[levelIndex - 1].transform.position + gameObject.transform.position;
            // Duration is half the distance measured on x and z only; for example, x going from 5
            // to 3 with z unchanged takes 1 second.
            float duration = Vector2.Distance(new Vector2(gameObject.transform.position.x, gameObject.transform.position.z), new Vector2(endPos.x, endPos.z)) / 2f;
            // levelIndex is one-based here, so gate levelIndex - 1 is centred and stored as the
            // zero-based current level.
            Global.GetCurrentLevelIndex = levelIndex - 1;
            LTDescr lean = LeanTween.move(this.gameObject, endPos, duration).setEase(LeanTweenType.linear);
            // The dark panel is turned off only when the move has finished.
            lean.onComplete = () => { darkPanel.enabled = false; };
        }
    }

    // this function send camera to the selected gate and load level
    public void LoadSelectedLevel(int levelIndex)
    {
        // Three 0.5 s tweens run in parallel: blur size goes from 0 to 5, blur iterations from 0
        // to 4, and the dark panel alpha from 0 to 0.75.
        if (!Global.gamePaused)
        {
            Camera.main.gameObject.GetComponent<BlurOptimized>().enabled = true;
            darkPanel.enabled = true;
            LeanTween.value(gameObject, updateValue4, 0f, 5f, 0.5f).setEase(LeanTweenType.linear);
            LeanTween.value(gameObject, updateValue5, 0f, 4, 0.5f).setEase(LeanTweenType.linear);
            LTDescr lean = LeanTween.value(gameObject, updateValue6, 0f, 0.75f, 0.5f).setEase(LeanTweenType.linear);
            // When the panel tween ends, the loading object is shown and both the map and this
            // object are deactivated. Deactivating stops this object's coroutines and Update, and
            // the next OnEnable rebuilds the map.
            lean.onComplete = () =>
            {
                darkPanel.enabled = false;
                gameLevelLoading.SetActive(true);
                map.SetActive(false);
                gameObject.SetActive(false);
            };
        }
    }

    // just moving camera with some gate to the center of the screen
    public void MoveCameraToGate(int gateNumber)
    {
        // Uses the same target as LoadLevel, but gateNumber is zero-based and the move takes a
        // fixed 0.5 s.
        Vector3 endPos = -mapGates[gateNumber].transform.position + gameObject.transform.position;
        LeanTween.move(this.gameObject, endPos, 0.5f).setEase(LeanTweenType.linear);
    }

    // all this functions below service ones, thats where magic happens
    private void updateValue1(float val)
    {
        // The gate number is read on every tween step, so changing index during a tween switches
        // which gate it scales.
        mapGates[index].transform.localScale = new Vector2(val, val);
    }

    private void updateValue2(float val)
    {
        // Path index + pathIndex is the path leading out of gate index, as used by the forward
        // reveal animations.
        mapPaths[index + pathIndex].fillAmount = val;
    }

    private void updateValue3(float val)
    {
        // Path index - 1 + pathIndex is the path leading into gate index, matching the numbering
        // in ShowRevealedLevels.
        mapPaths[index - 1 + pathIndex].fillAmount = val;
    }

    private void updateValue4(float val)
    {
        Camera.main.gameObject.GetComponent<BlurOptimized>().blurSize = val;
    }
    private void updateValue5(float val)
    {
        // The cast truncates, so a value of 3.9 gives 3, and 4 iterations are reached only at the
        // final step.
        Camera.main.gameObject.GetComponent<BlurOptimized>().blurIterations = (int)val;
    }
    private void updateValue6(float val)
    {
        // Only the alpha changes; the panel colour is always black here.
        darkPanel.color = new Color(0, 0, 0, val);
    }

    // this function slides camera to the center of the screen one by one sequentially reveal
    IEnumerator RevealGate(int gateNumber)
    {
        // Global.gameLevels holds the save's array reference from OnEnable, so marking the gate as
        // revealed also changes the array that SaveManager holds, unless the array was replaced
        // since then.
        yield return new WaitForSeconds(0.5f);
        MoveCameraToGate(gateNumber);
        Global.gameLevels[gateNumber].isRevealed = true;
        // Uses the same numbering as ShowRevealedLevels. The bounds check also skips gate 0, which
        // has no incoming path.
        pathIndex = (gateNumber - 1) / 10;
        index = gateNumber;
        mapGates[gateNumber].gameObject.SetActive(true);
        if (mapPaths.Count > gateNumber - 1 + pathIndex && gateNumber >= 1)
        {
            mapPaths[gateNumber - 1 + pathIndex].gameObject.SetActive(true);
            // updateValue3 reads the index and pathIndex set just above, so it fills path
            // gateNumber - 1 + pathIndex over 0.5 s.
            LeanTween.value(gameObject, updateValue3, 0f, 1f, 0.5f).setEase(LeanTweenType.linear);
            yield return new WaitForSeconds(0.5f);
            if (mapPaths[gateNumber - 1 + pathIndex].name == "10" ||
                mapPaths[gateNumber - 1 + pathIndex].name == "20" ||
                mapPaths[gateNumber - 1 + pathIndex].name == "30" ||
                mapPaths[gateNumber - 1 + pathIndex].name == "40")
            {
                // Because updateValue3 reads pathIndex on every step, this tween fills the second
                // entry after the increment.
                pathIndex++;
                mapPaths[gateNumber - 1 + pathIndex].gameObject.SetActive(true);
                LeanTween.value(gameObject, updateValue3, 0f, 1f, 0.5f).setEase(LeanTweenType.linear);
                yield return new WaitForSeconds(0.5f);
            }
        }
        // The gate grows from scale 0 to 1 last, after its paths have been drawn.
        LeanTween.value(gameObject, updateValue1, 0f, 1f, 0.25f).setEase(LeanTweenType.linear);
        yield return new WaitForEndOfFrame();
    }

    // just sequential reveal of all gates
    IEnumerator GatesRevealAnimation()
    {
        // Reveals gates from 0 in order. Each gate grows over 0.25 s, then the path leading out of
        // it fills over 0.5 s, and each wait matches its tween so every callback reads the right
        // index.
        yield return new WaitForSeconds(0.1f);
        pathIndex = 0;
        for (int i = 0; i < mapGates.Count; i++)
        {
            index = i;
            mapGates[i].gameObject.SetActive(true);
            // The bounds check lets the last gates, which have no outgoing path entry, still grow.
            if (mapPaths.Count > i + pathIndex)
            {
                mapPaths[i + pathIndex].gameObject.SetActive(true);
            }
            LeanTween.value(gameObject, updateValue1, 0f, 1f, 0.25f).setEase(LeanTweenType.linear);
            yield return new WaitForSeconds(0.25f);
            if (mapPaths.Count > i + pathIndex)
            {
                LeanTween.value(gameObject, updateValue2, 0f, 1f, 0.5f).setEase(LeanTweenType.linear);
                yield return new WaitForSeconds(0.5f);
                if (mapPaths[i + pathIndex].name == "10" ||
                mapPaths[i + pathIndex].name == "20" ||
                mapPaths[i + pathIndex].name == "30" ||
                mapPaths[i + pathIndex].name == "40")
                {
                    // A path named "10" to "40" is followed by a second entry that fills before
                    // the next gate starts.
                    pathIndex++;
                    mapPaths[i + pathIndex].gameObject.SetActive(true);
                    LeanTween.value(gameObject, updateValue2, 0f, 1f, 0.5f).setEase(LeanTweenType.linear);
                    yield return new WaitForSeconds(0.5f);
                }
            }
        }
        yield return new WaitForEndOfFrame();
    }

    // same as previous but faster
    IEnumerator GatesRevealAnimationFast()
    {
        // pos is the map position before the animation. It is written back after each wait, so the
        // map ends where it started.
        Vector3 pos = gameObject.transform.position;
        yield return new WaitForSeconds(0.1f);
        pathIndex = 0;
        for (int i = 0; i < mapGates.Count; i++)
        {
            gameObject.transform.position = pos;
            mapGates[i].gameObject.SetActive(true);
            if (mapPaths.Count > i + pathIndex)
            {
                mapPaths[i + pathIndex].gameObject.SetActive(true);
            }
            LeanTween.value(gameObject, updateValue1, 0f, 1f, 0.01f).setEase(LeanTweenType.linear);
            if (i > 0)
            {
                // From the second gate onward, clouds around each gate are pushed away in the
                // direction from the previous gate.
                CheckRevealedLevels(i);
            }
            yield return new WaitForSeconds(0.01f);
            gameObject.transform.position = pos;
            if (mapPaths.Count > i + pathIndex)
            {
                LeanTween.value(gameObject, updateValue2, 0f, 1f, 0.01f).setEase(LeanTweenType.linear);
                yield return new WaitForSeconds(0.01f);
                if (mapPaths[i + pathIndex].name == "10" ||
                mapPaths[i + pathIndex].name == "20" ||
                mapPaths[i + pathIndex].name == "30" ||
                mapPaths[i + pathIndex].name == "40")
                {
                    pathIndex++;
                    mapPaths[i + pathIndex].gameObject.SetActive(true);
                    LeanTween.value(gameObject, updateValue2, 0f, 1f, 0.01f).setEase(LeanTweenType.linear);
                    yield return new WaitForSeconds(0.01f);
                    gameObject.transform.position = pos;
                }
            }
        }
        gameObject.transform.position = pos;
        // A final pass sets every gate to full scale and the first mapGates.Count paths to full
        // fill, in case a 0.01 s tween has not finished.
        for (int i = 0; i < mapGates.Count; i++)
        {
            mapGates[i].transform.localScale = new Vector3(1, 1, 1);
            mapPaths[i].fillAmount = 1;
        }
        yield return new WaitForEndOfFrame();
    }
}
