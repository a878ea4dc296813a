using UnityEngine;

public class QuestInteractableEntity : InteractableEntity
{
	public Animation animation;	//Animacja podczas aktywowania
	public bool isHitable;		//Czy przedmiot może wejść w interakcję z atakiem
	[HideInInspector]
	public bool underAttack;	//Do sprawdzania, czy przedmiot atakuje bohatera
	public INameplateUI nameplateUI;
	private Transform _nameplateAnchor;					//Punkt mocowania tabliczki z nazwą
	private INameplateController _namespaceController;	//Uchwyt do kontrolera tabliczki z nazwą
	public IQuestInteractableEntityController controller;

	/// <summary>
	/// The prefab must hold an IQuestInteractableEntityController in its children, or SetUp is
	/// called on null.
	/// </summary>
	public QuestInteractableEntity(GameObject gameObject, InteractableEntityType entityType) : base(gameObject, entityType, null, null)
	{
		animation = gameObject.GetComponentInChildren<Animation>();
		if (entityType == InteractableEntityType.Crystal1 || entityType == InteractableEntityType.Crystal2)
		{
			name = "CrystalOfPower";
		}
		else
		{
			name = entityType.ToString();
			// Drops the one-character suffix from the enum name, so a type named Foo2 gets the
			// name Foo.
			name = name.Substring(0, name.Length - 1);
		}
		controller = gameObject.GetComponentInChildren<IQuestInteractableEntityController>();
		controller.SetUp(this);
	}

	public QuestInteractableEntity() {}

	/// <summary>
	/// Punkt mocowania tabliczki z nazwą
	/// </summary>
	public Transform nameplateAnchor
	{
		get 
		{
			// Cached after the first successful lookup; while no anchor is found, the search
			// repeats on every access.
			return _nameplateAnchor ?? (_nameplateAnchor = gameObject.transform.FindDeepChildByName("NameplateAnchor"));
		}
	}
	/// <summary>
	/// Kontroler tabliczki z nazwą
	/// </summary>
	public INameplateController nameplateController
	{
		get 
		{
			if (_namespaceController == null)
			{
				// The nameplate prefab is created on first access only, so reading this property
				// has that side effect.
				GameObject nameplate = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/UI/Nameplate"));
				nameplateUI = nameplate.GetComponent<INameplateUI>();
				_namespaceController = new BaseNameplateController(nameplateUI, this);
				nameplateAnchor.localEulerAngles = CameraMovement.inst.GetRotationAngle();
			}
			return _namespaceController;
		}
	}

	/// <summary>
	/// Ustawienie rotacji tabliczki z nazwą
	/// </summary>
	/// <param name="yAxis">wartość o jaką obrócona jest kamera</param>
	public void SetRotation(float yAxis)
	{
		if (nameplateAnchor != null && gameObject != null)
		{
			// At a camera yaw of 0 the anchor sits at (0, 135, -45); callers pass the rig's
			// current yaw.
			nameplateAnchor.localEulerAngles = new Vector3(0, yAxis + 135, -45);
		}
	}

	public override void UpdateResources() 
	{

	}
}
