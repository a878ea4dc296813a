/*
 * Switches the hardware cursor between static textures and their paired pressed variants; each
 * public texture property loads its texture from Resources on first access and caches it.
 * Assigning currentCursorTexture applies that cursor at once and records its matching Animated
 * partner in oldCursorTexture, falling back to the default pair for any other texture. Update
 * shows the partner while the left or right mouse button is held and reapplies
 * currentCursorTexture on release. Both actions run through coroutines that set the cursor and
 * then wait 0.1 seconds. Instance is a static reference, set in Awake or found in the scene on
 * first access.
 */
using UnityEngine;
using System.Collections;

public class CursorHandler : MonoBehaviour
{
    /// <summary>
    /// Public backing field for the property below; a null value reads as the default cursor.
    /// </summary>
    public Texture2D _currentCursorTexture;

    /// <summary>
    /// A null selection is replaced by defaultCursor and cached, so later reads return the same
    /// object.
    /// </summary>
    public Texture2D currentCursorTexture
    {
        get
        {
            if (_currentCursorTexture == null)
            {
                _currentCursorTexture = defaultCursor;
            }
            return _currentCursorTexture;
        }
        set
        {
            // The hotspot is the texture's top-left corner (Vector2.zero) for every cursor in this
            // class.
            Cursor.SetCursor(value, Vector2.zero, CursorMode.Auto);

            // Matching is by reference against the cached textures, so only objects returned by
            // these properties map to their pressed variant; for example, assigning enableMove
            // makes a held mouse button show enableMoveAnimated.
            if (value == identifyCursor)
            {
                oldCursorTexture = identifyCursorAnimated;
            }
            else if (value == enableHand)
            {
                oldCursorTexture = enableHandAnimated;
            }
            else if (value == attacktCursor)
            {
                oldCursorTexture = attacktCursorAnimated;
            }
            else if (value == attacktCursorBehind)
            {
                oldCursorTexture = attacktCursorBehindAnimated;
            }
            else if (value == attacktCursorSide)
            {
                oldCursorTexture = attacktCursorSideAnimated;
            }
            else if (value == disableHand)
            {
                oldCursorTexture = disableHandAnimated;
            }
            else if (value == enableMove)
            {
                oldCursorTexture = enableMoveAnimated;
            }
            else if (value == disableMove)
            {
                oldCursorTexture = disableMoveAnimated;
            }
            else if (value == repairCursor)
            {
                oldCursorTexture = repairCursorAnimated;
            }
            else if (value == grabHand)
            {
                oldCursorTexture = grabHandAnimated;
            }
            else
            {
                oldCursorTexture = defaultCursorAnimated;
            }

            // The value is stored after SetCursor runs; the getter never calls SetCursor itself.
            _currentCursorTexture = value;
        }
    }

    /// <summary>
    /// All texture properties follow this pattern: ?? returns the cached field, or loads and caches
    /// the asset; if the asset is missing, Load returns null and the load is retried on every
    /// access.
    /// </summary>
    Texture2D _attacktCursor;
    public Texture2D attacktCursor
    {
        get
        {
            return _attacktCursor ?? (_attacktCursor = Resources.Load<Texture2D>("Textures/UI/Cursors/Sword"));
        }
    }

    Texture2D _attacktCursorBehind;
    public Texture2D attacktCursorBehind
    {
        get
        {
            return _attacktCursorBehind ?? (_attacktCursorBehind = Resources.Load<Texture2D>("Textures/UI/Cursors/SwordBack"));
        }
    }

    Texture2D _attacktCursorBehindAnimated;
    public Texture2D attacktCursorBehindAnimated
    {
        get
        {
            return _attacktCursorBehindAnimated ?? (_attacktCursorBehindAnimated = Resources.Load<Texture2D>("Textures/UI/Cursors/SwordBackAnimated"));
        }
    }

    Texture2D _attacktCursorSide;
    public Texture2D attacktCursorSide
    {
        get
        {
            return _attacktCursorSide ?? (_attacktCursorSide = Resources.Load<Texture2D>("Textures/UI/Cursors/SwordSide"));
        }
    }

    Texture2D _attacktCursorSideAnimated;
    public Texture2D attacktCursorSideAnimated
    {
        get
        {
            return _attacktCursorSideAnimated ?? (_attacktCursorSideAnimated = Resources.Load<Texture2D>("Textures/UI/Cursors/SwordSideAnimated"));
        }
    }

    Texture2D _enableMove;
    public Texture2D enableMove
    {
        get
        {
            return _enableMove ?? (_enableMove = Resources.Load<Texture2D>("Textures/UI/Cursors/Foot"));
        }
    }

    Texture2D _enableMoveAnimated;
    public Texture2D enableMoveAnimated
    {
        get
        {
            return _enableMoveAnimated ?? (_enableMoveAnimated = Resources.Load<Texture2D>("Textures/UI/Cursors/FootAnimated"));
        }
    }

    Texture2D _disableMove;
    public Texture2D disableMove
    {
        get
        {
            return _disableMove ?? (_disableMove = Resources.Load<Texture2D>("Textures/UI/Cursors/Foot unable"));
        }
    }

    Texture2D _disableMoveAnimated;
    public Texture2D disableMoveAnimated
    {
        get
        {
            return _disableMoveAnimated ?? (_disableMoveAnimated = Resources.Load<Texture2D>("Textures/UI/Cursors/Foot unableAnimated"));
        }
    }

    Texture2D _attacktCursorAnimated;
    public Texture2D attacktCursorAnimated
    {
        get
        {
            return _attacktCursorAnimated ?? (_attacktCursorAnimated = Resources.Load<Texture2D>("Textures/UI/Cursors/SwordAnimated"));
        }
    }

