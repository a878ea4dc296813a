using UnityEngine;

/// <summary>
/// Strzałka rysowana przy skorzystaniu z akcji,
/// może mieć różne kolory w zależności od miejsca w które strzała pokazuje
/// </summary>
public class Arrow : MonoBehaviour
{
	public GameObject arrow;	//Link do elementu arrow
	private Vector3 source;
	public Color green;			//Kolor zielony
	public Color red;			//KOlor czerwony
	
	/// <summary>
	/// Pokaż strzałkę
	/// </summary>
	/// <param name="destination">Punkt docelowy</param>
	public void ShowArrow(Vector3 destination)
	{
		source = gameObject.transform.position;

		if (Vector3.Distance(source, destination) < 0.5f)
		{
			// Under 0.5 units the arrow is left as it was, neither shown nor hidden.
			return;
		}

		arrow.SetActive(true);
		arrow.transform.LookAt(destination);
		// LookAt aims local Z at the target; the extra 90 degree yaw lines up the axis that is
		// stretched below.
		arrow.transform.eulerAngles += new Vector3(0, 90, 0);


		// Length follows distance: targets 4 units apart give an X scale of 2.
		arrow.transform.localScale = new Vector3(0.5f*Vector3.Distance(source, destination), 2, 2);

		// Green with a clear line of sight, red otherwise; the shader needs a _TintColor property.
		if (PathController.OnLineVision(source, destination))
		{
			arrow.GetComponent<MeshRenderer>().material.SetColor("_TintColor", green);
		}
		else
		{
			arrow.GetComponent<MeshRenderer>().material.SetColor("_TintColor", red);
		}
			
	}
	/// <summary>
	/// Ukryj strzałkę
	/// </summary>
	public void HideArrow()
	{
		arrow.SetActive(false);
	}
}
