/*
 * Start writes a sample MainContainer to a "test" folder under Application.persistentDataPath
 * through SaveManager, typed as BaseContainer. The sample holds a grid location, a world position
 * and a two-by-two nested Vector2 list. BaseContainer carries the string id and falls back to an
 * integer id when the string is absent.
 */
using System.Collections.Generic;
using UnityEngine;
using FullSerializer;

public class SerializationTest : MonoBehaviour {
	void Start () {
		string route = Application.persistentDataPath + "/test/";

		var obj = new MainContainer ("1", new Vector2 (3, 5), new Vector3 (4, 6, 7));
		obj.list = new List<List<Vector2>> ();
		obj.list.Add (new List<Vector2> ());
		obj.list [0].Add (new Vector2 ());
		obj.list [0].Add (new Vector2 (1, 4));
		obj.list.Add (new List<Vector2>());
		obj.list [1].Add (new Vector2 ());
		obj.list [1].Add (new Vector2 (4, 4));
		SaveManager.inst.Serialize<BaseContainer>(obj, route, "testSave",false,true);
	}
}


[fsObject ("1")]
public class MainContainer : BaseContainer {
	[fsProperty ("player grid location")]
	public Vector2 location { get; set; }
	[fsProperty ("player world position")]
	public Vector3 position { get; set; }

	[fsProperty("list")]
	public List<List<Vector2>> list{ get; set; }

	public MainContainer(string id, Vector2 location, Vector3 position) : base(id) {
		this.location = location;
		this.position = position;
	}

}

[fsObject ("1")]
public class BaseContainer
{
	[fsProperty ("ID current")]
	string id;
	[fsProperty ("ID obsolete")]
	int id_v1
	{
		get;
		set;
	}

	public SimpleDoor door{ get; set; }

	public string Id {
		get {
			// When no string id is set, the integer stored under "ID obsolete" is converted and
			// cached, e.g. 7 becomes "7"; an unset integer gives "0".
			if (id == null) {
				id = id_v1.ToString ();
			}
			return id;

		}
		set {
			id = value;
		} }

	public BaseContainer(string id)
	{
		this.id = id;
	}

}