    /// <summary>
    /// Pressed-state texture shown while a mouse button is held; it changes only through
    /// currentCursorTexture's setter and reads as defaultCursorAnimated when unset.
    /// </summary>
    Texture2D _oldCursorTexture;
    Texture2D oldCursorTexture
    {
        get
        {
            if (_oldCursorTexture == null)
            {
                _oldCursorTexture = defaultCursorAnimated;
            }
            return _oldCursorTexture;
        }
        set
        {
            _oldCursorTexture = value;
        }
    }

    Texture2D _identifyCursor;
    public Texture2D identifyCursor
    {
        get
        {
            return _identifyCursor ?? (_identifyCursor = Resources.Load<Texture2D>("Textures/UI/Cursors/IdentifyCursor"));
        }
    }

    Texture2D _grabHand;
    public Texture2D grabHand
    {
        get
        {
            return _grabHand ?? (_grabHand = Resources.Load<Texture2D>("Textures/UI/Cursors/Hand hold"));
        }
    }

    Texture2D _grabHandAnimated;
    public Texture2D grabHandAnimated
    {
        get
        {
            return _grabHandAnimated ?? (_grabHandAnimated = Resources.Load<Texture2D>("Textures/UI/Cursors/HandholdAnimated"));
        }
    }

    Texture2D _defaultCursor;
    public Texture2D defaultCursor
    {
        get
        {
            return _defaultCursor ?? (_defaultCursor = Resources.Load<Texture2D>("Textures/UI/Cursors/DefaultСursor"));
        }
    }

    Texture2D _enableHand;
    public Texture2D enableHand
    {
        get
        {
            return _enableHand ?? (_enableHand = Resources.Load<Texture2D>("Textures/UI/Cursors/Hand"));
        }
    }

    Texture2D _disableHand;
    public Texture2D disableHand
    {
        get
        {
            return _disableHand ?? (_disableHand = Resources.Load<Texture2D>("Textures/UI/Cursors/Hand red"));
        }
    }

    Texture2D _disableHandAnimated;
    public Texture2D disableHandAnimated
    {
        get
        {
            return _disableHandAnimated ?? (_disableHandAnimated = Resources.Load<Texture2D>("Textures/UI/Cursors/Hand redAnimated"));
        }
    }

    Texture2D _identifyCursorAnimated;
    public Texture2D identifyCursorAnimated
    {
        get
        {
            return _identifyCursorAnimated ?? (_identifyCursorAnimated = Resources.Load<Texture2D>("Textures/UI/Cursors/IdentifyCursorAnimated"));
        }
    }

    Texture2D _enableHandAnimated;
    public Texture2D enableHandAnimated
    {
        get
        {
            return _enableHandAnimated ?? (_enableHandAnimated = Resources.Load<Texture2D>("Textures/UI/Cursors/HandAnimated"));
        }
    }

    Texture2D _defaultCursorAnimated;
    public Texture2D defaultCursorAnimated
    {
        get
        {
            return _defaultCursorAnimated ?? (_defaultCursorAnimated = Resources.Load<Texture2D>("Textures/UI/Cursors/DefaultСursorAnimated"));
        }
    }

    Texture2D _repairCursor;
    public Texture2D repairCursor
    {
        get
        {
            return _repairCursor ?? (_repairCursor = Resources.Load<Texture2D>("Textures/UI/Cursors/RepairCursor"));
        }
    }

    Texture2D _repairCursorAnimated;
    public Texture2D repairCursorAnimated
    {
        get
        {
            return _repairCursorAnimated ?? (_repairCursorAnimated = Resources.Load<Texture2D>("Textures/UI/Cursors/RepairCursorAnimated"));
        }
    }

    /// <summary>
    /// The getter searches the scene only when no instance is recorded and, if it finds one, keeps
    /// that object across scene loads.
    /// </summary>
    public static CursorHandler _instance;
    public static CursorHandler Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<CursorHandler>();
                if (_instance != null)
                {
                    DontDestroyOnLoad(_instance.gameObject);
                }
            }
            return _instance;
        }
        set
        {
            _instance = value;
        }
    }

    /// <summary>
    /// Each Awake overwrites the static reference, so the most recently awakened handler becomes
    /// Instance; this path does not call DontDestroyOnLoad.
    /// </summary>
    public void Awake()
    {
        Instance = this as CursorHandler;
    }

    /// <summary>
    /// Button 0 is checked before button 1, and held checks come before release checks;
    /// GetMouseButton is true on every frame a button is held, so AnimateCursor starts each such
    /// frame, and the release frame restores the normal cursor.
    /// </summary>
    public void Update()
    {
        if (Input.GetMouseButton(0))
        {
            StartCoroutine(AnimateCursor());
        }
        else if (Input.GetMouseButtonUp(0))
        {
            StartCoroutine(RestoreCursor());
        }
        else if (Input.GetMouseButton(1))
        {
            StartCoroutine(AnimateCursor());
        }
        else if (Input.GetMouseButtonUp(1))
        {
            StartCoroutine(RestoreCursor());
        }
    }

    /// <summary>
    /// SetCursor runs as soon as the coroutine starts; the wait after it only keeps the coroutine
    /// alive for 0.1 seconds.
    /// </summary>
    public IEnumerator AnimateCursor()
    {
        Cursor.SetCursor(oldCursorTexture, Vector2.zero, CursorMode.Auto);
        yield return new WaitForSeconds(0.1f);
    }

    /// <summary>
    /// Reapplies the chosen cursor through the getter, so a null selection yields the default
    /// cursor.
    /// </summary>
    public IEnumerator RestoreCursor()
    {
        Cursor.SetCursor(currentCursorTexture, Vector2.zero, CursorMode.Auto);
        yield return new WaitForSeconds(0.1f);
    }
}
