// Stand-in for the glTFast package (GLTFast): loads a .gltf or .glb file through SharpGLTF into child GameObjects.
using System;
using System.Threading.Tasks;
using SharpGLTF.Schema2;
using UnityEngine;

namespace GLTFast
{
    public enum ComponentType
    {
        Animation = 2
    }

    public class InstantiationSettings
    {
        public ComponentType Mask;
    }

    public class GltfBoundsAsset : MonoBehaviour
    {
        public bool LoadOnStartup = true;
        public bool CreateBoxCollider = true;
        public InstantiationSettings InstantiationSettings;

        public async Task<bool> Load(string url)
        {
            ModelRoot model = await Task.Run(() => ModelRoot.Load(new Uri(url).LocalPath));
            foreach (Node node in model.LogicalNodes)
            {
                if (node.Mesh != null)
                {
                    GameObject child = new GameObject(node.Name ?? node.Mesh.Name);
                    child.transform.parent = transform;
                    // The meshes stay empty and get no material here, whereas glTFast fills them
                    // with the file's geometry and materials.
                    child.AddComponent<MeshFilter>().mesh = new UnityEngine.Mesh { name = node.Mesh.Name };
                    child.AddComponent<MeshRenderer>();
                }
            }
            return true;
        }
    }
}
