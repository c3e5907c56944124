/*
 * Lets the local user create world objects and edit a selected one, with every change passing
 * through the server. A client chooses a target with OnObjectSelected. SetTarget then adds an
 * outline, a bounding-box view and a drag handle to that object, and tells the registered
 * listeners. Each public Set/Spawn/Delete/Transform method checks the create or edit mode, the
 * selection, and access rights on the caller's side, then invokes a server RPC. The server RPC
 * writes the object's network variables and broadcasts a ClientRpc, which applies the visible
 * effect (material, audio source, collider, renderer) on every client. Spawning is the exception:
 * nothing is created locally, and the object only appears when the server spawns it.
 */
using RuntimeHandle;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using Unity.Netcode;
using Unity.Netcode.Components;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;

/// <summary>
/// Receives selection and proximity callbacks through IObjectInteractionListener. Both modes live
/// only on this client's component and are never synchronized.
/// </summary>
public class ObjectEditor : NetworkBehaviour, IObjectInteractionListener
{
    /// <summary>
    /// Notified from SetTarget with (new, old) on every change. List.Add does not check for
    /// duplicates, so a listener added twice is called twice, and Remove drops only one occurrence.
    /// </summary>
    private List<EditTargetListener> editTargetListeners = new List<EditTargetListener>();

    /// <summary>
    /// Bound in Awake. Each of the three actions switches the current target's drag handle to
    /// position, rotation or scale mode.
    /// </summary>
    [SerializeField] private InputActionReference translateAction;
    [SerializeField] private InputActionReference rotateAction;
    [SerializeField] private InputActionReference scaleAction;
    public enum CreateMode { Idle, Creating }

    /// <summary>
    /// Never assigned in Awake, so it starts as the enum default, Idle.
    /// </summary>
    private CreateMode createMode;

    public enum EditMode { Idle, Editing }
    private EditMode editMode;

    /// <summary>
    /// Instantiated only on the server by the spawn RPCs. Those RPCs call GetComponent without null
    /// checks, so each prefab must carry a NetworkObject and a WorldObject, plus ModelObject or
    /// PrimObject.
    /// </summary>
    [SerializeField] private GameObject modelObjectPrefab;
    [SerializeField] private Transform objects;
    [SerializeField] private GameObject primObjectPrefab;

    /// <summary>
    /// The object selected on this client. It is changed through SetTarget, and also by the
    /// drag-end listener in AddTransformHandle, which writes it directly.
    /// </summary>
    private GameObject target;

    public void AddEditTargetListener(EditTargetListener listener)
    {
        editTargetListeners.Add(listener);
    }

    public void RemoveEditTargetListener(EditTargetListener listener)
    {
        editTargetListeners.Remove(listener);
    }

    public EditMode GetEditMode()
    {
        return this.editMode;
    }

    public CreateMode GetCreateMode()
    {
        return this.createMode;
    }

    /// <summary>
    /// Sets only editMode explicitly. The input handlers all route through SetTargetHandleMode, so
    /// key presses outside edit mode or with nothing selected do nothing.
    /// </summary>
    protected void Awake()
    {
        editMode = EditMode.Idle;

        translateAction.action.performed += delegate (InputAction.CallbackContext obj)
        {
            SetTargetHandleMode(HandleType.POSITION);
        };
        rotateAction.action.performed += delegate (InputAction.CallbackContext obj)
        {
            SetTargetHandleMode(HandleType.ROTATION);
        };
        scaleAction.action.performed += delegate (InputAction.CallbackContext obj)
        {
            SetTargetHandleMode(HandleType.SCALE);
        };
    }

    protected void SetTargetHandleMode(HandleType handleType)
    {
        // Handle modes only make sense while editing, because the handle exists only on a target
        // chosen through SetTarget.
        if (this.editMode != EditMode.Editing)
        {
            return; // ignore if in wrong mode.
        }
        if (this.target == null)
        {
            return;
        }
        // Finds the RuntimeTransformHandle that AddTransformHandle placed on the "Handle" child.
        // GetComponentInChildren searches the whole hierarchy under the target.
        this.target.GetComponentInChildren<RuntimeTransformHandle>().SetHandleMode(handleType);
    }

    /// <summary>
    /// The Outline goes on the WorldObject's content child, not the root. RemoveOutline looks in
    /// the same place, so the two must stay in agreement.
    /// </summary>
    protected static void AddOutline(GameObject target)
    {
        if (target != null)
        {
            GameObject content = target.GetComponent<WorldObject>().content;
            Outline outline = content.AddComponent<Outline>();
            outline.OutlineColor = Color.red;
            outline.OutlineWidth = 5.0f;
            outline.OutlineMode = Outline.Mode.OutlineAll;
            outline.enabled = true;
        }
    }

    protected void AddColliderVisual(GameObject target)
    {
        if (target != null)
        {
            WorldObject wo = target.GetComponent<WorldObject>();
            // colliderPolicy is a network variable stored as an int and cast back to the enum. The
            // visual is shown only under the BoundingBoxes policy, and an object without a
            // WorldObject is skipped.
            if (wo == null || (Colliderator.ColliderPolicy)wo.colliderPolicy.Value != Colliderator.ColliderPolicy.BoundingBoxes)
            {
                return;
            }
            Colliderator.Visiblify(target);
        }
    }

    /// <summary>
    /// Builds the drag handle as a new "Handle" child of the target and stores it in wo.handle.
    /// RemoveTransformHandle and CollidableSetClientRpc find the handle through that field.
    /// </summary>
    protected void AddTransformHandle(GameObject target)
    {
        if (target == null)
        {
            return;
        }

        WorldObject wo = target.GetComponent<WorldObject>();
        GameObject handle = new GameObject("Handle");
        handle.transform.parent = target.transform;
        wo.handle = handle;
        // The handle object starts at zero scale. autoScale, set below, is left to size the gizmo
        // relative to the camera.
        handle.transform.localScale = Vector3.zero;
        RuntimeTransformHandle rth = wo.handle.AddComponent<RuntimeTransformHandle>();
        // Position and rotation drags move the root transform, while scale drags resize only the
        // content transform. This matches TransformTargetServerRpc, which writes scale to content
        // and position and rotation to the root.
        rth.target = target.transform;
        rth.scaleTarget = target.GetComponent<WorldObject>().content.transform;
        // Both NetworkTransforms are switched off while dragging so synchronized state does not
        // overwrite the local drag. TargetTransformedClientRpc turns them back on once the server
        // has broadcast the result.
        rth.startedDraggingHandle.AddListener(delegate ()
        {
            wo.content.GetComponent<NetworkTransform>().enabled = false;
            target.GetComponent<NetworkTransform>().enabled = false;
        });
        // When the drag ends, the final local pose is sent as absolute values (relative = false).
        // For example, dropping at (2, 0, 5) sets that position on the server rather than adding
        // it.
        rth.endedDraggingHandle.AddListener(delegate ()
        {
            this.target = target; // avoid race condition.
            Vector3 position = target.transform.localPosition;
            Quaternion rotation = target.transform.localRotation;
            Vector3 scale = target.GetComponent<WorldObject>().content.transform.localScale;
            TransformTargetServerRpc(target, position, rotation, scale, false);
        });
        // Camera.main is read once, when the handle is created, so the gizmo keeps using whichever
        // camera was main at selection time.
        rth.handleCamera = Camera.main;
        rth.autoScale = true;
    }

