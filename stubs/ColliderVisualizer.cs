// Stand-in for the ColliderVisualizer asset (ColliderVisualizer): draws the collider of its GameObject.
using UnityEngine;

namespace ColliderVisualizer
{
    public class ColliderVisualizer : MonoBehaviour
    {
        public Shader coloredShader;
        public Color WireColor;
        // Draws nothing: no renderer runs here.
        public void Initialize()
        {
        }
    }
}
