/*
 * Builds the world editor's objects in code. The constructor signs the user in, registers the
 * world manager, and creates the player with its interaction component and camera. It then creates
 * the editor object, fills its private fields with the three input actions and two prefabs, calls
 * its Awake, and registers it as an interaction listener. Step runs one command on the loop, and
 * Find looks world objects up by name.
 */
using System;
using System.Linq;
using System.Reflection;
using TMPro;
using Unity.Netcode;
using Unity.Netcode.Components;
using UnityEngine;
using UnityEngine.InputSystem;

// What the engine's scene and prefabs would hold, built in code: the player, the object editor and the hosted world.
public class Scene
{
    public readonly UnitySynchronizationContext loop = new UnitySynchronizationContext();
    public readonly WorldManager worldManager = new WorldManager();
    public readonly InputActionReference translateAction = new InputActionReference();
    public readonly InputActionReference rotateAction = new InputActionReference();
    public readonly InputActionReference scaleAction = new InputActionReference();
    public readonly GameObject player;
    public readonly ObjectInteraction interaction;
    public readonly ObjectEditor editor;

    public Scene(string email, AccessControl.Role role, string token, Uri server = null)
    {
        ClientServices.Get().User().SignIn(email, token, role, server);
        WorldServices.SetWorldManager(worldManager);

        player = new GameObject("Player");
        interaction = player.AddComponent<ObjectInteraction>();
        GameObject camera = new GameObject("Camera");
        camera.transform.parent = player.transform;
        camera.AddComponent<Camera>();

        GameObject editorObject = new GameObject("ObjectEditor");
        editorObject.AddComponent<NetworkObject>();
        editor = editorObject.AddComponent<ObjectEditor>();
        Deserialize(editor, "translateAction", translateAction);
        Deserialize(editor, "rotateAction", rotateAction);
        Deserialize(editor, "scaleAction", scaleAction);
        Deserialize(editor, "modelObjectPrefab", Prefab<ModelObject>("ModelObject", false));
        Deserialize(editor, "primObjectPrefab", Prefab<PrimObject>("PrimObject", true));
        // AddComponent runs no Awake here, so it is called by reflection once the fields it may
        // read are set.
        typeof(ObjectEditor).GetMethod("Awake", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(editor, null);
        interaction.AddObjectInteractionListener(editor);
    }

    // Runs one step of the engine's loop to its end.
    public void Step(Action step)
    {
        loop.Run(step);
    }

    public WorldObject Find(string name)
    {
        // The name must match exactly, case included. With no match the result is null, and with
        // duplicates the first in GetObjects order wins.
        return worldManager.GetObjects().FirstOrDefault(worldObject => worldObject.name == name);
    }

    private static GameObject Prefab<T>(string name, bool primitive) where T : WorldObject
    {
        // The root holds the networking components and the WorldObject. Its Content child holds
        // the audio source and, for primitives only, the mesh filter and renderer, and the Label
        // sits under Content.
        GameObject root = new GameObject(name);
        root.AddComponent<NetworkObject>();
        root.AddComponent<NetworkTransform>();
        T worldObject = root.AddComponent<T>();

        GameObject content = new GameObject("Content");
        content.transform.parent = root.transform;
        content.AddComponent<NetworkTransform>();
        content.AddComponent<AudioSource>();
        if (primitive)
        {
            content.AddComponent<MeshFilter>();
            content.AddComponent<MeshRenderer>();
        }
        worldObject.content = content;

        GameObject label = new GameObject("Label");
        label.transform.parent = content.transform;
        label.AddComponent<TMP_Text>();
        return root;
    }

    // As the engine sets a component's serialized fields from the scene.
    private static void Deserialize(Component component, string field, object value)
    {
        // GetField on the runtime type finds a private field only when that type itself declares
        // it. An unknown name makes GetField return null, so SetValue throws.
        component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(component, value);
    }
}
