/*
 * Gives each rendered object under a root a collider of a chosen kind and links it to the root's
 * WorldObject, and can also add or remove collider visualizers. All three static methods walk the
 * whole hierarchy depth-first with an explicit stack, so objects without a renderer or collider
 * are still descended into. Colliderify reuses or replaces an existing collider to match the
 * policy, then sets its trigger and convex flags from isCollidable. Visiblify and Invisiblify act
 * only on objects that already have a collider, such as those Colliderify leaves.
 */
using System.Collections.Generic;
using UnityEngine;

public class Colliderator
{
    /// <summary>
    /// Chooses what Colliderify adds: BoxCollider for BoundingBoxes, MeshCollider for both mesh
    /// policies, which differ only in the convex flag.
    /// </summary>
    public enum ColliderPolicy
    {
        BoundingBoxes,
        ConvexMeshes,
        NonConvexMeshes
    }

    public static void Colliderify(GameObject root, ColliderPolicy colliderPolicy, bool isCollidable)
    {
        // Read once from the root; if the root has none, every ObjectInfo below gets a null
        // worldObject.
        WorldObject worldObject = root.GetComponent<WorldObject>();

        Stack<GameObject> stack = new Stack<GameObject>();
        stack.Push(root);

        while (stack.Count != 0)
        {
            GameObject gameObject = stack.Pop();
            // Only objects with a MeshRenderer get colliders; the rest are just traversed.
            if (gameObject.GetComponent<MeshRenderer>() != null)
            {
                Collider collider = gameObject.GetComponent<Collider>();
                if (collider != null)
                {
                    bool destroyCollider = false;

                    // A mismatching BoxCollider or MeshCollider is removed, while any other
                    // collider type, such as a SphereCollider, is kept under every policy.
                    // Example: ConvexMeshes with an existing BoxCollider destroys it and adds a
                    // convex MeshCollider.
                    bool isBox = collider is BoxCollider;
                    if (isBox && colliderPolicy != ColliderPolicy.BoundingBoxes)
                    {
                        destroyCollider = true;
                    }
                    else
                    {
                        bool isMesh = collider is MeshCollider;
                        if (isMesh && colliderPolicy != ColliderPolicy.ConvexMeshes && colliderPolicy != ColliderPolicy.NonConvexMeshes)
                        {
                            destroyCollider = true;
                        }
                    }

                    if (destroyCollider)
                    {
                        GameObject.Destroy(collider);
                        // Clearing the reference makes the next block add a replacement, since
                        // Destroy only takes effect later in the frame.
                        collider = null;
                    }
                }

                if (collider == null)
                {
                    switch (colliderPolicy)
                    {
                        case ColliderPolicy.BoundingBoxes:
                            {
                                collider = gameObject.AddComponent<BoxCollider>();
                                break;
                            }

                        case ColliderPolicy.ConvexMeshes:
                        case ColliderPolicy.NonConvexMeshes:
                            {
                                collider = gameObject.AddComponent<MeshCollider>();
                                break;
                            }
                    }
                }

                // Non-collidable mesh colliders are forced convex because Unity supports trigger
                // MeshColliders only when convex.
                if (collider is MeshCollider)
                {
                    (collider as MeshCollider).convex = colliderPolicy == ColliderPolicy.ConvexMeshes || isCollidable == false;
                }
                // Non-collidable objects keep their collider as a trigger, so overlaps are still
                // reported without physical blocking.
                collider.isTrigger = isCollidable == false;

                // An existing ObjectInfo is reused so repeated calls do not stack components; it
                // is then pointed at the root's WorldObject.
                ObjectInfo objectInfo = gameObject.GetComponent<ObjectInfo>();
                if (objectInfo == null)
                {
                    objectInfo = gameObject.AddComponent<ObjectInfo>();
                }
                objectInfo.worldObject = worldObject;
            }

            // Children are pushed after the current object is handled, so a parent is always
            // processed before its descendants.
            for (int ii = 0; ii != gameObject.transform.childCount; ++ii)
            {
                stack.Push(gameObject.transform.GetChild(ii).gameObject);
            }
        }
    }

    public static void Visiblify(GameObject root)
    {
        Stack<GameObject> stack = new Stack<GameObject>();
        stack.Push(root);

        while (stack.Count != 0)
        {
            GameObject gameObject = stack.Pop();
            Collider collider = gameObject.GetComponent<Collider>();
            if (collider != null)
            {
                ColliderVisualizer.ColliderVisualizer colliderVisualizer = collider.gameObject.AddComponent<ColliderVisualizer.ColliderVisualizer>();
                // Shader.Find returns null if the named shader is not included in the build.
                colliderVisualizer.coloredShader = Shader.Find("ColliderVisualizer/SolidAndWire");
                colliderVisualizer.WireColor = Color.black;
                colliderVisualizer.Initialize();
                colliderVisualizer.enabled = true;
            }

            for (int ii = 0; ii != gameObject.transform.childCount; ++ii)
            {
                stack.Push(gameObject.transform.GetChild(ii).gameObject);
            }
        }
    }

    public static void Invisiblify(GameObject root)
    {
        Stack<GameObject> stack = new Stack<GameObject>();
        stack.Push(root);

        while (stack.Count != 0)
        {
            GameObject gameObject = stack.Pop();
            Collider collider = gameObject.GetComponent<Collider>();
            if (collider != null)
            {
                // Only visualizers on objects that still have a collider are removed; Destroy
                // defers the removal to the end of the frame.
                ColliderVisualizer.ColliderVisualizer colliderVisualizer = collider.gameObject.GetComponent<ColliderVisualizer.ColliderVisualizer>();
                if (colliderVisualizer != null)
                {
                    GameObject.Destroy(colliderVisualizer);
                }
            }

            for (int ii = 0; ii != gameObject.transform.childCount; ++ii)
            {
                stack.Push(gameObject.transform.GetChild(ii).gameObject);
            }
        }
    }
}
