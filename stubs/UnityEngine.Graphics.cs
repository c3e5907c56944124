// Stand-in for the Unity engine's graphics (UnityEngine): shaders, materials, renderers, meshes and textures; images decode through StbImageSharp.
using System;
using System.Collections.Generic;
using System.IO;
using StbImageSharp;

namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>
        /// In this stub any name gives a new shader, unlike Unity, which returns null for a shader
        /// it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        private readonly Dictionary<string, float> values = new Dictionary<string, float>();
        private readonly Dictionary<string, string> tags = new Dictionary<string, string>();
        private readonly HashSet<string> keywords = new HashSet<string>();

        public Color color = Color.white;
        public int renderQueue = -1;

        public Material(Shader shader)
        {
            name = shader.name;
        }

        public Texture mainTexture
        {
            get => GetTexture("_MainTex");
            set => SetTexture("_MainTex", value);
        }

        public void SetTexture(string name, Texture value) => textures[name] = value;

        public Texture GetTexture(string name) => textures.GetValueOrDefault(name);

        public void SetOverrideTag(string tag, string value) => tags[tag] = value;

        public void SetFloat(string name, float value) => values[name] = value;

        public void SetInt(string name, int value) => values[name] = value;

        public void EnableKeyword(string keyword) => keywords.Add(keyword);

        public void DisableKeyword(string keyword) => keywords.Remove(keyword);
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] materials = new Material[0];

        public Material material
        {
            get => materials.Length > 0 ? materials[0] : null;
            set => materials = new[] { value };
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Mesh : Object
    {
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public static class Resources
    {
        public static T GetBuiltinResource<T>(string path) where T : Object, new()
        {
            return new T { name = Path.GetFileNameWithoutExtension(path) };
        }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        // The engine's ImageConversion.LoadImage: PNG or JPEG data gives the texture its size.
        public bool LoadImage(byte[] data)
        {
            try
            {
                // Only the size is kept here and the decoded pixels are dropped, whereas Unity's
                // LoadImage fills the texture with them.
                ImageResult image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
                width = image.Width;
                height = image.Height;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
