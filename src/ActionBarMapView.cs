/*
 * Switches the dungeon between its normal view and a top-down map. ShowMap hides the action bar
 * and pauses the game. It lays each "Model" object flat, sinks walls, hides "HideAtMapView"
 * objects and tweens the main camera above the centre of the stored bounds. HideMap restores the
 * saved character transforms and the camera, and reopens the action bar when its tween completes.
 * The static viewChanged flag is false while a camera tween runs, so either call during a
 * transition returns at once. HideMap reuses the arrays filled by ShowMap, so it must follow a
 * ShowMap.
 */
using UnityEngine;

public class ActionBarMapView : MonoBehaviour {
    public GameObject actionBar;

    GameObject _cameraObject;
    Vector3 cameraPosition, cameraRotation;
    Vector2 dungeonCenterPosition;
    /// <summary>
    /// Recomputed on every ShowMap from the static bounds below.
    /// </summary>
    public static Vector2 dungeonSize;
    Vector3[] characterPosition, characterRotation, characterScale;
    GameObject directionalLightObject;
    Light _directionalLight;
    GameObject[] characters, walls, hideAtMapView;

    public static bool activateMapView;
    /// <summary>
    /// If these bounds are never changed, ShowMap gets a centre of (0, 0) and a size of (-20, -20).
    /// </summary>
    public static float minX = 10, minZ = 10, maxX = -10, maxZ = -10;
    /// <summary>
    /// True when no camera transition is in progress; each transition sets it false and its rotate
    /// tween's completion sets it back.
    /// </summary>
    public static bool viewChanged = true;

    Light directionalLight {
        get {
            if (_directionalLight == null) {
                // The light is found by hierarchy path on first use and cached.
                directionalLightObject = GameObject.Find("Dungeon/Directional light");
                _directionalLight = directionalLightObject.GetComponent<Light>();
            }
            return _directionalLight;
        } set {
            _directionalLight = value;
        }
    }

    GameObject cameraObject {
        get {
            if (_cameraObject == null) {
                _cameraObject = GameObject.Find("Main Camera");
            }
            return _cameraObject;
        } set {
            _cameraObject = value;
        }
    }
    public void ShowMap () {

        // A call made while the camera is still tweening is ignored.
        if (!viewChanged)
            return;

        actionBar.SetActive(false);
        gameObject.SetActive(true);
        Global.activeScreen = ActiveScreenType.MapView;
        activateMapView = true;
        // For example, minX 0, maxX 20, minZ 4 and maxZ 10 give a centre of (10, 7) and a size of
        // (20, 6), so the camera is sent to height 50.
        dungeonCenterPosition = new Vector2((minX + maxX) / 2, (minZ + maxZ) / 2);
        dungeonSize = new Vector2(maxX - minX, maxZ - minZ);
        directionalLight.shadows = LightShadows.None;
        characters = GameObject.FindGameObjectsWithTag("Model");
        characterPosition = new Vector3[characters.Length];
        characterRotation = new Vector3[characters.Length];
        characterScale = new Vector3[characters.Length];
        for (int i = 0; i < characters.Length; ++i) {
            // Non-player models under a HighlightScriptChip parent get its hover highlight
            // switched on for the map.
            if (characters[i].name != "Player(Clone)" && characters[i].gameObject.transform.parent.gameObject.GetComponent<HighlightScriptChip>() != null) {
                characters[i].gameObject.transform.parent.gameObject.GetComponent<HighlightScriptChip>().OnMouseEnter();
            }
            // Local position, world rotation and local scale are saved per index, and HideMap
            // restores them by the same index.
            characterPosition[i] = characters[i].transform.localPosition;
            characterRotation[i] = characters[i].transform.eulerAngles;
            characterScale[i] = characters[i].transform.localScale;
            characters[i].transform.eulerAngles = new Vector3(0, 180, 270);
            // The model is laid flat and shifted by half its renderer's world z extent. Scale is
            // then made uniform from its x scale.
            characters[i].transform.localPosition = new Vector3((characters[i].GetComponent<Renderer>().bounds.size.z / 2), .002f, 0);
            characters[i].transform.localScale = new Vector3(characters[i].transform.localScale.x, characters[i].transform.localScale.x, characters[i].transform.localScale.x);
        }
        walls = GameObject.FindGameObjectsWithTag("Wall");
        for (int i = 0; i < walls.Length; ++i) {
            // Walls are sunk to -0.5; HideMap sets them to 0.37 rather than to a saved value.
            walls[i].transform.localPosition = new Vector3(0, -.5f, 0);

        }
        hideAtMapView = GameObject.FindGameObjectsWithTag("HideAtMapView");
        for (int i = 0; i < hideAtMapView.Length; ++i) {
            // Objects with a renderer only have it disabled; objects without one are deactivated.
            if (hideAtMapView[i].GetComponent<Renderer>() != null) {
                hideAtMapView[i].GetComponent<Renderer>().enabled = false;
            } else {
                hideAtMapView[i].SetActive(false);
            }


        }
        // The camera's local position and world rotation are saved for HideMap.
        cameraPosition = cameraObject.transform.localPosition;
        cameraRotation = cameraObject.transform.eulerAngles;
        viewChanged = false;
        // Camera height is 2.5 times the x extent of the bounds.
        LeanTween.move(cameraObject, new Vector3(dungeonCenterPosition.x, dungeonSize.x * 2.5f, dungeonCenterPosition.y), 1);
        // Both tweens take one second; only the rotate tween's completion clears the transition
        // guard.
        LTDescr tween = LeanTween.rotate(cameraObject, new Vector3(90, 270, 0), 1);
        tween.onComplete = () => {
            viewChanged = true;
        };

        Global.gamePaused = true;
    }

    public void HideMap () {

        if (!viewChanged)
            return;
        Global.activeScreen = ActiveScreenType.None;
        directionalLight.shadows = LightShadows.Soft;

        for (int i = 0; i < characters.Length; ++i) {
            if (characters[i].name != "Player(Clone)" && characters[i].gameObject.transform.parent.gameObject.GetComponent<HighlightScriptChip>() != null) {
                characters[i].gameObject.transform.parent.gameObject.GetComponent<HighlightScriptChip>().OnMouseExit();
            }
            characters[i].transform.localPosition = characterPosition[i];
            characters[i].transform.eulerAngles = characterRotation[i];
            characters[i].transform.localScale = characterScale[i];
        }
        for (int i = 0; i < walls.Length; ++i) {
            walls[i].transform.localPosition = new Vector3(0, .37f, 0);
        }
        for (int i = 0; i < hideAtMapView.Length; ++i) {
            if (hideAtMapView[i].GetComponent<Renderer>() != null) {
                // A renderer is re-enabled only if the first child's MeshRenderer is enabled, so
                // the object needs at least one child with one.
                if (hideAtMapView[i].transform.GetChild(0).gameObject.GetComponent<MeshRenderer>().enabled) {
                    hideAtMapView[i].GetComponent<Renderer>().enabled = true;
                }
            } else {
                hideAtMapView[i].SetActive(true);
            }


        }
        // The action bar, deactivating this object, the end-turn panel and unpausing all wait for
        // the return tween to finish.
        viewChanged = false;
        LeanTween.moveLocal(cameraObject, cameraPosition, 1);
        LTDescr tween = LeanTween.rotate(cameraObject, cameraRotation, 1);
        tween.onComplete = () => {
            activateMapView = false;
            viewChanged = true;
            actionBar.SetActive(true);
            gameObject.SetActive(false);
            Global.endTurn.EnableEndTurnPanel();
            Global.gamePaused = false;
        };
    }
}
