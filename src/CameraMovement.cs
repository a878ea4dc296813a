/*
 * Drives the gameplay camera, which hangs under a parent pivot that is reparented onto the
 * followed character. Each LateUpdate zooms in dungeon view by sliding the camera along a
 * diagonal. With the map view active while paused, it instead raises or lowers the camera and pans
 * it by left-drag inside the ActionBarMapView bounds. Middle-drag or the horizontal keys rotate
 * the pivot around Y and push that angle to every character and room entity, so their UI keeps
 * facing the camera. SetCamera chooses whom to follow on combat turns, and FixShadows ties shadow
 * distance to zoom.
 */
using UnityEngine;

/// <summary>
/// Klasa kontrolująca kamerę, Zoom, Focus na postaci i punkty,
/// </summary>
public class CameraMovement : MonoBehaviour 
{
	/// <summary>
	/// Filled lazily by inst on first access.
	/// </summary>
	private static CameraMovement _instance;	//singleton kamery
	/// <summary>
	/// Obecny gameobject na którym jest złapana kamera
	/// </summary>
	public GameObject player;
    private UnityEngine.Camera cameraItem;

	/// <summary>
	/// Poziom oddalenia kamery
	/// </summary>
	public float zoomLevel=0;
	/// <summary>
	/// Preferowany domyślny poziom oddalenia
	/// </summary>
	public float startZoomLevel = 0;
	/// <summary>
	/// Preferowany domyślny dystans cieni
	/// </summary>
	public float startShadowDist = 0;
	private Vector3 mouseLastFramePosition = new Vector3();		//ostatnia pozycja myszy
	private Vector3 mouseMovement = new Vector3();				//przemieszczenie myszy
	/// <summary>
	/// Camera position at the left press; pan offsets are applied to this point, not added up frame
	/// by frame.
	/// </summary>
	private Vector3 startPos = new Vector3();
	/// <summary>
	/// Pivot angle when a rotation starts; the new angle is this minus the scaled mouse offset.
	/// </summary>
	private Vector3 startAngle = new Vector3();
	private bool isDragging = false;		//czy obecnie przeciągamy kamerę ze zoomem
	private bool isDragging2 = false;		//czy obecnie obracamy kamerę
	/// <summary>
	/// Minimalny oddal kamery
	/// </summary>
	public float min = 2.5f;				//minimalna odległość kamery
	/// <summary>
	/// Maksymalny oddal kamery
	/// </summary>
	public float max = 15f;					//maksymalna odległość kamery
	/// <summary>
	/// Pan bounds are pulled in by height divided by this, e.g. 0.5 units at height 35.
	/// </summary>
	private float parameter = 70f;			//maksymalne odchylenie kamery na osiach X.i Y
	/// <summary>
	/// Możliwość zmiany oddaku kamery przez użytkownika
	/// </summary>
	public bool canZoom = true;
	/// <summary>
	/// Recomputed every LateUpdate: true while the camera follows anyone but the main player, which
	/// blocks zooming.
	/// </summary>
	bool disableScrolling = false;
	/// <summary>
	/// Last followed object; it is synced to player before the out-of-combat check, so that check
	/// really compares the followed object with the main player.
	/// </summary>
	private GameObject oldObject;
	[SerializeField]
	private Collider combatlogCollider;

	/// <summary>
	/// Singleton
	/// </summary>
	public static CameraMovement inst
	{
		get
		{
			// FindObjectOfType returns null when no CameraMovement exists in the scene, so inst
			// can be null.
			if (_instance == null)
			{ 
				_instance = FindObjectOfType<CameraMovement>() as CameraMovement;
			}
			return _instance;
		}
	}

	void Awake()
	{
		// Keeps the camera across scene loads; zoomLevel is then forced to 6, overriding the
		// inspector, and becomes the baseline FixShadows compares against.
		DontDestroyOnLoad(transform.gameObject);
		zoomLevel = 6;
		startZoomLevel = zoomLevel;
		// Captured before FixShadows first changes it, so it can be restored later.
		startShadowDist = QualitySettings.shadowDistance;
        max = 15f;
	}

	void Start()
	{
		// With zoom 6 this gives (6, 8.4, 6): equal X and Z offsets and a height 1.4 times the
		// zoom.
		transform.localPosition = new Vector3(zoomLevel, zoomLevel + zoomLevel/2.5f, zoomLevel);
		canZoom = true;
		FixShadows();
	}