    protected static void RemoveOutline(GameObject target)
    {
        if (target != null)
        {
            Outline outline = target.GetComponent<WorldObject>().content.GetComponent<Outline>();
            if (outline != null)
            {
                // Destroy takes effect at the end of the frame. SetTarget never removes and
                // re-adds on the same object in one call, because it returns early when the target
                // is unchanged.
                Destroy(outline);
            }
        }
    }

    protected static void RemoveColliderVisual(GameObject target)
    {
        if (target != null)
        {
            // Called for every previous target whatever its collider policy, unlike
            // AddColliderVisual, which only acts under BoundingBoxes.
            Colliderator.Invisiblify(target);
        }
    }

    protected void RemoveTransformHandle(GameObject target)
    {
        if (target != null)
        {
            WorldObject wo = target.GetComponent<WorldObject>();
            // Destroying the Handle child also removes its RuntimeTransformHandle, along with the
            // drag listeners registered on it.
            Destroy(wo.handle);
        }
    }

    /// <summary>
    /// Permission is checked only when turning creation on; turning it off is always allowed. The
    /// notice appears only on a change into Creating, so calling SetCreating(true) twice shows
    /// "Creating mode" once.
    /// </summary>
    public void SetCreating(bool isCreating)
    {
        if (isCreating && !ClientServices.Get().AccessControl().CanCreateWorldContent())
        {
            ClientServices.Get().Notifications().Error("You do not have permission to create content in this world");
            return;
        }
        if (this.createMode != CreateMode.Creating && isCreating)
        {
            ClientServices.Get().Notifications().Info("Creating mode");
        }
        this.createMode = isCreating ? CreateMode.Creating : CreateMode.Idle;
    }

    /// <summary>
    /// Same pattern as SetCreating, but leaving edit mode also clears the selection.
    /// </summary>
    public void SetEditing(bool isEditing)
    {
        if (isEditing && !ClientServices.Get().AccessControl().CanEditWorld())
        {
            ClientServices.Get().Notifications().Error("You do not have permission to edit this world");
            return;
        }
        if (this.editMode != EditMode.Editing && isEditing)
        {
            ClientServices.Get().Notifications().Info("Editing mode");
        }
        // Must run before editMode changes, because SetTarget ignores calls unless the mode is
        // still Editing. Reversing the order would leave the outline, bounding boxes and handle on
        // the old target.
        if (!isEditing)
        {
            this.SetTarget(null);
        }
        this.editMode = isEditing ? EditMode.Editing : EditMode.Idle;
    }

    /// <summary>
    /// Goes through SetCreating so the permission check and notice still apply when toggling on.
    /// </summary>
    public void ToggleCreating()
    {
        this.SetCreating(this.createMode != CreateMode.Creating);
    }

    public void ToggleEditing()
    {
        this.SetEditing(this.editMode != EditMode.Editing);
    }

    /// <summary>
    /// Requires edit mode. Passing the current target again is a no-op that notifies no one. A null
    /// target is allowed: the Remove helpers clear the old visuals, and the Add helpers return
    /// early on null.
    /// </summary>
    protected void SetTarget(GameObject target)
    {
        if (this.editMode != EditMode.Editing)
        {
            return; // ignore if in wrong mode.
        }
        if (this.target != target)
        {
            GameObject oldValue = this.target;

            // The old target is cleaned up before the field is reassigned, because the Remove
            // helpers read this.target, and the listeners receive the old value captured earlier.
            RemoveOutline(this.target);
            RemoveColliderVisual(this.target);
            RemoveTransformHandle(this.target);

            this.target = target;

            AddOutline(this.target);
            AddColliderVisual(this.target);
            AddTransformHandle(this.target);

            foreach (EditTargetListener listener in editTargetListeners)
            {
                listener.OnEditTargetChanged(this.target, oldValue);
            }
        }
    }

    /// <summary>
    /// Gives callers the Transform rather than the GameObject; returns null when nothing is
    /// selected.
    /// </summary>
    public Transform GetTarget()
    {
        return this.target == null ? null : this.target.transform;
    }

    protected void Update()
    {
    }

    /// <summary>
    /// Uses unit scale and no audio.
    /// </summary>
    public void SpawnModel(string url, string name, string text)
    {
        this.SpawnModel(url, name, text, 1.0f, null, null, null);
    }

    public void SpawnModel(string url, string name, string text, float scale)
    {
        this.SpawnModel(url, name, text, scale, null, null, null);
    }

    /// <summary>
    /// Places the object 3 units along the forward axis of the camera's parent, converted to world
    /// space, so the camera's own pitch does not tilt the spawn point. Needs Camera.main, and that
    /// camera must have a parent.
    /// </summary>
    public void SpawnModel(string url, string name, string text, float scale, string audiosourceURL, string audiosourceAssetCollectionURL, string audiosourceAssetID)
    {
        Transform cameraTransform = Camera.main.transform;
        Vector3 position = cameraTransform.parent.TransformPoint(Vector3.forward * 3.0f);
        Quaternion rotation = cameraTransform.rotation;
        // Keeps only the vertical part of the rotation axis, along with the full angle. A camera
        // yawed 90° with no pitch gives axis (0,1,0) and passes through unchanged; pitch and roll
        // components are dropped from the axis.
        rotation.ToAngleAxis(out float angle, out Vector3 axis);
        axis.x = axis.z = 0;
        rotation = Quaternion.AngleAxis(angle, axis);
        this.SpawnModel(url, name, text, position, rotation, Vector3.one * scale, audiosourceURL, audiosourceAssetCollectionURL, audiosourceAssetID);
    }

    /// <summary>
    /// The client-side gate: creation mode, then permission. The creator recorded is the current
    /// user's email. The owner id sent is the OwnerClientId of this editor's NetworkObject.
    /// </summary>
    public void SpawnModel(string url, string name, string text, Vector3 position, Quaternion rotation, Vector3 scale, string audiosourceURL, string audiosourceAssetCollectionURL, string audiosourceAssetID)
    {
        if (this.createMode != CreateMode.Creating)
        {
            return; // ignore if in wrong mode.
        }
        if (!ClientServices.Get().AccessControl().CanCreateWorldContent())
        {
            ClientServices.Get().Notifications().Error("You do not have permission to create content in this world");
            return;
        }

        string email = ClientServices.Get().User().GetCurrentUser().email;

        // Note: we are waiting for ServerRpc to create the local object.
        SpawnModelServerRpc(base.OwnerClientId, url, name, email, text, position, rotation, scale, audiosourceURL, audiosourceAssetCollectionURL, audiosourceAssetID);
    }

