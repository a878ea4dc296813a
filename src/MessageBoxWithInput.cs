/*
 * Shows a modal dialog with a title, a message and three buttons: 0 yes, 1 no and 2 ok.
 * CallMessageBox rewires the listeners, sets the texts, plays an open animation and shows either
 * ok or the yes/no pair. Every button closes the dialog and plays a click sound. Escape and Return
 * invoke the stored no and yes actions. Start must have run before CallMessageBox is used, since
 * it caches the canvas, collider, buttons and title.
 */
#region Using Directives
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.EventSystems;
using UnityEngine.Events;
#endregion

public class MessageBoxWithInput : MonoBehaviour
{
	private BoxCollider boxCollider;
	private GameObject[] yesNoButtons = new GameObject[2];
	private GameObject okButton;
	private Canvas messageObject;
	private Text _message;
	/// <summary>
	/// Finds the first Text in the children on first use and caches it.
	/// </summary>
	private Text message
	{
		get
		{
			// -- for support mobile version with different scene structure
			if (_message == null)
			{
				_message = GetComponentInChildren<Text>();
			}
			return _message;
		}
	}
	private Text titel;
	/// <summary>
	/// Must hold at least three buttons, in the order yes, no, ok.
	/// </summary>
	public Button[] buttons;
	/// <summary>
	/// Kept for the keyboard shortcuts and nulled by Close.
	/// </summary>
	private UnityEngine.Events.UnityAction yesAction;
	private UnityEngine.Events.UnityAction noAction;
	private Vector3 defaultSize;

	private void Awake ()
	{
		// Records child 0's scale in Awake, before any call, as the size handed to the open
		// animation.
		defaultSize = gameObject.transform.GetChild(0).gameObject.transform.localScale;
	}
	
	private void Start()
	{
		messageObject = GetComponent<Canvas>();
		boxCollider = GetComponentInChildren<BoxCollider>();
		yesNoButtons[0] = buttons[0].gameObject;
		yesNoButtons[1] = buttons[1].gameObject;
		okButton = buttons[2].gameObject;
		
		// titel
		foreach (Transform tt in transform.gameObject.GetComponentsInChildren<Transform>())
		{
			if (tt.name == "TitelText")
			{
				titel = tt.gameObject.GetComponent<Text>();
			}
		}
	}
	
	// -- call message box and set it up
	public void CallMessageBox(string titel, string message, int buttonCount, string ButtonText1, string ButtonText2, UnityAction yesFunction, UnityAction noFunction)
	{
		yesAction = yesFunction;
		noAction = noFunction;
		
		boxCollider.enabled = true;
		// Clearing the listeners first stops callbacks from an earlier call firing again.
		buttons[0].onClick.RemoveAllListeners();
		buttons[1].onClick.RemoveAllListeners();
		buttons[2].onClick.RemoveAllListeners();
		
		// Null callbacks become empty delegates. The ok button runs the yes function.
		buttons[0].onClick.AddListener (yesFunction ?? delegate {});
		buttons[1].onClick.AddListener (noFunction ?? delegate {});
		buttons[2].onClick.AddListener (yesFunction ?? delegate {});
		
		// -- add basic close function to all buttons
		buttons[0].onClick.AddListener(delegate 
		{ 
			Close(); 
			Global.uiSound.ButtonClick();
		});
		
		buttons[1].onClick.AddListener(delegate 
		{ 
			Close(); 
			Global.uiSound.ButtonClick();
		});
		
		buttons[2].onClick.AddListener(delegate 
		{ 
			Close(); 
			Global.uiSound.ButtonClick();
		});
		
		messageObject.enabled = true;
		// Animates child 1 using the scale recorded from child 0.
		gameObject.transform.GetChild(1).gameObject.OpenWindowAnimation(defaultSize);
		if(Global.uiController != null)
		{
			Global.uiController.isActive = false;
		}
		
		// The parameter shadows the field, so this. is needed to reach the field.
		this.titel.text = titel;
		this.message.text = message;
		
		// -- if we want to set up own text in yes/no message box
		if (ButtonText1 != null)
		{
			yesNoButtons [0].transform.GetChild (0).GetComponent<Text>().text = ButtonText1;
		}
		if (ButtonText2 != null)
		{
			yesNoButtons [1].transform.GetChild (0).GetComponent<Text>().text = ButtonText2;
		}
		
		// show buttons
		if (buttonCount <= 1)
		{
			okButton.SetActive(true);
		}
		else
		{
			yesNoButtons [0].SetActive(true);
			yesNoButtons [1].SetActive(true);
		}
	}
	
	/// <summary>
	/// All the work runs before the yield, so closing is immediate.
	/// </summary>
	private IEnumerator CloseCoroutine()
	{
		messageObject.enabled = false;
		okButton.SetActive (false);
		yesNoButtons [0].SetActive (false);
		yesNoButtons [1].SetActive (false);
		boxCollider.enabled = false;
		yesAction = null;
		noAction = null;
		
		if(Global.uiController != null)
		{
			Global.uiController.isActive = true;
		}
		
		yield return new WaitForSeconds (1f);
	}

	public void Close()
	{
		StartCoroutine (CloseCoroutine());
	}
	
	public void Update()
	{
		// escape button pressed (negative answer)
		if (Input.GetKeyDown (KeyCode.Escape))
		{
			// Escape acts only while a no action is stored.
			if (noAction != null)
			{
				noAction.Invoke();
				Close ();
			}
		}

		// Enter button pressed (positive answer)
		if (Input.GetKeyDown (KeyCode.Return))
		{
			// Return runs the yes action, which is also the ok button's action.
			if (yesAction != null)
			{
				yesAction.Invoke();
				Close ();
			}
		}
	}
}
