/*
 * Gives hover feedback for a character model. On mouse enter it outlines this object and its
 * parent in one colour and picks an attack cursor, and on mouse exit it clears both.
 * HighlightScriptChip on the parent sets prisonerHighlight before it forwards its own enter and
 * exit events here, so that flag switches between the grey prisoner outline and the full combat
 * path. The combat path also finds the floor tile under the entity in the rooms' floor tables and
 * keeps its FloorScript so that exit can undo the tile's hover. Start must run before any mouse
 * event, because it creates both Highlighter components.
 */
using UnityEngine;

public class HighlightScript: MonoBehaviour
{
	/// <summary>
	/// Parent object of this model, set in Start; it gets the second Highlighter so the outline
	/// covers both objects.
	/// </summary>
	private GameObject chip;
	/// <summary>
	/// When true, enter draws only a grey outline and exit only clears outlines, leaving the cursor
	/// and floor tile alone.
	/// </summary>
	public bool prisonerHighlight;
	protected HighlightingSystem.Highlighter h;
	protected HighlightingSystem.Highlighter h1;

	/// <summary>
	/// Backing field for entity; it stays null when the object has no DynamicEntityRenderCheck.
	/// </summary>
	private DynamicEntityRenderCheck _entity;
	private FloorScript script;
	/// <summary>
	/// Lazy lookup: while the component is missing, GetComponent is retried on every access, so
	/// each null check below costs a lookup.
	/// </summary>
	private DynamicEntityRenderCheck entity
	{
		get
		{
			if (_entity == null)
				_entity = gameObject.GetComponent<DynamicEntityRenderCheck>();
			return _entity;

		}
	}
	private void Start()
	{
		// Needs a parent transform; a model placed at the hierarchy root would throw here.
		chip = gameObject.transform.parent.gameObject;
		h = gameObject.AddComponent<HighlightingSystem.Highlighter>();	
		h1 = chip.AddComponent<HighlightingSystem.Highlighter>();
	}

