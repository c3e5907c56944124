/*
 * Helpers shared by the tests: writing small files under one temp folder and returning their file
 * URIs, building a scene in creating and editing modes, spawning and selecting a red cube, and
 * capturing error text. Selected calls Prim, which spawns an object and then looks it up by name.
 * Test parallelization is turned off for the assembly, because Errors swaps the process-wide
 * Console.Error and the files are rewritten at fixed paths.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The start's scene with a signed-in user, and the tiny files that the tests load.
public static class World
{
    /// <summary>
    /// Created once per test run with a unique name; every file helper writes into it.
    /// </summary>
    private static readonly string folder = Directory.CreateTempSubdirectory("multiverse-tests").FullName;

    public const string PNG = "iVBORw0KGgoAAAANSUhEUgAAAAIAAAADCAIAAAA2iEnWAAAAEElEQVR4nGP4z8AARAwoFABE0AX7pM/egAAAAABJRU5ErkJggg==";
    public const string WAV = "UklGRjQAAABXQVZFZm10IBAAAAABAAEAQB8AAIA+AAACABAAZGF0YRAAAAAAEAAQABAAEAAQABAAEAAQ";
    public const string GLTF = "{\"asset\":{\"version\":\"2.0\"},\"scene\":0,\"scenes\":[{\"nodes\":[0]}],\"nodes\":[{\"name\":\"Tri\",\"mesh\":0}],"
        + "\"meshes\":[{\"name\":\"TriMesh\",\"primitives\":[{\"attributes\":{\"POSITION\":0}}]}],\"buffers\":[{\"byteLength\":36,"
        + "\"uri\":\"data:application/octet-stream;base64,AAAAAAAAAAAAAAAAAACAPwAAAAAAAAAAAAAAAAAAgD8AAAAA\"}],\"bufferViews\":[{\"buffer\":0,\"byteLength\":36}],"
        + "\"accessors\":[{\"bufferView\":0,\"componentType\":5126,\"count\":3,\"type\":\"VEC3\",\"min\":[0,0,0],\"max\":[1,1,0]}]}";

    /// <summary>
    /// Overwrites any file of that name and returns an absolute file URI, so repeated calls with
    /// the same name give the same URI.
    /// </summary>
    public static string File(string name, byte[] data)
    {
        string path = Path.Combine(folder, name);
        System.IO.File.WriteAllBytes(path, data);
        return new Uri(path).AbsoluteUri;
    }

    public static string Png() => File("red.png", Convert.FromBase64String(PNG));

    public static string Wav() => File("beep.wav", Convert.FromBase64String(WAV));

    /// <summary>
    /// Defaults to the Editor role and turns both modes on, since spawning needs creating mode.
    /// </summary>
    public static Scene Editor(string email = "alice@example.com", AccessControl.Role role = AccessControl.Role.Editor)
    {
        Scene scene = new Scene(email, role, null);
        scene.Step(() => scene.editor.SetCreating(true));
        scene.Step(() => scene.editor.SetEditing(true));
        return scene;
    }

    public static WorldObject Prim(Scene scene, string name, string texture = null, string audio = null)
    {
        // Each prim is a unit red cube placed 3 units along z with the text "text"; texture and
        // audio are optional URLs that stay null when absent.
        scene.Step(() => scene.editor.SpawnPrim(PrimitiveType.Cube, name, "text", Color.red, texture, new Vector3(0, 0, 3), Quaternion.identity, Vector3.one, null, null, audio, null, null));
        return scene.Find(name);
    }

    public static WorldObject Selected(Scene scene, string name, string texture = null, string audio = null)
    {
        WorldObject worldObject = Prim(scene, name, texture, audio);
        // A click command naming the object makes it the edit target.
        scene.Step(() => Program.Run(scene, "click " + name));
        return worldObject;
    }

    // What the user is told of errors while the action runs.
    public static string Errors(Action action)
    {
        // The original writer is restored in finally, so a throwing action does not leave later
        // output captured, and its exception still propagates.
        TextWriter console = Console.Error;
        StringWriter errors = new StringWriter();
        Console.SetError(errors);
        try
        {
            action();
        }
        finally
        {
            Console.SetError(console);
        }
        return errors.ToString();
    }
}