    /// <summary>
    /// Runs on the server. InvokePermission Everyone lets any client call it. The scale goes to the
    /// content child, while position and rotation go to the root at instantiation.
    /// </summary>
    [Rpc(SendTo.Server, InvokePermission = RpcInvokePermission.Everyone)]
    public void SpawnModelServerRpc(ulong invoker, string url, string name, string creator, string text, Vector3 position, Quaternion rotation, Vector3 scale, string audiosourceURL, string audiosourceAssetCollectionURL, string audiosourceAssetID)
    {
        GameObject instantiatedObject = Instantiate(this.modelObjectPrefab, position, rotation);
        GameObject target = null;

        WorldManager worldManager = WorldServices.GetWorldManager();
        if (worldManager != null)
        {
            ModelObject worldObject = instantiatedObject.GetComponent<ModelObject>();
            // Each spawned object gets a fresh GUID string as its objectUUID.
            string guid = Guid.NewGuid().ToString();
            worldObject.objectUUID.Value = guid;
            worldObject.content.transform.localScale = scale;
            worldObject.creator.Value = creator;
            // time is a plain field assigned on the server instance, not a network variable write.
            worldObject.time = DateTime.UtcNow;
            worldObject.modelURL.Value = url;
            worldObject.objectName.Value = name;
            worldObject.objectText.Value = text;
            worldObject.audiosourceURL.Value = audiosourceURL;
            worldObject.audiosourceAssetCollectionURL.Value = audiosourceAssetCollectionURL;
            worldObject.audiosourceAssetID.Value = audiosourceAssetID;

            // Note: before spawning on network, so names are synchronized
            worldManager.CreateModelObject(worldObject);

            NetworkObject networkObject = instantiatedObject.GetComponent<NetworkObject>();
            // Ownership goes to the invoker id passed by the caller, so that client owns the
            // spawned NetworkObject.
            networkObject.SpawnWithOwnership(invoker);

            target = instantiatedObject;
        }
        else
        {
            // Without a WorldManager, the instance is destroyed before it is spawned, and nothing
            // is broadcast.
            Destroy(instantiatedObject);
            return;
        }

        // Sent only after SpawnWithOwnership, so the reference can resolve on clients.
        ModelObjectSpawnedClientRpc(target);
    }

    [Rpc(SendTo.Server, InvokePermission = RpcInvokePermission.Everyone)]
    public void SpawnPrimServerRpc(ulong invoker, PrimitiveType type, string name, string creator, string text, Color color, string textureURI, Vector3 position, Quaternion rotation, Vector3 scale, string textureAssetCollectionURI, string textureAssetID, string audiosourceURL, string audiosourceAssetCollectionURL, string audiosourceAssetID)
    {
        GameObject instantiatedObject = Instantiate(this.primObjectPrefab, position, rotation);
        GameObject target = null;

        PrimObject primObject = instantiatedObject.GetComponent<PrimObject>();
        // primType is written before the WorldManager check, so it is set even on an instance that
        // is later destroyed.
        primObject.primType.Value = type;

        WorldManager worldManager = WorldServices.GetWorldManager();
        if (worldManager != null)
        {
            WorldObject worldObject = instantiatedObject.GetComponent<WorldObject>();
            string guid = Guid.NewGuid().ToString();
            worldObject.objectUUID.Value = guid;
            primObject.primColor.Value = color;
            primObject.primTextureURL.Value = textureURI;
            worldObject.content.transform.localScale = scale;
            worldObject.creator.Value = creator;
            worldObject.time = DateTime.UtcNow;
            worldObject.objectName.Value = name;
            worldObject.objectText.Value = text;
            primObject.textureAssetCollectionURL.Value = textureAssetCollectionURI;
            primObject.textureAssetID.Value = textureAssetID;
            worldObject.audiosourceURL.Value = audiosourceURL;
            worldObject.audiosourceAssetCollectionURL.Value = audiosourceAssetCollectionURL;
            worldObject.audiosourceAssetID.Value = audiosourceAssetID;

            // Note: before spawning on network, so names are synchronized
            worldManager.CreatePrimObject(primObject, worldObject);

            NetworkObject networkObject = instantiatedObject.GetComponent<NetworkObject>();
            networkObject.SpawnWithOwnership(invoker);

            target = instantiatedObject;
        }
        else
        {
            Destroy(instantiatedObject);
            return;
        }

        PrimObjectSpawnedClientRpc(target);
    }

    /// <summary>
    /// Uses no audio and the defaults of the eight-argument overload below.
    /// </summary>
    public void SpawnPrim(PrimitiveType type, string name, string text, string textureAssetCollectionURI, string textureAssetID)
    {
        this.SpawnPrim(type, name, text, textureAssetCollectionURI, textureAssetID, null, null, null);
    }

    /// <summary>
    /// Same placement as SpawnModel, with a white color, no texture URI and unit scale.
    /// </summary>
    public void SpawnPrim(PrimitiveType type, string name, string text, string textureAssetCollectionURI, string textureAssetID, string audiosourceURL, string audiosourceAssetCollectionURL, string audiosourceAssetID)
    {
        Transform cameraTransform = Camera.main.transform;
        Vector3 position = cameraTransform.parent.TransformPoint(Vector3.forward * 3.0f);
        Quaternion rotation = cameraTransform.rotation;
        rotation.ToAngleAxis(out float angle, out Vector3 axis);
        axis.x = axis.z = 0;
        rotation = Quaternion.AngleAxis(angle, axis);
        this.SpawnPrim(type, name, text, Color.white, null, position, rotation, Vector3.one, textureAssetCollectionURI, textureAssetID, audiosourceURL, audiosourceAssetCollectionURL, audiosourceAssetID);
    }

    /// <summary>
    /// The same mode and permission gate as SpawnModel; the object only appears after the server
    /// spawns it.
    /// </summary>
    public void SpawnPrim(PrimitiveType type, string name, string text, Color color, string textureURI, Vector3 position, Quaternion rotation, Vector3 scale, string textureAssetCollectionURI, string textureAssetID, string audiosourceURL, string audiosourceAssetCollectionURL, string audiosourceAssetID)
    {
        if (this.createMode != CreateMode.Creating)
        {
            return; // ignore if in wrong mode.
        }
        if (!ClientServices.Get().AccessControl().CanCreateWorldContent())
        {
            ClientServices.Get().Notifications().Error("You do not have permission to create content in this world");
            return;
        }

        string email = ClientServices.Get().User().GetCurrentUser().email;

        // Note: we are waiting for ServerRpc to create the local object.
        SpawnPrimServerRpc(base.OwnerClientId, type, name, email, text, color, textureURI, position, rotation, scale, textureAssetCollectionURI, textureAssetID, audiosourceURL, audiosourceAssetCollectionURL, audiosourceAssetID);
    }

    /// <summary>
    /// The server re-checks the lock, so a locked object is kept even if a client skips the
    /// client-side check. The reference must resolve to a spawned object on the server.
    /// </summary>
    [Rpc(SendTo.Server, InvokePermission = RpcInvokePermission.Everyone)]
    protected void DeleteTargetServerRpc(NetworkObjectReference target)
    {
        // Note: implies server authority
        if (target.TryGet(out NetworkObject networkObject) && !networkObject.GetComponent<WorldObject>().locked.Value)
        {
            WorldManager worldManager = WorldServices.GetWorldManager();
            if (worldManager != null)
            {
                // The world manager's record is removed before the network despawn.
                worldManager.DeleteObject(networkObject.gameObject);
            }

            // let either local or remote implement the delete.
            if (networkObject.IsSpawned)
            {
                networkObject.Despawn();
            }
        }
    }

    /// <summary>
    /// Checks run in order: mode, selection, lock, then permission. A locked target returns
    /// silently, while a permission failure shows an error.
    /// </summary>
    public void DeleteTarget()
    {
        if (this.editMode != EditMode.Editing)
        {
            return; // ignore if in wrong mode.
        }
        if (this.target == null)
        {
            return; // nothing selected.
        }
        WorldObject worldObject = this.target.GetComponent<WorldObject>();
        if (worldObject.locked.Value)
        {
            return;
        }
        if (!ClientServices.Get().AccessControl().CanDeleteWorldObject(worldObject))
        {
            ClientServices.Get().Notifications().Error("You do not have permission to delete " + worldObject.objectName.Value);
            return;
        }
        // The GameObject field converts implicitly to a NetworkObjectReference, which needs a
        // NetworkObject on it.
        DeleteTargetServerRpc(target);
    }

