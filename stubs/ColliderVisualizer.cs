// Stand-in for the ColliderVisualizer asset (ColliderVisualizer): draws the collider of its GameObject.
using UnityEngine;

namespace ColliderVisualizer
{
    public class ColliderVisualizer : MonoBehaviour
    {
        public Shader coloredShader;
        public Color WireColor;
        public Collider collider { get; private set; }

        public void Initialize()
        {
            collider = GetComponent<Collider>();
        }
    }
}