	void LateUpdate()
	{

		// While paused, only the map view keeps the camera live.
		if (Global.gamePaused && !ActionBarMapView.activateMapView)		//Jeżeli pauza to nie wykorzystujemy menu
		{
			return;
		}

        // Without a view change, any pan in progress is dropped and nothing else runs this frame.
        if (!ActionBarMapView.viewChanged)
        {
            isDragging = false;
            return;
        }

		if (!player)			//jeżeli nie mamy postaci na której skupić kamerę to skupiamy ją na głównej postaci
        {
            SetCameraOnMainPlayer();
        }
		// After this, oldObject equals player, so the next check snaps back to the main player
		// whenever it is out of combat and another object is followed.
		if (oldObject == null || oldObject != player)
		{
			oldObject = player;
		}	
		if (!Global.player.inCombat && Global.player.gameObject != oldObject)
		{
			SetCameraOnMainPlayer();
		}
		
		// Everything below reads dungeonController, so the method stops here without one.
		if(Global.dungeonController == null)
		{
			return;
		}
		if(player != Global.player.gameObject) { disableScrolling = true; }
		else { disableScrolling = false; }

        if (player)			//Jeżeli mamy postać na której skupić kamerę to sprawdzamy  przyciski
        {
            if (canZoom && Global.activeScreen == ActiveScreenType.None && Global.player.enteredDungeon)		//Sprawdź czy można używać klawiszy na starszej mapie głównej
			{
				if ((Input.GetAxis("Mouse ScrollWheel") != 0f || Input.GetAxis("Vertical") != 0f) && (!Global.gamePaused && !disableScrolling))	//jeżeli poruszyliśmy rolką lub klawiszami góra/dół
				{
					float newZoom;
					if (Input.GetAxis("Mouse ScrollWheel") != 0f)
					{
						// Scroll is weighted 5 and keys 2.5: from 6, a scroll of 0.1 gives 5.5 and
						// a full Vertical press gives 3.5.
						newZoom = zoomLevel - Input.GetAxis("Mouse ScrollWheel") * 5;
					}
					else
					{
						newZoom = zoomLevel - Input.GetAxis("Vertical") * 2.5f;
					}
					// Out-of-range results are dropped, not clamped: at 2.6 a 0.1 scroll would
					// give 2.1, so zoom stays 2.6.
					if (newZoom >= min && newZoom <= max)
					{
						zoomLevel = newZoom;
						transform.localPosition = new Vector3(zoomLevel, zoomLevel + newZoom/2.5f, zoomLevel);
						FixShadows();
					}
				}
				else if ((Input.GetAxis("Mouse ScrollWheel") != 0f || Input.GetAxis("Vertical") != 0f) && Global.gamePaused)		//w widoku mapy zmieniamy wysokość kamery
				{	
					// Reached only with the map view active, because a pause without it returned
					// earlier; here world height changes instead of zoomLevel.
					float newZoom;
					if (Input.GetAxis("Mouse ScrollWheel") != 0f)
					{
						newZoom = gameObject.transform.position.y - Input.GetAxis("Mouse ScrollWheel") * 25;
					}
					else
					{
						newZoom = gameObject.transform.position.y - Input.GetAxis("Vertical") * 15;
					}

					// Height stays above 7 and at most 2.5 times dungeonSize.x, e.g. 50 for a size
					// of 20; moves outside that are ignored.
					if (newZoom > 7 && newZoom <= ActionBarMapView.dungeonSize.x * 2.5f)
                    {
						gameObject.transform.position = new Vector3(gameObject.transform.position.x, newZoom, gameObject.transform.position.z);
					}
				}
			}
			
            if (Input.GetMouseButtonDown(0) && Global.gamePaused)		//Jeżeli lewy przycisk myszy to wykorzystywane jest tylko w menu
			{
				// Start point in viewport units (0 to 1), so the drag does not depend on screen
				// resolution.
				mouseLastFramePosition = Camera.main.ScreenToViewportPoint(Input.mousePosition);
				isDragging = true;
				startPos = gameObject.transform.position;
			}
            if (isDragging)
			{
	            mouseMovement = Camera.main.ScreenToViewportPoint(Input.mousePosition) - mouseLastFramePosition;

				// Viewport Y moves world X, and viewport X moves world Z in reverse, both scaled
				// by height/75: at height 75 a drag of 0.1 shifts 5 units, at 37.5 only 2.5.
				Vector3 newPos = new Vector3(startPos.x + mouseMovement.y * 50 * (gameObject.transform.position.y /75),startPos.y , startPos.z - mouseMovement.x *50 * (gameObject.transform.position.y/75));

	            // Axes are tested separately, so reaching one edge still lets the other axis move.
	            if (newPos.x > ActionBarMapView.minX + gameObject.transform.position.y/parameter && newPos.x < ActionBarMapView.maxX - gameObject.transform.position.y/parameter)
	            {
					gameObject.transform.position = new Vector3(newPos.x, gameObject.transform.position.y, gameObject.transform.position.z);
				}
	            if (newPos.z > ActionBarMapView.minZ + gameObject.transform.position.y/parameter && newPos.z < ActionBarMapView.maxZ - gameObject.transform.position.y/parameter)
	            {
					gameObject.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, newPos.z);
				}
			}

            if (Input.GetMouseButtonUp(0))
			{
				isDragging = false;
			}

			
		}

