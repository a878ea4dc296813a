/*
 * Kinematic trigger on a prop. When it touches a floor tile that carries an EntityId, it adds that
 * tile's location to the prop's grid coordinates, marks the floor as having the prop above it and
 * sets the tile true in the collision map.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider), typeof(Rigidbody))]
public class PropCollider : MonoBehaviour
{
	EntityId prop, floor;
    
	public void Awake()
	{
		// Turning gravity off and making the body kinematic keep physics from moving the prop
		// while trigger events still fire.
		Rigidbody rigidbody = GetComponent<Rigidbody>();

        rigidbody.useGravity = false;
		rigidbody.isKinematic = true;
        GetComponent<BoxCollider>().isTrigger = true;
	}
	
	public void OnTriggerEnter(Collider other)
	{
		prop = gameObject.GetComponentInChildren<EntityId>();
        floor = other.gameObject.GetComponentInChildren<EntityId>();
		
		if (prop != null && floor != null)
		{
            StaticEntity entity = prop.entity as StaticEntity;
            // The Contains check keeps duplicate coordinates out when several triggers fire on one
            // tile.
            if(entity != null && !entity.gridCoordinates.Contains(floor.entity.location))
                entity.gridCoordinates.Add(floor.entity.location);

            floor.entityAbove = entity;
			PathController.collisionMap[(int)floor.entity.location.x, (int)floor.entity.location.y] = true;
		}
	}
}