    /// <summary>
    /// Relative mode adds translation to the local position, composes rotation on the right (in
    /// local space), and adds scale to the content. For example, MoveRight(false) gives +0.1 on x
    /// with identity rotation and zero scale, so only x changes. Absolute mode, used by drag end,
    /// overwrites all three values.
    /// </summary>
    [Rpc(SendTo.Server, InvokePermission = RpcInvokePermission.Everyone)]
    protected void TransformTargetServerRpc(NetworkObjectReference target, Vector3 translation, Quaternion rotation, Vector3 scale, bool relative = true)
    {
        // Note: implies server authority
        if (target.TryGet(out NetworkObject networkObject))
        {
            if (relative)
            {
                networkObject.transform.localPosition += translation;
                networkObject.transform.localRotation *= rotation;
                Transform content = networkObject.GetComponent<WorldObject>().content.transform;
                content.localScale += scale;
            }
            else
            {
                networkObject.transform.localPosition = translation;
                networkObject.transform.localRotation = rotation;
                Transform content = networkObject.GetComponent<WorldObject>().content.transform;
                content.localScale = scale;
            }

            // Reads back the final values after either mode and broadcasts them as ten floats:
            // position xyz, rotation xyzw, scale xyz.
            Vector3 p = networkObject.transform.localPosition;
            Quaternion r = networkObject.transform.localRotation;
            Vector3 s = networkObject.GetComponent<WorldObject>().content.transform.localScale;
            TargetTransformedClientRpc(target, p.x, p.y, p.z, r.x, r.y, r.z, r.w, s.x, s.y, s.z);
        }
    }

    [ClientRpc]
    protected void TargetTransformedClientRpc(NetworkObjectReference target, float tx, float ty, float tz, float rx, float ry, float rz, float rw, float sx, float sy, float sz)
    {
        Debug.Log($"OBJECT_EDITOR TargetTransformedClientRpc {target}");
        if (!target.TryGet(out NetworkObject networkObject))
        {
            return;
        }
        // Only clients whose NetworkTransforms are disabled write these values, which is the
        // client that dragged. Other clients take the pose from NetworkTransform synchronization.
        if (!networkObject.GetComponent<WorldObject>().content.GetComponent<NetworkTransform>().enabled)
        {
            Transform content = networkObject.GetComponent<WorldObject>().content.transform;
            content.localScale = new Vector3(sx, sy, sz);
        }
        if (!networkObject.GetComponent<NetworkTransform>().enabled)
        {
            networkObject.transform.localPosition = new Vector3(tx, ty, tz);
            networkObject.transform.localRotation = new Quaternion(rx, ry, rz, rw);
        }

        // Re-enabled only after the server values are written, so synchronization resumes from the
        // server's result instead of the local drag pose.
        if (!networkObject.GetComponent<WorldObject>().content.GetComponent<NetworkTransform>().enabled)
        {
            networkObject.GetComponent<WorldObject>().content.GetComponent<NetworkTransform>().enabled = true;
        }
        if (!networkObject.GetComponent<NetworkTransform>().enabled)
        {
            networkObject.GetComponent<NetworkTransform>().enabled = true;
        }

    }

    /// <summary>
    /// Sends deltas: relative keeps its default of true. A locked target is ignored silently.
    /// </summary>
    public void TransformTarget(Vector3 translation, Quaternion rotation, Vector3 scale)
    {
        if (this.editMode != EditMode.Editing)
        {
            return; // ignore if in wrong mode.
        }
        if (this.target == null)
        {
            return; // nothing selected.
        }
        WorldObject worldObject = this.target.GetComponent<WorldObject>();
        if (worldObject.locked.Value)
        {
            return;
        }
        if (!ClientServices.Get().AccessControl().CanDeleteWorldObject(worldObject))
        {
            ClientServices.Get().Notifications().Error("You do not have permission to modify " + worldObject.objectName.Value);
            return;
        }
        TransformTargetServerRpc(target, translation, rotation, scale);
    }

    /// <summary>
    /// Steps along local x: 0.5 when fast, 0.1 otherwise. Identity rotation and zero scale leave
    /// rotation and scale unchanged.
    /// </summary>
    public void MoveRight(bool fast)
    {
        Vector3 translate = new Vector3(fast ? 0.5f : 0.1f, 0, 0);
        this.TransformTarget(translate, Quaternion.identity, Vector3.zero);
    }

    public void MoveLeft(bool fast)
    {
        Vector3 translate = new Vector3(fast ? -0.5f : -0.1f, 0, 0);
        this.TransformTarget(translate, Quaternion.identity, Vector3.zero);
    }

    [Rpc(SendTo.Server, InvokePermission = RpcInvokePermission.Everyone)]
    protected void SetTargetColorServerRpc(NetworkObjectReference target, Color color)
    {
        // The explicit cast resolves the reference to its GameObject. Only PrimObjects take a
        // color; model objects are skipped silently.
        GameObject networkObject = (GameObject)target;
        PrimObject primObject = networkObject.GetComponent<PrimObject>();
        if (primObject != null)
        {
            primObject.primColor.Value = color;
            PrimColorSetClientRpc(target, color);
            // Note: don't bother to Update()
        }
    }

    [ClientRpc]
    protected void PrimColorSetClientRpc(NetworkObjectReference target, Color color)
    {
        GameObject networkObject = (GameObject)target;
        // Looks only at the content object's own MeshRenderer. renderer.material gives this
        // renderer its own material instance before tinting.
        MeshRenderer renderer = networkObject.GetComponent<WorldObject>().content.GetComponent<MeshRenderer>();
        if (renderer == null)
        {
            return;
        }
        renderer.material.color = color;
    }

    /// <summary>
    /// Returns true once the request is sent, not when the color is applied; returns false for the
    /// wrong mode, no selection or no permission.
    /// </summary>
    public bool SetTargetColor(Color color)
    {
        if (this.editMode != EditMode.Editing)
        {
            return false; // ignore if in wrong mode.
        }
        if (this.target == null)
        {
            return false; // nothing selected.
        }
        if (!ClientServices.Get().AccessControl().CanEditWorldObject(target.GetComponent<WorldObject>()))
        {
            ClientServices.Get().Notifications().Error("You do not have permission to edit " + target.GetComponent<WorldObject>().objectName.Value);
            return false;
        }
        this.SetTargetColorServerRpc(this.target, color);
        return true;
    }

    [Rpc(SendTo.Server, InvokePermission = RpcInvokePermission.Everyone)]
    protected void SetTargetTextureServerRpc(NetworkObjectReference target, string textureURL, string textureAssetID, string textureAssetCollectionURL)
    {
        GameObject networkObject = (GameObject)target;
        PrimObject primObject = networkObject.GetComponent<PrimObject>();
        if (primObject != null)
        {
            primObject.primTextureURL.Value = textureURL;
            primObject.textureAssetID.Value = textureAssetID;
            primObject.textureAssetCollectionURL.Value = textureAssetCollectionURL;
            // Rebroadcasts the current color before the texture, so clients reapply the tint
            // alongside the new texture.
            PrimColorSetClientRpc(target, primObject.primColor.Value);
            TextureSetClientRpc(target, textureURL);
        }
    }

