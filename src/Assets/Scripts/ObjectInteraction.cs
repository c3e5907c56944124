/*
 * Turns pointer hits and the player's movement into events for registered listeners. Select
 * resolves a hit through its ObjectInfo to a WorldObject, tells that object, and then tells every
 * listener. Update runs each frame against the world manager from WorldServices and tests the
 * distance to each object against each of its zones' ranges.
 */
using System.Collections.Generic;
using UnityEngine;

// Carried by the player: selects the object that the pointer hits, and fires the proximity zones that the player crosses.
public class ObjectInteraction : MonoBehaviour
{
    private readonly List<IObjectInteractionListener> listeners = new List<IObjectInteractionListener>();
    /// <summary>
    /// Holds the zones the player is inside, across frames. Add and Remove return false on repeats,
    /// so a zone fires only on the frame its state changes.
    /// </summary>
    private readonly HashSet<ProximityZone> zonesEntered = new HashSet<ProximityZone>();

    public void AddObjectInteractionListener(IObjectInteractionListener listener)
    {
        listeners.Add(listener);
    }

    public void Select(GameObject hit)
    {
        ObjectInfo objectInfo = hit == null ? null : hit.GetComponent<ObjectInfo>();
        WorldObject worldObject = objectInfo == null ? null : objectInfo.worldObject;
        if (worldObject != null)
        {
            worldObject.OnObjectSelected();
        }
        foreach (IObjectInteractionListener listener in listeners)
        {
            // Listeners also get null, for example when the hit is null or has no ObjectInfo or
            // WorldObject.
            listener.OnObjectSelected(worldObject);
        }
    }

    public void Update()
    {
        WorldManager worldManager = WorldServices.GetWorldManager();
        if (worldManager == null)
        {
            // With no world hosted, nothing is tested, so the entered zones stay as they were.
            return;
        }
        foreach (WorldObject worldObject in worldManager.GetObjects())
        {
            float distance = Vector3.Distance(transform.position, worldObject.transform.position);
            foreach (ProximityZone zone in worldObject.proximityZones)
            {
                // Example: with range 5, a distance of 4.9 enters; a later distance of exactly 5.0
                // exits, because the boundary counts as outside.
                if (distance < zone.range && zonesEntered.Add(zone))
                {
                    zone.onProximityZoneEnter();
                    foreach (IObjectInteractionListener listener in listeners)
                    {
                        listener.OnObjectProximityZoneEntered(worldObject, zone);
                    }
                }
                else if (distance >= zone.range && zonesEntered.Remove(zone))
                {
                    zone.onProximityZoneExit();
                    foreach (IObjectInteractionListener listener in listeners)
                    {
                        listener.OnObjectProximityZoneExited(worldObject, zone);
                    }
                }
            }
        }
    }
}