        // Mouse rotation only starts when not paused and it is the main player's turn.
        if(Input.GetMouseButtonDown(2) && !Global.gamePaused && Global.dungeonController.currentCharacter == (Character) Global.player)
		{
			mouseLastFramePosition = Camera.main.ScreenToViewportPoint(Input.mousePosition);
			isDragging2 = true;
			startAngle = transform.parent.localEulerAngles;

			// A second press within 0.5 seconds resets rotation: the pivot tweens back to 0,
			// characters and quest entities get 0, dynamite UI returns to 225 on Z, and rotation
			// is cancelled for this press.
			if (currentTime > Time.time - 0.5f)
			{
				//Camera Reset on mmouse deoble click
				LeanTween.rotateY(transform.parent.gameObject, 0, 0.5f);
				// Iterates over an array copy of the characters.
				foreach (Character character in Global.dungeonController.characters.ToArray())
				{
					character.SetRotation(0);
				}
				for (int i = 0; i < Global.player.room.interactableEntities.Count; i++)
				{
					DynamiteUIRotaterScript script = null;
					if (Global.player.room.interactableEntities[i].gameObject)
					{
						script = Global.player.room.interactableEntities[i].gameObject.GetComponentInChildren<DynamiteUIRotaterScript>();
					}
					if (script != null)
					{
						script.gameObject.transform.localEulerAngles = new Vector3(0, 0, 225f);
					}
					if (Global.player.room.interactableEntities[i] is QuestInteractableEntity)
					{
						(Global.player.room.interactableEntities[i] as QuestInteractableEntity).SetRotation(0f);
					}
				}
				isDragging2 = false;
			}

			currentTime = Time.time;
		}
		else if (Input.GetAxis("Horizontal") != 0 && !Global.gamePaused)
		{
			// Zero marks keyboard mode, which the rotation step tells apart from a mouse drag;
			// this branch runs every frame a key is held, so startAngle keeps following the
			// current angle.
			mouseLastFramePosition = Vector3.zero;
			isDragging2 = true;
			startAngle = transform.parent.localEulerAngles;
		}

        if (isDragging2)
		{
			
			if (mouseLastFramePosition != Vector3.zero)
			{
				mouseMovement = Camera.main.ScreenToViewportPoint(Input.mousePosition) - mouseLastFramePosition;
			}
			else
			{
				if (Input.GetAxis("Horizontal") > 0)
				{
					// 0.05 times 100 gives 5 degrees per frame from the current angle; a positive
					// Horizontal lowers the angle.
					mouseMovement = new Vector3(5*0.01f, 0, 0);
				}
				else if (Input.GetAxis("Horizontal") < 0)
				{
					mouseMovement = new Vector3(-5*0.01f, 0, 0);
				}
			}
			// The viewport offset is scaled by 100: dragging 0.2 of the screen to the right sets
			// the pivot 20 degrees below its angle at the press.
			transform.parent.transform.localEulerAngles = new Vector3(0, startAngle.y - mouseMovement.x * 100, 0);

			// The angle is read back as Unity reports it (0 to 360) and handed to characters,
			// quest entities and dynamite UI (Z of 225 plus the angle), so they match the camera.
			float test = transform.parent.transform.localEulerAngles.y;
			foreach (Character character in Global.dungeonController.characters.ToArray())
			{
				character.SetRotation(test);
			}
			for(int i=0;i<Global.player.room.interactableEntities.Count;i++)
			{
				DynamiteUIRotaterScript script = null;
				if (Global.player.room.interactableEntities[i].gameObject)
				{
					script = Global.player.room.interactableEntities[i].gameObject.GetComponentInChildren<DynamiteUIRotaterScript>();
				}
				if (script != null)
				{
					script.gameObject.transform.localEulerAngles = new Vector3(0, 0, 225f + test);
				}
				if (Global.player.room.interactableEntities[i] is QuestInteractableEntity)
				{
					(Global.player.room.interactableEntities[i] as QuestInteractableEntity).SetRotation(test);
				}
			}
		}