    [ClientRpc]
    protected void TextureSetClientRpc(NetworkObjectReference target, string textureURL)
    {
        // Saves each material's current main texture as a fallback, then asks the providers to
        // load textureURL.
        MaterialProvider provider = new MaterialProvider();
        GameObject networkObject = (GameObject)target;
        MeshRenderer renderer = networkObject.GetComponent<WorldObject>().content.GetComponent<MeshRenderer>();
        List<ImageProvider.TextureWrapper> providerTextures = new List<ImageProvider.TextureWrapper>();
        // Override renderer texture.
        foreach (Material material in renderer.materials)
        {
            providerTextures.Add(material.GetTexture(MaterialProvider.TEXTURE_MAIN));
        }
        provider.Add(delegate (List<Action> loaders)
        {
            ImageProvider imageProvider = new ImageProvider();
            imageProvider.Add(delegate (List<ImageProvider.TextureWrapper> textures)
            {
                // Index i takes loaded texture i when one exists and is non-null, and otherwise
                // gets its saved texture back. With two materials and one loaded texture, material
                // 0 changes and material 1 keeps its original.
                for (int i = 0; i < providerTextures.Count; i++)
                {
                    ImageProvider.TextureWrapper texture = textures.Count > i ? textures[i] : null;
                    if (texture != null)
                    {
                        renderer.materials[i].SetTexture(MaterialProvider.TEXTURE_MAIN, texture);
                    }
                    else
                    {
                        renderer.materials[i].SetTexture(MaterialProvider.TEXTURE_MAIN, providerTextures[i]);
                    }
                }
                // Reports one word per loaded entry. For example, [texture, null] gives "Texture
                // load result was changed nothing".
                string message = textures.Select(t => (t == null) ? "nothing" : "changed").Aggregate((result, item) => $"{result} {item}");
                ClientServices.Get().Notifications().Info($"Texture load result was {message}");
                return "OBJECT_EDITOR";
            });
            loaders.Add(delegate () { imageProvider.Load(textureURL); });
            return "OBJECT_EDITOR";
        });
        provider.Load();
    }

    public void SetTargetTexture(string textureURL, string textureAssetID, string textureAssetCollectionURL)
    {
        if (this.editMode != EditMode.Editing)
        {
            return; // ignore if in wrong mode.
        }
        if (this.target == null)
        {
            return; // nothing selected.
        }
        if (!ClientServices.Get().AccessControl().CanEditWorldObject(target.GetComponent<WorldObject>()))
        {
            ClientServices.Get().Notifications().Error("You do not have permission to edit " + target.GetComponent<WorldObject>().objectName.Value);
            return;
        }
        this.SetTargetTextureServerRpc(this.target, textureURL, textureAssetID, textureAssetCollectionURL);
    }

    [ClientRpc]
    protected void AudiosourceSetClientRpc(NetworkObjectReference target, string audiosourceURL)
    {
        AudioManager audioManager = new AudioManager();
        GameObject networkObject = (GameObject)target;
        // GetComponentInChildren and GetComponentInParent both search the object itself first, so
        // a source on the root can appear more than once. Nulls are removed, but repeats are not.
        List<AudioSource> audioSources = networkObject.GetComponents<AudioSource>().ToList();
        audioSources.Add(networkObject.GetComponentInChildren<AudioSource>());
        audioSources.Add(networkObject.GetComponentInParent<AudioSource>());
        audioSources.RemoveAll(audioSource => audioSource == null);
        foreach (AudioSource audioSource in audioSources)
        {
            // Each source is registered with its current clip. When the manager delivers a clip,
            // it replaces the source's clip and starts playback.
            audioManager.Add(delegate (AudioClip clip)
            {
                audioSource.clip = clip;
                audioSource.Play();
            }, audioSource.clip);
        }
        audioManager.Load(audiosourceURL);
    }

    [Rpc(SendTo.Server, InvokePermission = RpcInvokePermission.Everyone)]
    protected void SetTargetAudiosourceURLServerRpc(NetworkObjectReference target, string audiosourceURL, string audiosourceAssetID, string audiosourceAssetCollectionURL)
    {
        GameObject networkObject = (GameObject)target;
        WorldObject wo = networkObject.GetComponent<WorldObject>();
        // Writes all three network variables, but only the URL is broadcast for the clients to
        // load.
        wo.audiosourceAssetID.Value = audiosourceAssetID;
        wo.audiosourceAssetCollectionURL.Value = audiosourceAssetCollectionURL;
        wo.audiosourceURL.Value = audiosourceURL;
        AudiosourceSetClientRpc(target, audiosourceURL);
    }

    public void SetTargetAudiosourceURL(string audiosourceURL, string audiosourceAssetID, string audiosourceAssetCollectionURL)
    {
        if (this.editMode != EditMode.Editing)
        {
            return; // ignore if in wrong mode.
        }
        if (this.target == null)
        {
            return; // nothing selected.
        }
        if (!ClientServices.Get().AccessControl().CanEditWorldObject(target.GetComponent<WorldObject>()))
        {
            ClientServices.Get().Notifications().Error("You do not have permission to edit " + target.GetComponent<WorldObject>().objectName.Value);
            return;
        }
        this.SetTargetAudiosourceURLServerRpc(this.target, audiosourceURL, audiosourceAssetID, audiosourceAssetCollectionURL);
    }

    [ClientRpc]
    protected void LoopPlaybackSetClientRpc(NetworkObjectReference target, bool loopPlayback)
    {
        WorldObject wo = ((GameObject)target).GetComponent<WorldObject>();
        // Covers only AudioSources on the WorldObject's own GameObject, not its children.
        foreach (AudioSource audioSource in wo.GetComponents<AudioSource>().ToList())
        {
            audioSource.loop = loopPlayback;
        }
    }

    [Rpc(SendTo.Server, InvokePermission = RpcInvokePermission.Everyone)]
    protected void SetTargetLoopPlaybackServerRpc(NetworkObjectReference target, bool loopPlayback)
    {
        WorldObject wo = ((GameObject)target).GetComponent<WorldObject>();
        wo.loopPlayback.Value = loopPlayback;
        LoopPlaybackSetClientRpc(target, loopPlayback);
    }

    public void SetTargetLoopPlayback(bool loopPlayback)
    {
        if (this.editMode != EditMode.Editing)
        {
            return; // ignore if in wrong mode.
        }
        if (this.target == null)
        {
            return; // nothing selected.
        }
        if (!ClientServices.Get().AccessControl().CanEditWorldObject(target.GetComponent<WorldObject>()))
        {
            ClientServices.Get().Notifications().Error("You do not have permission to edit " + target.GetComponent<WorldObject>().objectName.Value);
            return;
        }
        this.SetTargetLoopPlaybackServerRpc(this.target, loopPlayback);
    }

    [ClientRpc]
    protected void AudioAutoplaySetClientRpc(NetworkObjectReference target, bool audioAutoplay)
    {
        WorldObject wo = ((GameObject)target).GetComponent<WorldObject>();
        foreach (AudioSource audioSource in wo.GetComponents<AudioSource>().ToList())
        {
            // Pause rather than Stop, so a later Play resumes from the paused position.
            if (audioAutoplay)
            {
                audioSource.Play();
            }
            else
            {
                audioSource.Pause();
            }
        }
    }

