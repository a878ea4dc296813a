/*
 * Keeps what one dungeon minimap tile shows: its entity, a DungeonMapEnum symbol and a UI Image
 * whose sprite comes from DungeonMap.inst.tiles. Cells sit in DungeonMap.inst.dungeonMap keyed by
 * (location.y, location.x), and Vector2.zero means "no position". Assigning entity empties the
 * cell the entity left. For a door it also keeps a shallow copy in doorEntity, so clearing a later
 * occupant brings the door back, and UpdateCell moves entities that have stepped to another tile.
 */
using UnityEngine;
using UnityEngine.UI;

public class DungeonMapCell
{
	public Image image;
	private GameObject _mapCell;

	private BaseEntity _entity;
	private DungeonMapEnum _dungeonEnum;
	public DungeonMapCell doorEntity;
	public Vector2 oldMapCoordinates = Vector2.zero;

	private int _type = -1;

	public DungeonMapCell(GameObject mapCell)
	{
		this.mapCell = mapCell;

	}

	public GameObject mapCell
	{
		get
		{
			return _mapCell;
		}
		set
		{
			_mapCell = value;
			if (_mapCell != null)
			{
				image = _mapCell.GetComponent<Image>();
			}
		}
	}

	public BaseEntity entity
	{
		get
		{
			// Reading entity drops a reference whose object is gone, or whose character has 0 or
			// less health, so callers see null instead of a dead occupant.
			if(_entity != null)
			{
				if(_entity.gameObject == null)
				{
					_entity = null;
				}
				else if(_entity.IsOrInherits<Character>())
				{
					Character character = _entity as Character;
					if(character.health.current <= 0)
					{
						_entity = null;
					}
				}
			}
			return _entity;
		}
		set {
			_entity = value;
			if(_entity != null)
			{
				if(_entity.gameObject == null)
				{
					_entity = null;
				}
				else if(_entity.IsOrInherits<Character>())
				{
					Character character = _entity as Character;
					if(character.health.current <= 0)
					{
						_entity = null;
					}
				}
			}

			if (_entity != null)
			{
				// If the entity moved off the key recorded last time, that old cell is emptied
				// through this same setter, which may restore its own door copy.
				if (oldMapCoordinates != Vector2.zero &&  oldMapCoordinates != currentMapCoordinates)
				{
					DungeonMap.inst.dungeonMap[oldMapCoordinates].entity = null;

				}

				try
				{
					oldMapCoordinates = new Vector2(entity.location.y, entity.location.x);
				}
				catch (System.Exception)
				{
					throw;
				}
                if (_entity.IsOrInherits<SimpleDoor>())
				{
					// MemberwiseClone makes a shallow copy that shares the door, symbol, type and
					// image, kept so the door can be restored later.
					doorEntity = this.MemberwiseClone() as DungeonMapCell;
				}
			}
			else if (doorEntity != null && doorEntity.entity != null)
			{
				// Clearing restores a stored door copy's entity, symbol and type while that door
				// still exists; otherwise the cell resets to EmptyTile with type -1, meaning not
				// yet computed.
				_entity = doorEntity.entity;
				dungeonEnum = doorEntity.dungeonEnum;
				oldMapCoordinates = new Vector2(entity.location.y, entity.location.x);
				_type = doorEntity.type;
			}
			else
			{
				oldMapCoordinates = Vector2.zero;
				dungeonEnum = DungeonMapEnum.EmptyTile;
				_type = -1;
			}	
		}
	}

	public DungeonMapEnum dungeonEnum {
		get {
			if(_dungeonEnum == DungeonMapEnum.PointOfInterest) {
				return _dungeonEnum;
			} else if(_dungeonEnum == DungeonMapEnum.ClosedHorizontalDoor || _dungeonEnum == DungeonMapEnum.ClosedVerticalDoor) {
				// A closed door symbol becomes the matching opened one once the SimpleDoor reports
				// doorState true, and the copy gets the same symbol so a restored door stays shown
				// open.
				if(this.entity.IsOrInherits<SimpleDoor>() && ((SimpleDoor) entity).doorState) {				
					if (_dungeonEnum == DungeonMapEnum.ClosedHorizontalDoor)
					{
						_dungeonEnum = DungeonMapEnum.OpenedHorizontalDoor;
					}
					else
					{
						_dungeonEnum = DungeonMapEnum.OpenedVerticalDoor;
					}

					if (doorEntity != null) {
						doorEntity.dungeonEnum = _dungeonEnum;
					}
				}
			}
			
			return _dungeonEnum;
		}
		set {
			_dungeonEnum = value;			
			// The door copy follows the symbol given to the door, so a restored door keeps it.
			if (doorEntity != null && _entity == doorEntity._entity)
				doorEntity._dungeonEnum = value;
			ImageUpdate();
		}
	}

