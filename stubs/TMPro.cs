// Stand-in for TextMesh Pro (TMPro): a text label component.
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : MonoBehaviour
    {
        public string text;
    }
}