    [Rpc(SendTo.Server, InvokePermission = RpcInvokePermission.Everyone)]
    protected void SetTargetAudioAutoplayServerRpc(NetworkObjectReference target, bool audioAutoplay)
    {
        WorldObject wo = ((GameObject)target).GetComponent<WorldObject>();
        wo.audioAutoplay.Value = audioAutoplay;
        AudioAutoplaySetClientRpc(target, audioAutoplay);
    }

    public void SetTargetAudioAutoplay(bool audioAutoplay)
    {
        if (this.editMode != EditMode.Editing)
        {
            return; // ignore if in wrong mode.
        }
        if (this.target == null)
        {
            return; // nothing selected.
        }
        if (!ClientServices.Get().AccessControl().CanEditWorldObject(target.GetComponent<WorldObject>()))
        {
            ClientServices.Get().Notifications().Error("You do not have permission to edit " + target.GetComponent<WorldObject>().objectName.Value);
            return;
        }
        this.SetTargetAudioAutoplayServerRpc(this.target, audioAutoplay);
    }

    [ClientRpc]
    protected void VolumeSetClientRpc(NetworkObjectReference target, float volume)
    {
        WorldObject wo = ((GameObject)target).GetComponent<WorldObject>();
        foreach (AudioSource audioSource in wo.GetComponents<AudioSource>().ToList())
        {
            audioSource.volume = volume;
        }
    }

    [Rpc(SendTo.Server, InvokePermission = RpcInvokePermission.Everyone)]
    protected void SetTargetVolumeServerRpc(NetworkObjectReference target, float volume)
    {
        WorldObject wo = ((GameObject)target).GetComponent<WorldObject>();
        // The value is stored on the server and pushed to every source on the root without range
        // checks.
        wo.volume.Value = volume;
        VolumeSetClientRpc(target, volume);
    }

    public void SetTargetVolume(float volume)
    {
        if (this.editMode != EditMode.Editing)
        {
            return; // ignore if in wrong mode.
        }
        if (this.target == null)
        {
            return; // nothing selected.
        }
        if (!ClientServices.Get().AccessControl().CanEditWorldObject(target.GetComponent<WorldObject>()))
        {
            ClientServices.Get().Notifications().Error("You do not have permission to edit " + target.GetComponent<WorldObject>().objectName.Value);
            return;
        }
        this.SetTargetVolumeServerRpc(this.target, volume);
    }

    [ClientRpc]
    protected void MinDistanceSetClientRpc(NetworkObjectReference target, float distance)
    {
        WorldObject wo = ((GameObject)target).GetComponent<WorldObject>();
        foreach (AudioSource audioSource in wo.GetComponents<AudioSource>().ToList())
        {
            // Set independently of the maximum distance; nothing here keeps the minimum below the
            // maximum.
            audioSource.minDistance = distance;
        }
    }

    [Rpc(SendTo.Server, InvokePermission = RpcInvokePermission.Everyone)]
    protected void SetTargetMinDistanceServerRpc(NetworkObjectReference target, float distance)
    {
        WorldObject wo = ((GameObject)target).GetComponent<WorldObject>();
        wo.audioMinDistance.Value = distance;
        MinDistanceSetClientRpc(target, distance);
    }

    public void SetTargetMinDistance(float distance)
    {
        if (this.editMode != EditMode.Editing)
        {
            return; // ignore if in wrong mode.
        }
        if (this.target == null)
        {
            return; // nothing selected.
        }
        if (!ClientServices.Get().AccessControl().CanEditWorldObject(target.GetComponent<WorldObject>()))
        {
            ClientServices.Get().Notifications().Error("You do not have permission to edit " + target.GetComponent<WorldObject>().objectName.Value);
            return;
        }
        this.SetTargetMinDistanceServerRpc(this.target, distance);
    }

    [ClientRpc]
    protected void MaxDistanceSetClientRpc(NetworkObjectReference target, float distance)
    {
        WorldObject wo = ((GameObject)target).GetComponent<WorldObject>();
        foreach (AudioSource audioSource in wo.GetComponents<AudioSource>().ToList())
        {
            audioSource.maxDistance = distance;
        }
    }

    [Rpc(SendTo.Server, InvokePermission = RpcInvokePermission.Everyone)]
    protected void SetTargetMaxDistanceServerRpc(NetworkObjectReference target, float distance)
    {
        WorldObject wo = ((GameObject)target).GetComponent<WorldObject>();
        wo.audioMaxDistance.Value = distance;
        MaxDistanceSetClientRpc(target, distance);
    }

    public void SetTargetMaxDistance(float distance)
    {
        if (this.editMode != EditMode.Editing)
        {
            return; // ignore if in wrong mode.
        }
        if (this.target == null)
        {
            return; // nothing selected.
        }
        if (!ClientServices.Get().AccessControl().CanEditWorldObject(target.GetComponent<WorldObject>()))
        {
            ClientServices.Get().Notifications().Error("You do not have permission to edit " + target.GetComponent<WorldObject>().objectName.Value);
            return;
        }
        this.SetTargetMaxDistanceServerRpc(this.target, distance);
    }

    [ClientRpc]
    protected void CollidableSetClientRpc(NetworkObjectReference target, bool collidable)
    {
        WorldObject wo = ((GameObject)target).GetComponent<WorldObject>();
        // Colliders on the UI layer are left alone, so interface elements under the content stay
        // clickable whatever the setting.
        Collider[] colliders = wo.content.GetComponentsInChildren<Collider>();
        foreach (Collider collider in colliders)
        {
            if (collider.gameObject.layer != UI.LAYER_UI)
            {
                collider.enabled = collidable;
            }
        }
        Transform handle = wo.handle?.transform;
        if (handle != null)
        {
            Collider[] handleColliders = handle.GetComponentsInChildren<Collider>();
            foreach (Collider handleCollider in handleColliders)
            {
                // The handle's colliders take the opposite state. With collidable true, content
                // colliders are on and handle colliders are off; with false, the reverse.
                handleCollider.enabled = !collidable;  // Invert.
            }
        }
    }

    [Rpc(SendTo.Server, InvokePermission = RpcInvokePermission.Everyone)]
    protected void SetTargetCollidableServerRpc(NetworkObjectReference target, bool collidable)
    {
        WorldObject wo = ((GameObject)target).GetComponent<WorldObject>();
        wo.collidable.Value = collidable;
        CollidableSetClientRpc(target, collidable);
    }

    public void SetTargetCollidable(bool collidable)
    {
        if (this.editMode != EditMode.Editing)
        {
            return; // ignore if in wrong mode.
        }
        if (this.target == null)
        {
            return; // nothing selected.
        }
        if (!ClientServices.Get().AccessControl().CanEditWorldObject(target.GetComponent<WorldObject>()))
        {
            ClientServices.Get().Notifications().Error("You do not have permission to edit " + target.GetComponent<WorldObject>().objectName.Value);
            return;
        }
        this.SetTargetCollidableServerRpc(this.target, collidable);
    }

    [ClientRpc]
    protected void ColliderPolicySetClientRpc(NetworkObjectReference target, int colliderPolicy)
    {
        GameObject networkObject = (GameObject)target;
        // The policy travels as an int and is cast back to the enum. It uses this client's current
        // collidable value when rebuilding colliders.
        Colliderator.Colliderify(networkObject, (Colliderator.ColliderPolicy)colliderPolicy, networkObject.GetComponent<WorldObject>().collidable.Value);
    }