	public void OnMouseEnter()
	{
		// Combat mode: colour the outline by allegiance and choose the cursor from the player's
		// melee position relative to the target.
		if (!prisonerHighlight)
		{
			//highlight floor script
			if (entity != null)
			{
				// The entity's grid location is the key into each room's floor dictionary, and the
				// first room that holds that key wins.
				Vector2 pos = entity.dynamicEntity.location;
                Room[] rooms = Global.dungeonController.rooms.ToArray();
                for (int i = 0; i < rooms.Length; i++)
                {
                    NoninteractableEntity floor;
                    if (rooms[i].floors.TryGetValue(pos, out floor))
                    {
                        FloorScript fs = floor.gameObject.GetComponentInChildren<FloorScript>();
                        // Remembered so OnMouseExit can send the matching exit to the same tile.
                        script = floor.gameObject.GetComponentInChildren<FloorScript>();
                        // Passes hover on to the tile beneath, because the pointer rests on the
                        // entity rather than on the tile's own collider.
                        fs.OnMouseOver();
                        break;
                    }
                }

			}

			// Handles entities that share the player's entity type or act as prisoners; all other
			// entities fall to the final else branch.
			if (entity != null && (entity.dynamicEntity.entityType == Global.player.entityType || entity.dynamicEntity.behavior is PrisonerBehavior))
			{
				// A summon whose master is the player gets a green outline, and the cursor is left
				// unchanged.
				if (entity.dynamicEntity.behavior is SummonBehaviour && entity.dynamicEntity.behavior.master == Global.player)
				{
					h.ConstantOn (Color.green);
					h1.ConstantOn (Color.green);
				}
				else{
					h.ConstantOn (Color.red);
					h1.ConstantOn (Color.red);

					if (entity.dynamicEntity is Character)
					{
						// Behind-attack cursor: the direction from the player to the target equals
						// the target's facing, the player uses melee, and the nearest grid
						// distance is at most 1.2, so a distance of 1 qualifies and 1.5 does not.
						if (MathHelper.GetDirectionEnum (Global.player.gameObject.transform.position, ((Character)entity.dynamicEntity).gameObject.transform.position) == ((Character)entity.dynamicEntity).faceDirection && 
							Global.player.weaponDamageType == WeaponDamageType.Melee && MathHelper.GetNearestDistance (Global.player.GetCharacterGridCoordinates.ToArray (), ((Character)entity.dynamicEntity).GetCharacterGridCoordinates.ToArray ()) <= 1.2f)
						{
							CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.attacktCursorBehind;
						}
						else if (Global.player.weaponDamageType == WeaponDamageType.Melee && MathHelper.GetNearestDistance (Global.player.GetCharacterGridCoordinates.ToArray (), ((Character)entity.dynamicEntity).GetCharacterGridCoordinates.ToArray ()) <= 1.2f)
						{
							// Side-attack cursor when the approach direction is perpendicular to
							// the target's facing. In this block a frontal approach sets no
							// texture, so the earlier cursor stays.
							switch (((Character)entity.dynamicEntity).faceDirection)
							{
							case Direction.top:
								if (MathHelper.GetDirectionEnum (Global.player.gameObject.transform.position, ((Character)entity.dynamicEntity).gameObject.transform.position) == Direction.right || MathHelper.GetDirectionEnum (Global.player.gameObject.transform.position, ((Character)entity.dynamicEntity).gameObject.transform.position) == Direction.left)
								{
									CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.attacktCursorSide;
								}
								break;
							case Direction.left:
								if (MathHelper.GetDirectionEnum (Global.player.gameObject.transform.position, ((Character)entity.dynamicEntity).gameObject.transform.position) == Direction.top || MathHelper.GetDirectionEnum (Global.player.gameObject.transform.position, ((Character)entity.dynamicEntity).gameObject.transform.position) == Direction.bot)
								{
									CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.attacktCursorSide;
								}
								break;
							case Direction.right:
								if (MathHelper.GetDirectionEnum (Global.player.gameObject.transform.position, ((Character)entity.dynamicEntity).gameObject.transform.position) == Direction.top || MathHelper.GetDirectionEnum (Global.player.gameObject.transform.position, ((Character)entity.dynamicEntity).gameObject.transform.position) == Direction.bot)
								{
									CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.attacktCursorSide;
								}
								break;
							case Direction.bot:
								if (MathHelper.GetDirectionEnum (Global.player.gameObject.transform.position, ((Character)entity.dynamicEntity).gameObject.transform.position) == Direction.right || MathHelper.GetDirectionEnum (Global.player.gameObject.transform.position, ((Character)entity.dynamicEntity).gameObject.transform.position) == Direction.left)
								{
									CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.attacktCursorSide;
								}
								break;
							default:
								CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.attacktCursor;
								break;
							}
						}
					}
					else
					{
						// Non-character entities of this kind always get the plain attack cursor.
						CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.attacktCursor;
					}
				}
			}
			else if (entity != null && entity.dynamicEntity.entityType == Global.player.entityType)
			{
				CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.defaultCursor;
			}
			else
			{
					// Every other entity gets a red outline, even when entity is null; the cursor
					// changes only for revealed entities.
					h.ConstantOn(Color.red);
					h1.ConstantOn(Color.red);
					if (entity != null && entity.dynamicEntity.isRevealed)
					{
						if (entity.dynamicEntity is Character)
						{
							// Same cursor rules as above, except every non-side case falls back to
							// attacktCursor. Example: a target facing top with a computed
							// direction of left gives the side cursor, and one with bot gives the
							// plain cursor.
							if (MathHelper.GetDirectionEnum(Global.player.gameObject.transform.position, ((Character)entity.dynamicEntity).gameObject.transform.position) == ((Character)entity.dynamicEntity).faceDirection &&
								Global.player.weaponDamageType == WeaponDamageType.Melee && MathHelper.GetNearestDistance(Global.player.GetCharacterGridCoordinates.ToArray(), ((Character)entity.dynamicEntity).GetCharacterGridCoordinates.ToArray()) <= 1.2f)
							{
								CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.attacktCursorBehind;
							}
							else if (Global.player.weaponDamageType == WeaponDamageType.Melee && MathHelper.GetNearestDistance(Global.player.GetCharacterGridCoordinates.ToArray(), ((Character)entity.dynamicEntity).GetCharacterGridCoordinates.ToArray()) <= 1.2f)
							{
								switch (((Character)entity.dynamicEntity).faceDirection)
								{
									case Direction.top:
										if (MathHelper.GetDirectionEnum(Global.player.gameObject.transform.position, ((Character)entity.dynamicEntity).gameObject.transform.position) == Direction.right || MathHelper.GetDirectionEnum(Global.player.gameObject.transform.position, ((Character)entity.dynamicEntity).gameObject.transform.position) == Direction.left)
										{
											CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.attacktCursorSide;
										}
										else
										{
											CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.attacktCursor;
										}
										break;
									case Direction.left:
										if (MathHelper.GetDirectionEnum(Global.player.gameObject.transform.position, ((Character)entity.dynamicEntity).gameObject.transform.position) == Direction.top || MathHelper.GetDirectionEnum(Global.player.gameObject.transform.position, ((Character)entity.dynamicEntity).gameObject.transform.position) == Direction.bot)
										{
											CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.attacktCursorSide;
										}
										else
										{
											CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.attacktCursor;
										}
										break;
									case Direction.right:
										if (MathHelper.GetDirectionEnum(Global.player.gameObject.transform.position, ((Character)entity.dynamicEntity).gameObject.transform.position) == Direction.top || MathHelper.GetDirectionEnum(Global.player.gameObject.transform.position, ((Character)entity.dynamicEntity).gameObject.transform.position) == Direction.bot)
										{
											CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.attacktCursorSide;
										}
										else
										{
											CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.attacktCursor;
										}
										break;
									case Direction.bot:
										if (MathHelper.GetDirectionEnum(Global.player.gameObject.transform.position, ((Character)entity.dynamicEntity).gameObject.transform.position) == Direction.right || MathHelper.GetDirectionEnum(Global.player.gameObject.transform.position, ((Character)entity.dynamicEntity).gameObject.transform.position) == Direction.left)
										{
											CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.attacktCursorSide;
										}
										else
										{
											CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.attacktCursor;
										}
										break;
									default:
										CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.attacktCursor;
										break;
								}
							}
							else
							{
								// Ranged weapons, or targets more than 1.2 away, always get the
								// plain attack cursor.
								CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.attacktCursor;
							}
						}
						else
						{
							CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.attacktCursor;
						}

						

					}
			}
		}
		else
		{
			
			// Prisoner mode gets only a grey outline; the cursor is handled by
			// HighlightScriptChip.
			h.ConstantOn(Color.grey);
			h1.ConstantOn(Color.grey);
			
		}
	}

	/// <summary>
	/// Always turns both outlines off. In combat mode it also ends the remembered tile's hover and
	/// restores the default cursor.
	/// </summary>
	public void OnMouseExit()
	{
		if (!prisonerHighlight)
		{
			if (entity != null && script!= null)
			{
				script.OnMouseExit();
				// Cleared so a repeated exit does not send a second OnMouseExit to the same tile.
				script = null;
			}
			CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.defaultCursor;
			h.ConstantOffImmediate();
			h1.ConstantOffImmediate();
		}else{
			h.ConstantOffImmediate();
			h1.ConstantOffImmediate();
		}

	}

}
