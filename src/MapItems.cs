/*
 * Runs a draggable level map. On enable it collects the gate markers and path images under their
 * groups, hides them all, and syncs the level list between the save data and Global. It then
 * re-shows the gates and paths of revealed levels and plays a reveal animation for completed ones.
 * Clouds are recorded once with their starting positions, restored on each enable, and moved away
 * near revealed gates. Update pans the map with mouse drags, clamped so a margin of frameSize
 * around the map keeps covering the screen. Reveal coroutines and the updateValue tween callbacks
 * share the index and pathIndex fields, so each tween acts on whatever gate and path those fields
 * name while it runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MapItems : MonoBehaviour
{
    public GameObject map;
    public GameObject mapGatesGroup;
    /// <summary>
    /// Filled on first enable. Entry i is used as the gate of Global.gameLevels[i], so the child
    /// order under mapGatesGroup must match the level order.
    /// </summary>
    private List<RectTransform> mapGates = new List<RectTransform>();
    /// <summary>
    /// Path images in child order. Gate i's incoming path sits at i-1 plus one extra slot for each
    /// full block of ten gates, because a path named "10", "20", "30" or "40" is followed by a
    /// second path image.
    /// </summary>
    private List<Image> mapPaths = new List<Image>();
    public GameObject mapPathsGroup;
    public GameObject dungeonObjective;
    public GameObject gameLevelLoading;

    /// <summary>
    /// Gate read by updateValue1 and by the path callbacks on every tween frame, so it must be set
    /// before those tweens start.
    /// </summary>
    private int index;
    /// <summary>
    /// Offset added to path indices. It grows by one each time a path named "10", "20", "30" or
    /// "40" is passed.
    /// </summary>
    private int pathIndex;
    /// <summary>
    /// World point under the mouse at press time. It is only set on press, so a drag offset is
    /// always measured from where the press began.
    /// </summary>
    private Vector3 mouseLastFramePosition;
    private Vector2 mouseInitialPosition;
    private Vector3 startPos;
    private bool isDragging;
    /// <summary>
    /// Cleared while the full-map reveal runs and set again when it ends, so the OnGUI button
    /// cannot restart it mid-animation.
    /// </summary>
    private bool allowToRevealAllMap = true;
    /// <summary>
    /// Margin in world units that must stay beyond every screen edge when the map is dragged.
    /// </summary>
    private int frameSize = 1500;
    public Image darkPanel;

    public Transform mapClouds;
    /// <summary>
    /// Parallel to cloudsPositions: entry i is a cloud and entry i of the other list is its world
    /// position at first enable.
    /// </summary>
    private List<GameObject> clouds = new List<GameObject>(); 
    private List<Vector3> cloudsPositions = new List<Vector3>(); 

    private void OnEnable()
    {
        // Lists are filled only while empty, so enabling again does not add duplicates.
        if (mapGates.Count == 0)
            mapGates.AddRange(mapGatesGroup.GetComponentsInChildren<RectTransform>());
        if (mapPaths.Count == 0)
            mapPaths.AddRange(mapPathsGroup.GetComponentsInChildren<Image>());

        // GetComponentsInChildren includes the group object itself. The group root and any
        // GateNumber objects are dropped so that only real gates remain.
        for (int i = 0; i < mapGates.Count; i++)
        {
            if (mapGates[i].gameObject.name == "MapGates" || mapGates[i].gameObject.name == "GateNumber")
            {
                mapGates.Remove(mapGates[i]);
            }
        }

        // Scale 0 lets the reveal tweens grow each gate from nothing. Gates that are already
        // revealed are set back to scale 1 in ShowRevealedLevels.
        for (int i = 0; i < mapGates.Count; i++)
        {
            mapGates[i].gameObject.SetActive(false);
            mapGates[i].localScale = new Vector2(0, 0);
        }

        for (int i = 0; i < mapPaths.Count; i++)
        {
            mapPaths[i].gameObject.SetActive(false);
            mapPaths[i].fillAmount = 0;
        }

        // Saved levels take priority over Global. If nothing is saved yet, the save adopts
        // Global's current levels, so both refer to the same array.
        if (SaveManager.inst.initialSave.gameLevels != null)
        {
            Global.gameLevels = SaveManager.inst.initialSave.gameLevels;
        }

        // Unpausing here lets dragging and LoadLevel respond again on the map.
        Global.gamePaused = false;

        if (SaveManager.inst.initialSave.gameLevels == null)
        {
            SaveManager.inst.initialSave.gameLevels = Global.gameLevels;
        }

        // Clouds moved away on an earlier visit go back to their recorded spots first, and are
        // then cleared again only around revealed gates.
        if (clouds.Count > 0)
        {
            for (int i = 0; i < clouds.Count; i++)
            {
                clouds[i].gameObject.transform.position = cloudsPositions[i];
            }
        }
        else
        {
            mapClouds.gameObject.SetActive(true);
            foreach (Transform child in mapClouds)
            {
                clouds.Add(child.gameObject);
                cloudsPositions.Add(child.position);
            }
        }

        // Clouds must be cleared before ShowRevealedLevels, because the completed-level pass there
        // tweens the remaining clouds near newly revealed gates.
        HideRevealedLevelsClouds();
        ShowRevealedLevels();
        isDragging = false;
    }

    private void Update()
    {
        if (Input.GetMouseButtonDown(0) && !Global.gamePaused)
        {
            isDragging = true;
            Vector3 mousePositionInWorld;
            // Projects the screen mouse onto this RectTransform's plane, giving a world point
            // comparable to the map's transform.position.
            RectTransformUtility.ScreenPointToWorldPointInRectangle(gameObject.GetComponent<RectTransform>(), Input.mousePosition, Camera.main, out mousePositionInWorld);
            mouseLastFramePosition = mousePositionInWorld;
            startPos = gameObject.transform.position;
            mouseInitialPosition = Input.mousePosition;
        }

        // Nothing moves until the mouse leaves its press position, so a plain click on a gate does
        // not shift the map.
        if (isDragging && (Vector2)Input.mousePosition != mouseInitialPosition)
        {
            Vector3 mousePositionInWorld;
            RectTransformUtility.ScreenPointToWorldPointInRectangle(gameObject.GetComponent<RectTransform>(), Input.mousePosition, Camera.main, out mousePositionInWorld);
            // The candidate position is the map position at press plus the mouse's world
            // displacement since the press.
            Vector3 dPosition = startPos + (mousePositionInWorld - mouseLastFramePosition);

            // The full move is accepted only if the map's left, right, bottom and top edges
            // (centre ± frameSize) all stay past the screen. Otherwise the move is kept on one
            // axis only: horizontal with the current y, or vertical with the current x. If neither
            // axis passes, the map stays put. For example, a diagonal drag that would expose the
            // top edge still slides the map sideways.
            if (Camera.main.WorldToScreenPoint(dPosition + new Vector3(-frameSize, 0, 0)).x < 0 &&
                Camera.main.WorldToScreenPoint(dPosition + new Vector3(frameSize, 0, 0)).x > Screen.width &&
                Camera.main.WorldToScreenPoint(dPosition + new Vector3(0, -frameSize, 0)).y < 0 &&
                Camera.main.WorldToScreenPoint(dPosition + new Vector3(0, frameSize, 0)).y > Screen.height)
            {
                gameObject.transform.position = dPosition;
            }

            else if (Camera.main.WorldToScreenPoint(dPosition + new Vector3(-frameSize, 0, 0)).x < 0 && Camera.main.WorldToScreenPoint(dPosition + new Vector3(frameSize, 0, 0)).x > Screen.width)
            {
                dPosition.y = gameObject.transform.position.y;
                gameObject.transform.position = dPosition;
            }

            else if (Camera.main.WorldToScreenPoint(dPosition + new Vector3(0, -frameSize, 0)).y < 0 && Camera.main.WorldToScreenPoint(dPosition + new Vector3(0, frameSize, 0)).y > Screen.height)
            {
                dPosition.x = gameObject.transform.position.x;
                gameObject.transform.position = dPosition;
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            isDragging = false;
        }
    }

    /// <summary>
    /// For each revealed level, every cloud whose anchored position lies within 200 units of that
    /// level's gate is placed instantly at world (1000,1000,0).
    /// </summary>
    private void HideRevealedLevelsClouds()
    {
        for (int i = 0; i < Global.gameLevels.Length; i++)
        {
            if (Global.gameLevels[i].isRevealed)
            {
                for (int j = 0; j < clouds.Count; j++)
                {
                    if (Vector2.Distance(mapGates[i].anchoredPosition, clouds[j].gameObject.GetComponent<RectTransform>().anchoredPosition) < 200)
                    {
                        clouds[j].gameObject.transform.position = new Vector3(1000, 1000, 0);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Tweens the clouds near gate gateNumber away in 0.1 s, in the direction from the previous
    /// gate to this one. It reads mapGates[gateNumber - 1], so gateNumber must be at least 1. For
    /// example, with the previous gate left of and below this one, the clouds go to (1000,1000,0).
    /// </summary>
    private void CheckRevealedLevels(int gateNumber)
    {
        // This local index is separate from the field of the same name that the tween callbacks
        // read.
        int index = -1;

        float x1 = mapGates[gateNumber - 1].anchoredPosition.x;
        float y1 = mapGates[gateNumber - 1].anchoredPosition.y;

        float x2 = mapGates[gateNumber].anchoredPosition.x;
        float y2 = mapGates[gateNumber].anchoredPosition.y;

        Vector3[] positions = new Vector3[8];

        positions[0] = new Vector3(1000, 1000, 0);
        positions[1] = new Vector3(1000, 0, 0);
        positions[2] = new Vector3(1000, -1000, 0);
        positions[3] = new Vector3(0, -1000, 0);
        positions[4] = new Vector3(-1000, -1000, 0);
        positions[5] = new Vector3(-1000, 0, 0);
        positions[6] = new Vector3(-1000, 1000, 0);
        positions[7] = new Vector3(0, 1000, 0);

        for (int j = 0; j < clouds.Count; j++)
        {
            if (Vector2.Distance(mapGates[gateNumber].anchoredPosition, clouds[j].gameObject.GetComponent<RectTransform>().anchoredPosition) < 200)
            {
                Vector3 endPosition = clouds[j].gameObject.transform.position;

                // The direction is chosen on the first nearby cloud and reused for every other
                // cloud around the same gate.
                if (index == -1)
                {
                    // Ties count as "not greater", so a gate directly above the previous one gives
                    // entry 0 (up-right) rather than straight up.
                    if (x1 <= x2 && y1 <= y2)
                    {
                        index = 0;
                    }
                    else if (x1 > x2 && y1 <= y2)
                    {
                        index = 6;
                    }
                    else if (x1 <= x2 && y1 > y2)
                    {
                        index = 2;
                    }
                    else if (x1 > x2 && y1 > y2)
                    {
                        index = 4;
                    }
                }

                endPosition = positions[index];

                LeanTween.move(clouds[j], endPosition, 0.1f).setEase(LeanTweenType.linear);
            }
        }
    }

    private void ShowRevealedLevels()
    {
        for (int i = 0; i < Global.gameLevels.Length; i++)
        {
            if (Global.gameLevels[i].isRevealed)
            {
                // Integer division gives the extra-path offset. For example, i=11 gives 1, so its
                // path is mapPaths[11]; i=5 gives 0, so its path is mapPaths[4].
                pathIndex = (i - 1) / 10;

                mapGates[i].gameObject.SetActive(true);
                mapGates[i].localScale = new Vector2(1, 1);

                // Gate 0 has no incoming path.
                if (i >= 1)
                {
                    mapPaths[i - 1 + pathIndex].gameObject.SetActive(true);
                    mapPaths[i - 1 + pathIndex].fillAmount = 1;

                    // When the path just shown closes a block of ten, its paired second image is
                    // shown as well.
                    if (mapPaths[i - 1 + pathIndex].name == "10" || mapPaths[i - 1 + pathIndex].name == "20" || mapPaths[i - 1 + pathIndex].name == "30" || mapPaths[i - 1 + pathIndex].name == "40")
                    {
                        pathIndex += 1;
                        mapPaths[i - 1 + pathIndex].gameObject.SetActive(true);
                        mapPaths[i - 1 + pathIndex].fillAmount = 1;
                    }
                }
            }
        }

        // Every completed level starts its own RevealGate in the same frame, and each waits 0.5 s
        // before acting. The clouds near that gate are tweened away at once.
        for (int i = 0; i < Global.gameLevels.Length; i++)
        {
            if (Global.gameLevels[i].isCompleted)
            {
                StartCoroutine(RevealGate(i));
                if (i > 0)
                {
                    CheckRevealedLevels(i);
                }
            }
        }
    }

    private void OnGUI()
    {
        // The button is drawn every GUI pass, but it only acts while allowToRevealAllMap is set.
        // It hides everything, centres the map and replays the quick reveal of all gates.
        if(GUI.Button(new Rect(10, 10, 150, 40), "Reveal all map") && allowToRevealAllMap)
        {
            for (int i = 0; i < mapGates.Count; i++)
            {
                mapGates[i].gameObject.SetActive(false);
                mapGates[i].localScale = new Vector2(0, 0);
            }

            for (int i = 0; i < mapPaths.Count; i++)
            {
                mapPaths[i].gameObject.SetActive(false);
                mapPaths[i].fillAmount = 0;
            }

            StartCoroutine(GatesRevealAnimationFast());
            LeanTween.move(gameObject, new Vector3(0, 0, 1125), 0.5f);
            allowToRevealAllMap = false;
        }
    }

    /// <summary>
    /// levelIndex is 1-based. The map pans so that gate levelIndex-1 moves to where the world
    /// origin was, at 650 units per second. For example, 1300 units away takes 2 s. The zero-based
    /// index is stored in Global.
    /// </summary>
    public void LoadLevel(int levelIndex)
    {
        if (!Global.gamePaused)
        {
            Vector3 endPos = -mapGates[levelIndex - 1].transform.position + gameObject.transform.position;
            endPos.z = 0;
            float delay = Vector2.Distance(gameObject.transform.position, endPos) / 650;

            Global.GetCurrentLevelIndex = levelIndex - 1;

            LTDescr move = LeanTween.move(gameObject, endPos, delay).setEase(LeanTweenType.linear);
            move.onComplete = () => { darkPanel.enabled = false; };
        }
    }

    /// <summary>
    /// Over 0.5 s it raises the camera blur size to 5, the blur iterations to 4 and the dark panel
    /// alpha to 0.75. When the alpha tween ends, it swaps the map for the loading screen.
    /// </summary>
    public void LoadSelectedLevel(int levelIndex)
    {
        if (!Global.gamePaused)
        {
            Global.activeScreen = ActiveScreenType.GameLevelLoading;
            Camera.main.gameObject.GetComponent<UnityStandardAssets.ImageEffects.BlurOptimized>().enabled = true;
            darkPanel.enabled = true;

            LeanTween.value(gameObject, updateValue4, 0.0f, 5, 0.5f).setEase(LeanTweenType.linear);
            LeanTween.value(gameObject, updateValue5, 0.0f, 4, 0.5f).setEase(LeanTweenType.linear);
            LTDescr move = LeanTween.value(gameObject, updateValue6, 0.0f, 0.75f, 0.5f).setEase(LeanTweenType.linear);
            move.onComplete = () => 
            {
                darkPanel.enabled = false;
                gameLevelLoading.SetActive(true);
                map.SetActive(false);
                // Deactivating this object last stops its own Update and drag handling.
                gameObject.SetActive(false);
            };
        }
    }

    /// <summary>
    /// gateNumber is zero-based here. The map itself moves, not the camera, over a fixed 0.5 s.
    /// </summary>
    public void MoveCameraToGate(int gateNumber)
    {
        Vector3 endPos = -mapGates[gateNumber].transform.position + gameObject.transform.position;
        endPos.z = 0;
        LeanTween.move(gameObject, endPos, 0.5f).setEase(LeanTweenType.linear);
    }

    /// <summary>
    /// Grows the gate named by the index field.
    /// </summary>
    private void updateValue1(float val)
    {
        mapGates[index].localScale = new Vector2(val, val);
    }

    /// <summary>
    /// Fills the path leaving gate index, as laid out in the full-map reveals.
    /// </summary>
    private void updateValue2(float val)
    {
        mapPaths[index + pathIndex].fillAmount = val;
    }

    /// <summary>
    /// Fills the path entering gate index, as used by RevealGate.
    /// </summary>
    private void updateValue3(float val)
    {
        mapPaths[index - 1 + pathIndex].fillAmount = val;
    }

    private void updateValue4(float val)
    {
        Camera.main.gameObject.GetComponent<UnityStandardAssets.ImageEffects.BlurOptimized>().blurSize = val;
    }

    private void updateValue5(float val)
    {
        // The tweened float is truncated, so the iterations step 0,1,2,3 and only reach 4 at the
        // end.
        Camera.main.gameObject.GetComponent<UnityStandardAssets.ImageEffects.BlurOptimized>().blurIterations = (int)val;
    }

    private void updateValue6(float val)
    {
        darkPanel.color = new Color(0, 0, 0, val);
    }

    /// <summary>
    /// Waits 0.5 s, pans to the gate and marks its level revealed. It then fills the incoming path,
    /// plus the paired extra path after a block of ten, and finally grows the gate over 0.25 s.
    /// </summary>
    IEnumerator RevealGate(int gateNumber)
    {
        yield return new WaitForSeconds(0.5f);
        MoveCameraToGate(gateNumber);
        Global.gameLevels[gateNumber].isRevealed = true;
        pathIndex = (gateNumber - 1) / 10;

        index = gateNumber;
        mapGates[gateNumber].gameObject.SetActive(true);

        // The bounds check keeps a gate with no matching path image from throwing. Gate 0 skips
        // straight to growing.
        if (mapPaths.Count > gateNumber - 1 + pathIndex && gateNumber >= 1)
        {
            mapPaths[gateNumber - 1 + pathIndex].gameObject.SetActive(true);
            LeanTween.value(gameObject, updateValue3, 0.0f, 1, 0.5f).setEase(LeanTweenType.linear);

            // The first fill must finish before pathIndex advances, because the running
            // updateValue3 tween would otherwise switch to the next path.
            yield return new WaitForSeconds(0.5f);

            if (mapPaths[gateNumber - 1 + pathIndex].name == "10" || mapPaths[gateNumber - 1 + pathIndex].name == "20" || mapPaths[gateNumber - 1 + pathIndex].name == "30" || mapPaths[gateNumber - 1 + pathIndex].name == "40")
            {
                pathIndex += 1;
                mapPaths[gateNumber - 1 + pathIndex].gameObject.SetActive(true);
                LeanTween.value(gameObject, updateValue3, 0.0f, 1, 0.5f).setEase(LeanTweenType.linear);
                yield return new WaitForSeconds(0.5f);
            }
        }

        LeanTween.value(gameObject, updateValue1, 0.0f, 1, 0.25f).setEase(LeanTweenType.linear);
        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Reveals every gate in list order, with 0.25 s per gate and 0.5 s per path fill, and then
    /// allows the full-map reveal again.
    /// </summary>
    IEnumerator GatesRevealAnimation()
    {
        yield return new WaitForSeconds(0.1f);

        pathIndex = 0;

        // Here path i+pathIndex is the one leaving gate i. It is filled after the gate has grown.
        for (int i = 0; i < mapGates.Count; i++)
        {
            index = i;
            mapGates[i].gameObject.SetActive(true);

            if (mapPaths.Count > i + pathIndex)
            {
                mapPaths[i + pathIndex].gameObject.SetActive(true);
            }

            LeanTween.value(gameObject, updateValue1, 0.0f, 1, 0.25f).setEase(LeanTweenType.linear);
            yield return new WaitForSeconds(0.25f);

            if (mapPaths.Count > i + pathIndex)
            {
                LeanTween.value(gameObject, updateValue2, 0.0f, 1, 0.5f).setEase(LeanTweenType.linear);

                yield return new WaitForSeconds(0.5f);


                if (mapPaths[i + pathIndex].name == "10" || mapPaths[i + pathIndex].name == "20" || mapPaths[i + pathIndex].name == "30" || mapPaths[i + pathIndex].name == "40")
                {
                    pathIndex += 1;
                    mapPaths[i + pathIndex].gameObject.SetActive(true);
                    LeanTween.value(gameObject, updateValue2, 0.0f, 1, 0.5f).setEase(LeanTweenType.linear);

                    yield return new WaitForSeconds(0.5f);
                }
            }
        }

        allowToRevealAllMap = true;
        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Same sequence as GatesRevealAnimation with 0.01 s steps. It also tweens the clouds away
    /// around each gate after the first.
    /// </summary>
    IEnumerator GatesRevealAnimationFast()
    {
        yield return new WaitForSeconds(0.1f);

        pathIndex = 0;

        for (int i = 0; i < mapGates.Count; i++)
        {
            index = i;
            mapGates[i].gameObject.SetActive(true);

            if (mapPaths.Count > i + pathIndex)
            {
                mapPaths[i + pathIndex].gameObject.SetActive(true);
            }

            LeanTween.value(gameObject, updateValue1, 0.0f, 1, 0.01f).setEase(LeanTweenType.linear);

            if (i > 0)
            {
                CheckRevealedLevels(i);
            }

            yield return new WaitForSeconds(0.01f);

            if (mapPaths.Count > i + pathIndex)
            {
                LeanTween.value(gameObject, updateValue2, 0.0f, 1, 0.01f).setEase(LeanTweenType.linear);
                yield return new WaitForSeconds(0.01f);

                if (mapPaths[i + pathIndex].name == "10" || mapPaths[i + pathIndex].name == "20" || mapPaths[i + pathIndex].name == "30" || mapPaths[i + pathIndex].name == "40")
                {
                    pathIndex += 1;
                    mapPaths[i + pathIndex].gameObject.SetActive(true);
                    LeanTween.value(gameObject, updateValue2, 0.0f, 1, 0.01f).setEase(LeanTweenType.linear);

                    yield return new WaitForSeconds(0.01f);
                }
            }
        }

        allowToRevealAllMap = true;
        yield return new WaitForEndOfFrame();
    }
}