    [Rpc(SendTo.Server, InvokePermission = RpcInvokePermission.Everyone)]
    protected void SetTargetColliderPolicyServerRpc(NetworkObjectReference target, int colliderPolicy)
    {
        WorldObject wo = ((GameObject)target).GetComponent<WorldObject>();
        wo.colliderPolicy.Value = colliderPolicy;
        ColliderPolicySetClientRpc(target, colliderPolicy);
    }

    public void SetTargetColliderPolicy(int colliderPolicy)
    {
        if (this.editMode != EditMode.Editing)
        {
            return; // ignore if in wrong mode.
        }
        if (this.target == null)
        {
            return; // nothing selected.
        }
        if (!ClientServices.Get().AccessControl().CanEditWorldObject(target.GetComponent<WorldObject>()))
        {
            ClientServices.Get().Notifications().Error("You do not have permission to edit " + target.GetComponent<WorldObject>().objectName.Value);
            return;
        }
        this.SetTargetColliderPolicyServerRpc(this.target, colliderPolicy);
    }

    [ClientRpc]
    protected void TextSetClientRpc(NetworkObjectReference target, string text)
    {
        GameObject networkObject = (GameObject)target;
        TMP_Text textControl = networkObject.GetComponent<WorldObject>().content.GetComponentInChildren<TMP_Text>();
        // Updates the first TMP_Text found under the content. The character count is passed on, so
        // "Hello" gives 5.
        textControl.text = text;
        networkObject.GetComponent<WorldObject>().objectText.Value = text; // So NetworkList can keep track
        NumberTextBounds.UpdateScale(text.Length);
    }

    [Rpc(SendTo.Server, InvokePermission = RpcInvokePermission.Everyone)]
    protected void SetTargetTextServerRpc(NetworkObjectReference target, string text)
    {
        // Note: implies server authority
        WorldObject wo = ((GameObject)target).GetComponent<WorldObject>();
        // Note: NetworkVariables seem to be sent to clients at a very conservative or up-sampled rate.
        wo.objectText.Value = text;
        TextSetClientRpc(target, text);
    }

    public void SetTargetText(string text)
    {
        if (this.editMode != EditMode.Editing)
        {
            return; // ignore if in wrong mode.
        }
        if (this.target == null)
        {
            return; // nothing selected.
        }
        if (!ClientServices.Get().AccessControl().CanEditWorldObject(target.GetComponent<WorldObject>()))
        {
            ClientServices.Get().Notifications().Error("You do not have permission to edit " + target.GetComponent<WorldObject>().objectName.Value);
            return;
        }
        this.SetTargetTextServerRpc(this.target, text);
    }

    [ClientRpc]
    protected void LockedSetClientRpc(NetworkObjectReference target, bool locked)
    {
        WorldObject wo = ((GameObject)target).GetComponent<WorldObject>();

        // Reqyuest change to collider, if needed.
        Colliderator.ColliderPolicy colliderPolicy = (Colliderator.ColliderPolicy)wo.colliderPolicy.Value;
        // Under the BoundingBoxes policy, colliders are rebuilt whenever the lock changes; other
        // policies need no change here.
        if (colliderPolicy == Colliderator.ColliderPolicy.BoundingBoxes)
        {
            Colliderator.Colliderify(wo.gameObject, colliderPolicy, wo.collidable.Value);
        }
    }

    [Rpc(SendTo.Server, InvokePermission = RpcInvokePermission.Everyone)]
    protected void SetTargetLockedServerRpc(NetworkObjectReference target, bool locked)
    {
        WorldObject wo = ((GameObject)target).GetComponent<WorldObject>();
        wo.locked.Value = locked;
        LockedSetClientRpc(target, locked);
    }

    public void SetTargetLocked(bool locked)
    {
        if (this.editMode != EditMode.Editing)
        {
            return; // ignore if in wrong mode.
        }
        if (this.target == null)
        {
            return; // nothing selected.
        }
        if (!ClientServices.Get().AccessControl().CanEditWorldObject(target.GetComponent<WorldObject>()))
        {
            ClientServices.Get().Notifications().Error("You do not have permission to edit " + target.GetComponent<WorldObject>().objectName.Value);
            return;
        }
        this.SetTargetLockedServerRpc(this.target, locked);
    }

    [ClientRpc]
    protected void InvisibleSetClientRpc(NetworkObjectReference target, bool invisible)
    {
        GameObject networkObject = (GameObject)target;
        GameObject content = networkObject.GetComponent<WorldObject>().content;
        // Includes renderers on every child of the content, while colliders stay as they are, so
        // an invisible object can still be hit.
        foreach (Renderer renderer in content.GetComponentsInChildren<Renderer>())
        {
            renderer.enabled = !invisible;
        }
    }

    [Rpc(SendTo.Server, InvokePermission = RpcInvokePermission.Everyone)]
    protected void SetTargetInvisibleServerRpc(NetworkObjectReference target, bool invisible)
    {
        GameObject networkObject = (GameObject)target;
        networkObject.GetComponent<WorldObject>().invisible.Value = invisible;
        InvisibleSetClientRpc(target, invisible);
    }

    public void SetTargetInvisible(bool invisible)
    {
        if (this.editMode != EditMode.Editing)
        {
            return; // ignore if in wrong mode.
        }
        if (this.target == null)
        {
            return; // nothing selected.
        }
        if (!ClientServices.Get().AccessControl().CanEditWorldObject(target.GetComponent<WorldObject>()))
        {
            ClientServices.Get().Notifications().Error("You do not have permission to edit " + target.GetComponent<WorldObject>().objectName.Value);
            return;
        }
        this.SetTargetInvisibleServerRpc(this.target, invisible);
    }

    [Rpc(SendTo.Server, InvokePermission = RpcInvokePermission.Everyone)]
    protected void SetTargetContentOnInteractionServerRpc(NetworkObjectReference target, bool v)
    {
        GameObject networkObject = (GameObject)target;
        // The server writes the variable and then broadcasts. The ClientRpc below writes the same
        // value on each client.
        networkObject.GetComponent<WorldObject>().contentOnInteraction.Value = v;
        ContentOnInteractionSetClientRpc(target, v);
    }

    [ClientRpc]
    protected void ContentOnInteractionSetClientRpc(NetworkObjectReference target, bool v)
    {
        GameObject networkObject = (GameObject)target;
        networkObject.GetComponent<WorldObject>().contentOnInteraction.Value = v;
    }

    public void SetTargetContentOnInteraction(bool v)
    {
        if (this.editMode != EditMode.Editing)
        {
            return; // ignore if in wrong mode.
        }
        if (this.target == null)
        {
            return; // nothing selected.
        }
        if (!ClientServices.Get().AccessControl().CanEditWorldObject(target.GetComponent<WorldObject>()))
        {
            ClientServices.Get().Notifications().Error("You do not have permission to edit " + target.GetComponent<WorldObject>().objectName.Value);
            return;
        }
        this.SetTargetContentOnInteractionServerRpc(this.target, v);
    }

