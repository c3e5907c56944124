/*
 * Keeps the hosted world's objects in a dictionary keyed by the string form of each object's UUID,
 * and logs each creation and deletion; ObjectInteraction walks them every frame.
 */
using System.Collections.Generic;
using UnityEngine;

// The objects of the world that this process hosts, by UUID.
public class WorldManager
{
    private readonly Dictionary<string, WorldObject> objects = new Dictionary<string, WorldObject>();

    public ICollection<WorldObject> GetObjects()
    {
        // This returns the dictionary's live view of its values, not a copy.
        return objects.Values;
    }

    public void CreateModelObject(WorldObject worldObject)
    {
        AddObject(worldObject);
    }

    public void CreatePrimObject(PrimObject primObject, WorldObject worldObject)
    {
        AddObject(worldObject);
    }

    public void DeleteObject(GameObject gameObject)
    {
        WorldObject worldObject = gameObject.GetComponent<WorldObject>();
        objects.Remove(worldObject.objectUUID.Value.ToString());
        Debug.Log($"WORLD_MANAGER deleted {worldObject.objectUUID.Value} {worldObject.objectName.Value}");
    }

    private void AddObject(WorldObject worldObject)
    {
        // The indexer replaces an entry with the same UUID instead of throwing, so adding an
        // object twice keeps the newer one.
        objects[worldObject.objectUUID.Value.ToString()] = worldObject;
        Debug.Log($"WORLD_MANAGER created {worldObject.objectUUID.Value} {worldObject.objectName.Value}");
    }
}
