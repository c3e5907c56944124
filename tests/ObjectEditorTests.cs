/*
 * Drives the object editor through scene steps and checks what each action leaves on the spawned
 * objects: modes and permissions, spawning prims and glTF models, selection and its visual aids,
 * handle modes, moves, deletion, material, audio, colliders, text, visibility, proximity zones and
 * listeners. Most tests start from World.Editor, which turns on creating and editing, and from
 * World.Selected, which spawns a cube and clicks it so it becomes the edit target. Input such as
 * clicks, keys, drags and walks is fed as text commands to Program.Run. Errors shown to the user
 * are read by capturing the standard error stream with World.Errors.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ColliderVisualizer;
using RuntimeHandle;
using TMPro;
using Unity.Netcode;
using Unity.Netcode.Components;
using UnityEngine;
using Xunit;

public class ObjectEditorTests
{
    /// <summary>
    /// Records each callback as a string so tests can compare the order and content of
    /// notifications; a null object prints as empty text, so selecting box from nothing records
    /// "box from " and clearing it records " from box".
    /// </summary>
    private class Listener : EditTargetListener, WorldObjectListener
    {
        public readonly List<string> calls = new List<string>();

        public void OnEditTargetChanged(GameObject newTarget, GameObject oldTarget) => calls.Add($"{newTarget?.name} from {oldTarget?.name}");

        public void OnWorldObjectChanged(WorldObject worldObject) => calls.Add(worldObject.name);
    }

    [Fact]
    public void ModesToggleAndAVisitorIsRefused()
    {
        Scene scene = new Scene("alice@example.com", AccessControl.Role.Creator, null);
        // The two modes toggle independently, and a second toggle returns creating to Idle.
        scene.Step(() => scene.editor.ToggleCreating());
        scene.Step(() => scene.editor.ToggleEditing());
        Assert.Equal(ObjectEditor.CreateMode.Creating, scene.editor.GetCreateMode());
        Assert.Equal(ObjectEditor.EditMode.Editing, scene.editor.GetEditMode());
        scene.Step(() => scene.editor.ToggleCreating());
        Assert.Equal(ObjectEditor.CreateMode.Idle, scene.editor.GetCreateMode());

        // A visitor with no signed-in address: each toggle is refused with a message on the error
        // stream, and the mode stays Idle.
        Scene visitor = new Scene(null, AccessControl.Role.Visitor, null);
        string errors = World.Errors(() => visitor.Step(() => visitor.editor.ToggleCreating()));
        Assert.Contains("You do not have permission to create content", errors);
        Assert.Equal(ObjectEditor.CreateMode.Idle, visitor.editor.GetCreateMode());
        Assert.Contains("permission to edit this world", World.Errors(() => visitor.Step(() => visitor.editor.ToggleEditing())));
        Assert.Equal(ObjectEditor.EditMode.Idle, visitor.editor.GetEditMode());
    }

    [Fact]
    public void SpawnedPrimIsInTheWorldWithItsLooks()
    {
        Scene scene = new Scene("alice@example.com", AccessControl.Role.Creator, null);
        // Spawned before creating mode is on, so the world is expected to stay empty.
        World.Prim(scene, "early");
        Assert.Empty(scene.worldManager.GetObjects());

        scene.Step(() => scene.editor.SetCreating(true));
        // With a texture given, the prim keeps red as its colour and takes the image as its main
        // texture; the test expects a height of 3 from the bundled PNG.
        PrimObject prim = (PrimObject)World.Prim(scene, "box", World.Png());
        // The creator is recorded from the signed-in user.
        Assert.Equal("alice@example.com", prim.creator.Value.ToString());
        Assert.Equal("box", prim.name);
        Assert.Equal("Cube", prim.content.GetComponent<MeshFilter>().mesh.name);
        Material material = prim.content.GetComponent<MeshRenderer>().material;
        Assert.Equal(Color.red, material.color);
        Assert.Equal(3, material.mainTexture.height);
        // The collider's ObjectInfo points back to the same WorldObject that was spawned.
        Assert.Same(prim, prim.content.GetComponent<BoxCollider>().GetComponent<ObjectInfo>().worldObject);
    }

    [Fact]
    public void SpawnedModelHasItsMeshNodesWithColliders()
    {
        Scene scene = World.Editor();
        // The glTF text is written to a temp file and loaded by its file URI; the name contains a
        // space, which AbsoluteUri percent-encodes.
        string url = World.File("tri model.gltf", System.Text.Encoding.UTF8.GetBytes(World.GLTF));
        scene.Step(() => scene.editor.SpawnModel(url, "tri", "a model"));
        WorldObject model = scene.Find("tri");
        MeshFilter node = model.content.GetComponentInChildren<MeshFilter>();
        Assert.Equal("Tri", node.name);
        Assert.Equal("TriMesh", node.mesh.name);
        Assert.NotNull(node.GetComponent<Collider>());
    }

    [Fact]
    public void ClickSelectsAndClickOnNothingClears()
    {
        Scene scene = World.Editor();
        Listener listener = new Listener();
        scene.editor.AddEditTargetListener(listener);
        // Selecting adds an outline, a collider visualizer and a transform handle aimed at the
        // object's transform.
        WorldObject box = World.Selected(scene, "box");
        Assert.NotNull(box.content.GetComponent<Outline>());
        Assert.NotNull(box.content.GetComponent<ColliderVisualizer.ColliderVisualizer>());
        Assert.Equal(box.transform, box.handle.GetComponent<RuntimeTransformHandle>().target);

        // A bare click hits nothing, which clears the target and removes all three aids.
        scene.Step(() => Program.Run(scene, "click"));
        Assert.Null(scene.editor.GetTarget());
        // Destroyed Unity objects only compare equal to null through Unity's overloaded ==, so
        // Assert.Null would not catch them.
        Assert.True(box.content.GetComponent<Outline>() == null);
        Assert.True(box.content.GetComponent<ColliderVisualizer.ColliderVisualizer>() == null);
        Assert.True(box.handle == null);
        Assert.Equal(new[] { "box from ", " from box" }, listener.calls);
    }

    [Fact]
    public void KeysSwitchTheHandleMode()
    {
        Scene scene = World.Editor();
        WorldObject box = World.Selected(scene, "box");
        RuntimeTransformHandle handle = box.handle.GetComponent<RuntimeTransformHandle>();
        // Each key command changes the type of the same handle component in place.
        scene.Step(() => Program.Run(scene, "key rotate"));
        Assert.Equal(HandleType.ROTATION, handle.type);
        scene.Step(() => Program.Run(scene, "key scale"));
        Assert.Equal(HandleType.SCALE, handle.type);
        scene.Step(() => Program.Run(scene, "key translate"));
        Assert.Equal(HandleType.POSITION, handle.type);
    }

    [Fact]
    public void MovesRelativeAndByDragUnlessLocked()
    {
        Scene scene = World.Editor();
        WorldObject box = World.Selected(scene, "box");
        // One move right and one move left with different flags are expected to leave x at 0.4;
        // the step sizes come from the editor.
        scene.Step(() => scene.editor.MoveRight(true));
        scene.Step(() => scene.editor.MoveLeft(false));
        Assert.Equal(0.4f, box.transform.localPosition.x, 5);

        // A drag sets y to 1, and the NetworkTransform is still enabled afterwards.
        scene.Step(() => Program.Run(scene, "drag 0,1,0"));
        Assert.Equal(1.0f, box.transform.localPosition.y, 5);
        Assert.True(box.GetComponent<NetworkTransform>().enabled);

        // Once the target is locked, a further move leaves x unchanged.
        scene.Step(() => scene.editor.SetTargetLocked(true));
        scene.Step(() => scene.editor.MoveRight(true));
        Assert.Equal(0.4f, box.transform.localPosition.x, 5);
    }

    [Fact]
    public void DeleteRemovesUnlessLockedOrAnotherUsers()
    {
        Scene scene = World.Editor();
        WorldObject box = World.Selected(scene, "box");
        scene.Step(() => scene.editor.SetTargetLocked(true));
        scene.Step(() => scene.editor.DeleteTarget());
        // As another client invokes the server's RPC, past the editor's own checks.
        scene.Step(() => typeof(ObjectEditor).GetMethod("DeleteTargetServerRpc", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(scene.editor, new object[] { (NetworkObjectReference)box.gameObject }));
        // Neither the editor call nor the direct RPC removed the locked box.
        Assert.Single(scene.worldManager.GetObjects());

        scene.Step(() => scene.editor.SetTargetLocked(false));
        // Signing in as another creator makes box someone else's object, so deletion is refused
        // with a message even though the box is unlocked.
        ClientServices.Get().User().SignIn("bob@example.com", null, AccessControl.Role.Creator);
        Assert.Contains("permission to delete box", World.Errors(() => scene.Step(() => scene.editor.DeleteTarget())));

        // A prim spawned by the new user can be deleted; afterwards it compares equal to null and
        // only box remains.
        WorldObject own = World.Selected(scene, "own");
        scene.Step(() => scene.editor.DeleteTarget());
        Assert.True(own == null);
        Assert.Same(box, scene.worldManager.GetObjects().Single());
    }

    [Fact]
    public void ColourAndTextureOfAPrim()
    {
        Scene scene = World.Editor();
        WorldObject box = World.Selected(scene, "box");
        Color green = new Color(0, 1, 0, 1);
        // The test expects a width of 2 and a stored URL equal to a fresh World.Png call, which
        // works because that call rewrites the same path and returns the same URI.
        scene.Step(() => scene.editor.SetTargetColor(green));
        scene.Step(() => scene.editor.SetTargetTexture(World.Png(), "", ""));
        Material material = box.content.GetComponent<MeshRenderer>().material;
        Assert.Equal(green, material.color);
        Assert.Equal(2, material.GetTexture(MaterialProvider.TEXTURE_MAIN).width);
        Assert.Equal(World.Png(), ((PrimObject)box).primTextureURL.Value.ToString());
    }

    [Fact]
    public void AudioSettingsReachTheContentsSource()
    {
        Scene scene = World.Editor();
        WorldObject box = World.Selected(scene, "box");
        AudioSource source = box.content.GetComponent<AudioSource>();
        // Autoplay is set before the URL, so the clip is expected to be playing once it loads; the
        // test expects 8 samples.
        scene.Step(() => scene.editor.SetTargetAudioAutoplay(true));
        scene.Step(() => scene.editor.SetTargetAudiosourceURL(World.Wav(), "", ""));
        Assert.Equal(8, source.clip.samples);
        Assert.True(source.isPlaying);
        Assert.Equal(World.Wav(), box.audiosourceURL.Value.ToString());
        scene.Step(() => scene.editor.SetTargetLoopPlayback(true));
        scene.Step(() => scene.editor.SetTargetVolume(0.5f));
        scene.Step(() => scene.editor.SetTargetMinDistance(2));
        scene.Step(() => scene.editor.SetTargetMaxDistance(9));
        // Loop, volume and range settings are checked together as one tuple.
        Assert.Equal((true, 0.5f, 2f, 9f), (source.loop, source.volume, source.minDistance, source.maxDistance));
        // Turning autoplay off stops the clip that is already playing.
        scene.Step(() => scene.editor.SetTargetAudioAutoplay(false));
        Assert.False(source.isPlaying);

        AudioClip clip = source.clip;
        // A PNG given as audio fails to decode; the error is reported and the previous clip is
        // kept.
        string errors = World.Errors(() => scene.Step(() => scene.editor.SetTargetAudiosourceURL(World.Png(), "", "")));
        Assert.Contains("Cannot decode audio", errors);
        Assert.Same(clip, source.clip);
    }

    [Fact]
    public void CollidableAndColliderPolicy()
    {
        Scene scene = World.Editor();
        WorldObject box = World.Selected(scene, "box");
        // The NonConvexMeshes policy replaces the box collider with a non-convex MeshCollider,
        // which is enabled and solid while the object is collidable.
        scene.Step(() => scene.editor.SetTargetColliderPolicy((int)Colliderator.ColliderPolicy.NonConvexMeshes));
        scene.Step(() => scene.editor.SetTargetCollidable(true));
        Collider collider = box.content.GetComponent<Collider>();
        Assert.False(((MeshCollider)collider).convex);
        Assert.True(collider.enabled && !collider.isTrigger);
        Assert.Null(box.content.GetComponent<BoxCollider>());

        // The same component is kept but made convex, disabled and a trigger, since Unity only
        // allows convex mesh colliders as triggers.
        scene.Step(() => scene.editor.SetTargetCollidable(false));
        Assert.True(((MeshCollider)collider).convex);
        Assert.True(!collider.enabled && collider.isTrigger);

        // The BoundingBoxes policy swaps back to a BoxCollider.
        scene.Step(() => scene.editor.SetTargetColliderPolicy((int)Colliderator.ColliderPolicy.BoundingBoxes));
        Assert.IsType<BoxCollider>(box.content.GetComponent<Collider>());
    }

    [Fact]
    public void TextSetsTheLabelAndObjectText()
    {
        Scene scene = World.Editor();
        WorldObject box = World.Selected(scene, "box");
        // Text goes both to the TMP label under the content and to the networked objectText value.
        scene.Step(() => scene.editor.SetTargetText("Hello"));
        Assert.Equal("Hello", box.content.GetComponentInChildren<TMP_Text>().text);
        Assert.Equal("Hello", box.objectText.Value.ToString());
    }

    [Fact]
    public void InvisibleHidesTheContentsRenderers()
    {
        Scene scene = World.Editor();
        WorldObject box = World.Selected(scene, "box");
        MeshRenderer renderer = box.content.GetComponent<MeshRenderer>();
        // Invisible turns the content's renderer off and back on without removing it.
        scene.Step(() => scene.editor.SetTargetInvisible(true));
        Assert.False(renderer.enabled);
        scene.Step(() => scene.editor.SetTargetInvisible(false));
        Assert.True(renderer.enabled);
    }

    [Fact]
    public void AudioOnInteractionPlaysOnClick()
    {
        Scene scene = World.Editor();
        // The cube is spawned with the WAV as its audio and does not play until it is clicked with
        // on-interaction set.
        WorldObject box = World.Selected(scene, "box", null, World.Wav());
        AudioSource source = box.content.GetComponent<AudioSource>();
        Assert.False(source.isPlaying);
        scene.Step(() => scene.editor.SetTargetAudioOnInteraction(true));
        scene.Step(() => Program.Run(scene, "click box"));
        Assert.True(source.isPlaying);
    }

    [Fact]
    public void AudioOnProximityPlaysWithinRange()
    {
        Scene scene = World.Editor();
        WorldObject box = World.Selected(scene, "box", null, World.Wav());
        AudioSource source = box.content.GetComponent<AudioSource>();
        scene.Step(() => scene.editor.SetTargetAudioOnProximity(true));
        // Two proximity zones are expected, with ranges 1 and 2 in that order.
        scene.Step(() => scene.editor.SetTargetAudioOnProximityDistance(2));
        scene.Step(() => scene.editor.SetTargetContentOnProximityDistance(1));
        Assert.Equal(new[] { 1f, 2f }, box.proximityZones.Select(zone => zone.range));

        // The first walk keeps the player out of audio range, and the second brings the player
        // within it.
        scene.Step(() => Program.Run(scene, "walk 0,0,0.5"));
        Assert.False(source.isPlaying);
        scene.Step(() => Program.Run(scene, "walk 0,0,1.5"));
        Assert.True(source.isPlaying);
    }

    [Fact]
    public void WorldObjectListenerIsToldOfAChange()
    {
        Scene scene = World.Editor();
        WorldObject box = World.Selected(scene, "box");
        Listener listener = new Listener();
        // One change to the target notifies a registered listener once, with the object's name.
        box.AddWorldObjectListener(listener);
        scene.Step(() => scene.editor.SetTargetContentOnInteraction(true));
        Assert.Equal(new[] { "box" }, listener.calls);
        Assert.True(box.contentOnInteraction.Value);
    }
}