		// Rotation ends only when the middle button is released with no horizontal key held.
		if (Input.GetMouseButtonUp(2) && Input.GetAxis("Horizontal") == 0)
		{
			isDragging2 = false;
		}
	}

	/// <summary>
	/// Dostosowanie odległośći cieni do obecnego oddalenia
	/// </summary>
	public void FixShadows()
	{
		// Untouched when shadows are off. At or under the start zoom the original distance
		// returns; zoomed out further, it is raised to at least 50, never lowered.
		if (zoomLevel <= startZoomLevel && !SaveManager.inst.gameOptions.shadowOff)
		{
			QualitySettings.shadowDistance = startShadowDist;
		}
		else if(!SaveManager.inst.gameOptions.shadowOff)
		{
			if (QualitySettings.shadowDistance < 50)
			{
				QualitySettings.shadowDistance = 50;
			}
		}
	}

	/// <summary>
	/// Pobiera aktualny Rotation Angle
	/// </summary>
	/// <returns>Rotation angle.</returns>
	public Vector3 GetRotationAngle()
	{
		// Angle of the pivot, which is what rotation changes, not of the camera itself.
		return transform.parent.transform.localEulerAngles;
	}

	/// <summary>
	/// Zmiana stanu możliwości używania zooma myszy
	/// </summary>
	/// <param name="val">Wartość logiczna, true - zoom mozliwy, false - zoom niemożliwy</param>
	public void ChangeZoomState(bool val)
	{
		canZoom = val;
	}
	
	
	/// <summary>
	/// Follows the main player with a 0.25 second tween to the pivot's centre; earlier tweens on
	/// the pivot are cancelled first so they don't fight this move.
	/// </summary>
	private void SetCameraOnCharacter()
	{
		player = Global.player.gameObject;
		
		transform.parent.parent = player.transform;
		LeanTween.cancel(transform.gameObject.transform.parent.gameObject);
		LeanTween.moveLocal(transform.gameObject.transform.parent.gameObject, new Vector3(0, 0, 0), 0.25f);
	}

	/// <summary>
	/// Time of the last middle press, for the 0.5 second double-click test.
	/// </summary>
	private float currentTime;				//Do wychwytywania podwójnego dotknięcia
	/// <summary>
	/// Picks whom to follow for the acting character's turn, after the same reattach checks as
	/// LateUpdate; needs Global.dungeonController. Only an actor other than the followed one, in
	/// combat and not idle, can change the target.
	/// </summary>
	public void SetCamera()
	{
		if(!player)			//missing object
		{
			SetCameraOnMainPlayer();
		}
		if(oldObject == null || oldObject != player)
		{
			oldObject = player;
		}
		if (!Global.player.inCombat && Global.player.gameObject != oldObject)
		{
			SetCameraOnMainPlayer();
		}

		Character onMoveC = Global.dungeonController.currentCharacter;		//Ten aktualnie wykonuje akcję
		if (player != onMoveC.gameObject && onMoveC.inCombat && !(onMoveC.currentAction is IdleAction))		//Jeżeli spełnia warunki 
		{
			// A two-cell monster with exactly one cell at grid distance 1 from the player (an
			// orthogonal neighbour; a diagonal gives about 1.41) keeps the camera on the player.
			if (!onMoveC.isDying && onMoveC.room.revealEnded && onMoveC is Monster && onMoveC.gridSize == 2 )
			{
				int result = 0;
				for (int i = 0; i < onMoveC.GetCharacterGridCoordinates.Count; i++)
				{
					if (Vector2.Distance(onMoveC.GetCharacterGridCoordinates[i], Global.player.location) == 1)
					{
						result++;
					}
				}
				if (result == 1)
				{
					SetCameraOnCharacter();
					return;
				}
			}
			// A living actor in a revealed room more than 2 units away is followed, but any
			// Immobilized status leaves the target as is; dying, unrevealed or near actors send
			// the camera to the player.
			if (!onMoveC.isDying && onMoveC.room.revealEnded && Vector3.Distance(Global.player.gameObject.transform.position, onMoveC.gameObject.transform.position) > 2)		//Zbliżamy kamerę do potwora jeżeli jest daleko
			{
				bool canSeeStage = true;
				for (int i = 0; i < onMoveC.characterStatus.Count; i++)
				{
					if (onMoveC.characterStatus[i] == CharacterStatus.Immobilized)
					{
						canSeeStage = false;
					}
				}	
				if (canSeeStage)
				{
					player = onMoveC.gameObject;
					transform.parent.parent = player.transform;
					LeanTween.cancel(transform.gameObject.transform.parent.gameObject);
					LeanTween.moveLocal(transform.gameObject.transform.parent.gameObject, new Vector3(0, 0, 0), 0.25f);

				}
			}
			else
			{
				SetCameraOnCharacter();
			}
		}
	}

	/// <summary>
	/// Snaps instantly, without a tween, and places the pivot 0.5 above the character's origin.
	/// </summary>
	private void SetCameraOnMainPlayer()
	{
		player = Global.player.gameObject;
		
		transform.parent.parent = player.transform;
		transform.parent.localPosition = new Vector3(0, 0.5f, 0);
	}
}