    [Rpc(SendTo.Server, InvokePermission = RpcInvokePermission.Everyone)]
    protected void SetTargetContentOnProximityServerRpc(NetworkObjectReference target, bool v)
    {
        GameObject networkObject = (GameObject)target;
        // Same server-then-broadcast pattern as contentOnInteraction.
        networkObject.GetComponent<WorldObject>().contentOnProximity.Value = v;
        ContentOnProximitySetClientRpc(target, v);
    }

    [ClientRpc]
    protected void ContentOnProximitySetClientRpc(NetworkObjectReference target, bool v)
    {
        GameObject networkObject = (GameObject)target;
        networkObject.GetComponent<WorldObject>().contentOnProximity.Value = v;
    }

    public void SetTargetContentOnProximity(bool v)
    {
        if (this.editMode != EditMode.Editing)
        {
            return; // ignore if in wrong mode.
        }
        if (this.target == null)
        {
            return; // nothing selected.
        }
        if (!ClientServices.Get().AccessControl().CanEditWorldObject(target.GetComponent<WorldObject>()))
        {
            ClientServices.Get().Notifications().Error("You do not have permission to edit " + target.GetComponent<WorldObject>().objectName.Value);
            return;
        }
        this.SetTargetContentOnProximityServerRpc(this.target, v);
    }

    [Rpc(SendTo.Server, InvokePermission = RpcInvokePermission.Everyone)]
    protected void SetTargetContentOnProximityDistanceServerRpc(NetworkObjectReference target, float v)
    {
        GameObject networkObject = (GameObject)target;
        // A float distance stored without range checks, written on the server and then again by
        // each client.
        networkObject.GetComponent<WorldObject>().contentOnProximityDistance.Value = v;
        ContentOnProximityDistanceSetClientRpc(target, v);
    }

    [ClientRpc]
    protected void ContentOnProximityDistanceSetClientRpc(NetworkObjectReference target, float v)
    {
        GameObject networkObject = (GameObject)target;
        networkObject.GetComponent<WorldObject>().contentOnProximityDistance.Value = v;
    }

    public void SetTargetContentOnProximityDistance(float v)
    {
        if (this.editMode != EditMode.Editing)
        {
            return; // ignore if in wrong mode.
        }
        if (this.target == null)
        {
            return; // nothing selected.
        }
        if (!ClientServices.Get().AccessControl().CanEditWorldObject(target.GetComponent<WorldObject>()))
        {
            ClientServices.Get().Notifications().Error("You do not have permission to edit " + target.GetComponent<WorldObject>().objectName.Value);
            return;
        }
        this.SetTargetContentOnProximityDistanceServerRpc(this.target, v);
    }

    [Rpc(SendTo.Server, InvokePermission = RpcInvokePermission.Everyone)]
    protected void SetTargetAudioOnInteractionServerRpc(NetworkObjectReference target, bool v)
    {
        GameObject networkObject = (GameObject)target;
        // Same write-and-broadcast pattern as the content flags, applied to audio triggering.
        networkObject.GetComponent<WorldObject>().audioOnInteraction.Value = v;
        AudioOnInteractionSetClientRpc(target, v);
    }

    [ClientRpc]
    protected void AudioOnInteractionSetClientRpc(NetworkObjectReference target, bool v)
    {
        GameObject networkObject = (GameObject)target;
        networkObject.GetComponent<WorldObject>().audioOnInteraction.Value = v;
    }

    public void SetTargetAudioOnInteraction(bool v)
    {
        if (this.editMode != EditMode.Editing)
        {
            return; // ignore if in wrong mode.
        }
        if (this.target == null)
        {
            return; // nothing selected.
        }
        if (!ClientServices.Get().AccessControl().CanEditWorldObject(target.GetComponent<WorldObject>()))
        {
            ClientServices.Get().Notifications().Error("You do not have permission to edit " + target.GetComponent<WorldObject>().objectName.Value);
            return;
        }
        this.SetTargetAudioOnInteractionServerRpc(this.target, v);
    }

    [Rpc(SendTo.Server, InvokePermission = RpcInvokePermission.Everyone)]
    protected void SetTargetAudioOnProximityServerRpc(NetworkObjectReference target, bool v)
    {
        GameObject networkObject = (GameObject)target;
        networkObject.GetComponent<WorldObject>().audioOnProximity.Value = v;
        AudioOnProximitySetClientRpc(target, v);
    }

    [ClientRpc]
    protected void AudioOnProximitySetClientRpc(NetworkObjectReference target, bool v)
    {
        GameObject networkObject = (GameObject)target;
        networkObject.GetComponent<WorldObject>().audioOnProximity.Value = v;
    }

    public void SetTargetAudioOnProximity(bool v)
    {
        if (this.editMode != EditMode.Editing)
        {
            return; // ignore if in wrong mode.
        }
        if (this.target == null)
        {
            return; // nothing selected.
        }
        if (!ClientServices.Get().AccessControl().CanEditWorldObject(target.GetComponent<WorldObject>()))
        {
            ClientServices.Get().Notifications().Error("You do not have permission to edit " + target.GetComponent<WorldObject>().objectName.Value);
            return;
        }
        this.SetTargetAudioOnProximityServerRpc(this.target, v);
    }

    [Rpc(SendTo.Server, InvokePermission = RpcInvokePermission.Everyone)]
    protected void SetTargetAudioOnProximityDistanceServerRpc(NetworkObjectReference target, float v)
    {
        GameObject networkObject = (GameObject)target;
        // Stored without validation, like the content proximity distance.
        networkObject.GetComponent<WorldObject>().audioOnProximityDistance.Value = v;
        AudioOnProximityDistanceSetClientRpc(target, v);
    }

    [ClientRpc]
    protected void AudioOnProximityDistanceSetClientRpc(NetworkObjectReference target, float v)
    {
        GameObject networkObject = (GameObject)target;
        networkObject.GetComponent<WorldObject>().audioOnProximityDistance.Value = v;
    }

    public void SetTargetAudioOnProximityDistance(float v)
    {
        if (this.editMode != EditMode.Editing)
        {
            return; // ignore if in wrong mode.
        }
        if (this.target == null)
        {
            return; // nothing selected.
        }
        if (!ClientServices.Get().AccessControl().CanEditWorldObject(target.GetComponent<WorldObject>()))
        {
            ClientServices.Get().Notifications().Error("You do not have permission to edit " + target.GetComponent<WorldObject>().objectName.Value);
            return;
        }
        this.SetTargetAudioOnProximityDistanceServerRpc(this.target, v);
    }

    /// <summary>
    /// Both branches go through SetTarget, so a selection made outside edit mode is ignored.
    /// </summary>
    public void OnObjectSelected(WorldObject target)
    {
        if (target != null)
        {
            Debug.Log("OBJECT_EDITOR TARGET " + target.name);
            this.SetTarget(target.gameObject);
        }
        else
        {
            Debug.Log("OBJECT_EDITOR TARGET none");
            this.SetTarget(null);
        }
    }

    [ClientRpc]
    protected void ModelObjectSpawnedClientRpc(NetworkObjectReference target)
    {
    }

    [ClientRpc]
    protected void PrimObjectSpawnedClientRpc(NetworkObjectReference target)
    {
    }

    public void OnObjectProximityZoneEntered(WorldObject o, ProximityZone zone)
    {
    }

    public void OnObjectProximityZoneExited(WorldObject o, ProximityZone zone)
    {
    }

    private readonly List<Transform> objectsInProximity = new List<Transform>();
    private Transform player = null;
}