	public Vector2 currentMapCoordinates
	{
		get
		{
			if (entity != null)
			{
				return new Vector2(this.entity.location.y, this.entity.location.x);
			}
			return Vector2.zero;
		}	
	}

	public int type {
		get {
			// No entity gives 0 and resets the cache; otherwise the code is worked out once while
			// _type is -1: wall 10, stairs 5, floors, drain floors, interactables and characters
			// 1, anything else 0.
			if(_entity == null) {
				_type = -1;

				return 0;
			}

			if(_type == -1) {
				if(_entity is NoninteractableEntity) {
					NoninteractableEntity noninteractableEntity = _entity as NoninteractableEntity;

					if(noninteractableEntity.type == NonInteractableEntityType.Wall) {
						_type = 10;
					}else if(noninteractableEntity.type == NonInteractableEntityType.Floor || noninteractableEntity.type == NonInteractableEntityType.DrainFloor) {
						_type = 1;
					}else if(noninteractableEntity.type == NonInteractableEntityType.Stairs) {
						_type = 5;
					}else {
						_type = 0;
					}					
				}else if(_entity.IsOrInherits<InteractableEntity>()) {
					_type = 1;
				}else if(_entity.IsOrInherits<Character>()) {
					_type = 1;
				}else {
					_type = 0;
				}
			}

			return _type;
		}
	}

	public void UpdateCell()
	{
		ImageUpdate();
		// If the entity now stands on a different non-zero key, its entity and symbol go to that
		// cell first and this one is cleared after, which may bring a door copy back here.
		if (currentMapCoordinates != oldMapCoordinates && currentMapCoordinates != Vector2.zero)
		{
			DungeonMapCell mapCell = DungeonMap.inst.dungeonMap[currentMapCoordinates];
			mapCell.entity = this.entity;
			mapCell.dungeonEnum = this.dungeonEnum;
			this.entity = null;
		}
		// Loot whose doorState is true, anvils aside, is taken off the map.
		if (entity != null && entity.IsOrInherits<Loot>() && ((Loot)entity).doorState && ((Loot)entity).entityType != InteractableEntityType.Anvil)
		{
			entity = null;
		}
	}

	private void ImageUpdate()
	{
		// Broken crystals (CrystalHandler health 0 or less) are hidden, crystals of power show
		// only while a CrystalOfPowerHandler child exists, and any other tile shows only with a
		// revealed entity and a non-empty symbol.
		if (entity != null && entity.gameObject.GetComponentInChildren<CrystalHandler>() != null &&
		    entity.gameObject.GetComponentInChildren<CrystalHandler>().health.current <= 0)
		{
			image.enabled = false;
		}
		else if (entity != null && entity is InteractableEntity &&
		         (((InteractableEntity)entity).entityType == InteractableEntityType.CrystalOfPower1 ||
		          ((InteractableEntity)entity).entityType == InteractableEntityType.CrystalOfPower2))
		{
			CrystalOfPowerHandler crystal2 = entity.gameObject.GetComponentInChildren<CrystalOfPowerHandler>();
			if (crystal2 == null)
			{
				image.enabled = false;
			}
			else
			{
				image.enabled = true;
			}
		}
		else
		{
			image.enabled = dungeonEnum != DungeonMapEnum.EmptyTile && entity != null && entity.isRevealed;
		}
		
		// EmptyTile leaves the current sprite in place; other symbols index tiles by their enum
		// value.
		if(dungeonEnum != DungeonMapEnum.EmptyTile)	{
			image.sprite = DungeonMap.inst.tiles[(int)dungeonEnum];
		}
	}
}
