/*
 * Component linking a collider's object back to its owning WorldObject.
 */
using UnityEngine;

public class ObjectInfo : MonoBehaviour
{
    public WorldObject worldObject;
}
