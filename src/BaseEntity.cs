/*
 * Base for world entities that pairs a scene GameObject with dungeon data: a grid location, room
 * membership, reveal state and a write-once ID. Setting isRevealed toggles every child
 * MeshRenderer and the colliders of characters; when they are first revealed, drain floors and
 * braziers also start their sound and register it with the environmental sound controller. The
 * room getter resolves lazily and caches what it finds, and originRoom is filled from room on
 * first read. Subclasses must implement UpdateResources, which Resource calls whenever one of its
 * values changes.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class BaseEntity : IResourcesUpdate {
    public string name;
    public string selectedName = string.Empty;
    public GameObject gameObject;
    public GameObject movable;
    public Animator entityAnimator;
    /// <summary>
    /// Backing field; change it only through isRevealed so that renderers and colliders stay in
    /// step with it.
    /// </summary>
    private bool _isRevealed = false;
    public bool canShootThrough = false;
    public bool canGoThrough = false;
    public bool imposibleShootThrough = false;
    /// <summary>
    /// Zero means unassigned; the ID setter accepts a value only while this is zero.
    /// </summary>
    private int _ID = 0;

    /// <summary>
    /// Side length in tiles of the square the entity covers; see GetCharacterGridCoordinates.
    /// </summary>
    public int gridSize = 1;
    private Room _room = null;
    private Room _originRoom = null;
    public int maxDistance = 0;
    public int initialMaxDistance = 0;

    /// <summary>
    /// Cached result of the chip lookup.
    /// </summary>
    private Transform _chip;

    public abstract void UpdateResources();

    public BaseEntity() { }

    /// <summary>
    /// Takes its name from the object and finds the first descendant (the root included) named
    /// exactly Movable; the position property needs it.
    /// </summary>
    public BaseEntity(GameObject gameObject, Animator entityAnimator) {
        name = gameObject.transform.name;
        canGoThrough = true;
        this.gameObject = gameObject;
        this.entityAnimator = entityAnimator;
        isRevealed = false;
        canShootThrough = false;
        imposibleShootThrough = false;
        Transform[] componentsInChildren = gameObject.GetComponentsInChildren<Transform>();
        foreach (var item in componentsInChildren) {
            if (item.name == "Movable") {
                movable = item.gameObject;
                break;
            }
        }
    }

    /// <summary>
    /// Grid coordinates converted from the world position by MathHelper; zero when the object is
    /// missing or destroyed, since Unity's null check covers both.
    /// </summary>
    public virtual Vector2 location {
        get {
            if (gameObject != null)
                return MathHelper.TranslateVector(gameObject.transform.position);
            return Vector2.zero;
        }
    }

    public Vector3 position {
        get {
            return movable.transform.position;
        }
    }

    public bool isRevealed {
        get { return _isRevealed; }
        set {
            // Acts only on a real change (true after false, or false after true) and only while
            // the object exists; the flag itself is stored either way.
            if (value == true && _isRevealed == false && gameObject != null) {
                MeshRenderer[] componentsInChildren = gameObject.transform.GetComponentsInChildren<MeshRenderer>();
                for (int i = 0; i < componentsInChildren.Length; i++)
                    componentsInChildren[i].enabled = true;
                // A revealed drain floor tells its FloorScript and, if it has an AudioSource,
                // plays it at half the environmental volume, or muted when master volume is 0, and
                // adds it to the drain-floor list.
                if(this is NoninteractableEntity  && ((NoninteractableEntity)this).type == NonInteractableEntityType.DrainFloor)
                {
                    gameObject.GetComponentInChildren<FloorScript>().entityIsReviealed= true;
                    if (gameObject.GetComponentInChildren<AudioSource>() != null) {
                        gameObject.GetComponentInChildren<AudioSource>().Play();
                        if (SaveManager.inst.volumeController.masterSoundVolume > 0)
                            gameObject.GetComponentInChildren<AudioSource>().volume = Global.inviromentalSound.volume / 2;
                        else
                            gameObject.GetComponentInChildren<AudioSource>().volume = 0;
                        Global.inviromentalSound.drainfloor.Add(gameObject.GetComponentInChildren<AudioSource>());
                    }
                }
                if (this is InteractableEntity && ((InteractableEntity)this).entityType == InteractableEntityType.Brazier) {
                    if (gameObject.GetComponentInChildren<AudioSource>() != null) {
                        gameObject.GetComponentInChildren<AudioSource>().Play();
                        if (SaveManager.inst.volumeController.masterSoundVolume > 0)
                            gameObject.GetComponentInChildren<AudioSource>().volume = Global.inviromentalSound.volume / 2;
                        else
                            gameObject.GetComponentInChildren<AudioSource>().volume = 0;
                        Global.inviromentalSound.lightSources.Add(gameObject.GetComponentInChildren<AudioSource>());
                    }
                }
                // IsSubclassOf excludes a plain Character, while the hiding branch below uses is,
                // which includes it.
                if(this.GetType().IsSubclassOf(typeof(Character)))
                {
                    var colliders = gameObject.GetComponentsInChildren<BoxCollider>();
                    if (colliders != null)
                    {
                        for (int i = 0; i < colliders.Length; i++)
                            colliders[i].enabled = true;
                    }
                    var Mcolliders = gameObject.GetComponentsInChildren<MeshCollider>();
                    if(Mcolliders != null)
                    {
                        for (int i = 0; i < Mcolliders.Length; i++)
                            Mcolliders[i].enabled = true;
                    }
                }
            }
            else if (value == false && _isRevealed == true && gameObject != null) {
                MeshRenderer[] componentsInChildren = gameObject.transform.GetComponentsInChildren<MeshRenderer>();
                for (int i = 0; i < componentsInChildren.Length; i++)
                    componentsInChildren[i].enabled = false;

                if(this is Character)
                {
                    var colliders = gameObject.GetComponentsInChildren<BoxCollider>();
                    if (colliders != null)
                    {
                        for (int i = 0; i < colliders.Length; i++)
                            colliders[i].enabled = false;
                    }
                    var Mcolliders = gameObject.GetComponentsInChildren<MeshCollider>();
                    if (Mcolliders != null)
                    {
                        for (int i = 0; i < Mcolliders.Length; i++)
                            Mcolliders[i].enabled = false;
                    }
                }
            }
            _isRevealed = value;
        }
    }

    public int ID {
        get { return _ID; }
        // Later assignments are ignored once a nonzero ID is set; assigning 0 leaves the ID open.
        set {
            if (_ID == 0)
                _ID = value;
        }
    }

    public Room room {
        get {
            if (_room == null) {
                // The origin room is only a starting value: a match among room characters below
                // replaces it.
                if (_originRoom != null)
                    _room = _originRoom;
                if (Global.dungeonController != null) {
                    for (int i = 0; i < Global.dungeonController.rooms.Count; i++) {
                        for (int j = 0; j < Global.dungeonController.rooms[i].characters.Count; j++) {
                            // Matches either the same ID or the same object.
                            if (Global.dungeonController.rooms[i].characters[j].ID == ID || Global.dungeonController.rooms[i].characters[j] == this) {
                                _room = Global.dungeonController.rooms[i];
                                return _room;
                            }
                        }
                    }
                }
                if (_room == null && Global.dungeonController != null) {
                    for (int i = 0; i < Global.dungeonController.rooms.Count; i++) {
                        for (int j = 0; j < Global.dungeonController.rooms[i].noninteractableEnties.Count; j++) {
                            // Compares only the x and z of the movable positions, so this path
                            // needs movable set on both entities.
                            if (position.x == Global.dungeonController.rooms[i].noninteractableEnties[j].position.x) {
                                if (position.z == Global.dungeonController.rooms[i].noninteractableEnties[j].position.z) {
                                    { 
                                        _room = Global.dungeonController.rooms[i];
                                        return _room;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Null when nothing matched, and then the next read searches again.
            return _room;
        }
        set {
            _room = value;
        }
    }

    public Room originRoom {
        get {
            // The first read copies the current room, so the origin stays fixed even if room is
            // reassigned later.
            if (_originRoom == null)
                _originRoom = room;
            return _originRoom;
        }
        set {
            _originRoom = value;
        }
    }

    public Transform chip {
        get {
            // Finds the first descendant, the root included, whose name contains chip; if there is
            // none, null is returned and the search repeats on the next read.
            if (_chip == null) {
                Transform[] transform = gameObject.GetComponentsInChildren<Transform>();
                for (int i = 0; i < transform.Length; i++) {
                    if (transform[i].name.Contains("chip")) {
                        _chip = transform[i];
                        break;
                    }
                }
            }
            return _chip;
        }
    }

    /// <summary>
    /// Requires the same concrete type; the cast comparison is reference equality, and
    /// object.Equals also compares references, so equality means identity.
    /// </summary>
    public override bool Equals(object obj) {
        if (obj == null || GetType() != obj.GetType()) 
            return false;
        if (this == (BaseEntity)obj)
            return true;
        return base.Equals(obj);
    }

    public override int GetHashCode() {
        return base.GetHashCode();
    }

    /// <summary>
    /// For gridSize above 1 the square extends toward lower x and y from location: size 2 at (5, 5)
    /// yields (5, 5), (5, 4), (4, 5), (4, 4).
    /// </summary>
    public List<Vector2> GetCharacterGridCoordinates {
        get {
            List<Vector2> coordinates = new List<Vector2>();
            if (gridSize == 1)
                coordinates.Add(location);
            else
                for (int i = 0; i < gridSize; i++)
                    for (int j = 0; j < gridSize; j++)
                        coordinates.Add(new Vector2(location.x - i, location.y - j));
            return coordinates;
        }
    }

    /// <summary>
    /// Returns the first descendant, or the root, whose name contains the text, and null when none
    /// matches.
    /// </summary>
    public GameObject GetChildInGameobject(string name) {
        Transform[] transform = gameObject.GetComponentsInChildren<Transform>();
        for (int i = 0; i < transform.Length; i++)
            if (transform[i].name.Contains(name))
                return transform[i].gameObject;
        return null;
    }

    /// <summary>
    /// Shallow copy: the clone shares the GameObject, the rooms and every other reference with the
    /// original.
    /// </summary>
    public BaseEntity Clone() {
        return MemberwiseClone() as BaseEntity;
    }
}
