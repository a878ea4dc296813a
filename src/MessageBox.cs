/*
 * Shows a modal dialog on a canvas with three buttons: 0 yes, 1 no and 2 ok. CallMessageBox
 * rewires the listeners, sets the text and shows either the ok button or the yes/no pair. Every
 * button then closes the dialog and plays a click sound. Escape and Return invoke the stored no
 * and yes actions. Start caches the canvas, collider and buttons, so it must have run before
 * CallMessageBox is used.
 */
#region Using Directives
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.EventSystems;
using UnityEngine.Events;
#endregion

public class MessageBox : MonoBehaviour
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
	/// <summary>
	/// Must hold at least three buttons, in the order yes, no, ok.
	/// </summary>
	public Button[] buttons;
	/// <summary>
	/// Kept for the keyboard shortcuts. Close nulls them, so the keys do nothing while the dialog
	/// is closed.
	/// </summary>
	private UnityEngine.Events.UnityAction yesAction;
	private UnityEngine.Events.UnityAction noAction;
	public bool isActiveCompleteOrWrongMessage = false;
	
	private void Start()
	{
		messageObject = GetComponent<Canvas>();
		boxCollider = GetComponentInChildren<BoxCollider>();
		yesNoButtons[0] = buttons[0].gameObject;
		yesNoButtons[1] = buttons[1].gameObject;
		okButton = buttons[2].gameObject;
	}
	
	// -- call message box and set it up
	public void CallMessageBox(string message, int buttonCount, string ButtonText1, string ButtonText2, UnityAction yesFunction, UnityAction noFunction, UnityAction noButtonFunction=null)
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
		if (noButtonFunction != null)
		{
			// This extra callback runs only on a click of the no button, not on Escape.
			buttons[1].onClick.AddListener (noButtonFunction ?? delegate {});  // -- for special case
		}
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
		if(Global.uiController != null)
		{
			Global.uiController.isActive = false;
		}
		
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
	/// Everything before the yield runs immediately inside StartCoroutine, and the one-second wait
	/// has nothing after it.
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
			// Escape acts only while a no action is stored. With the flag set, it also sets the
			// flag on Global.messageBox after closing.
			if (noAction != null)
			{
				if(isActiveCompleteOrWrongMessage)
				{
					noAction.Invoke();
					Close ();
					Global.messageBox.isActiveCompleteOrWrongMessage = true;
				}
				else
				{
					noAction.Invoke();
					Close ();
				}
			}
		}

		// Enter button pressed (positive answer)
		if (Input.GetKeyDown (KeyCode.Return))
		{
			// Return runs the yes action even when only the ok button is shown.
			if (yesAction != null)
			{
				yesAction.Invoke();
				Close ();
			}
		}
	}
}
