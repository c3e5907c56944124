// Stand-in for the Quick Outline asset (Outline): the outline drawn around a selected object.
using UnityEngine;

public class Outline : MonoBehaviour
{
    public enum Mode
    {
        OutlineAll
    }

    public Color OutlineColor;
    public float OutlineWidth;
    public Mode OutlineMode;
}
