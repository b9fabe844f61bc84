// Stand-in for Quick Outline (the global Outline component that draws a coloured outline around a mesh).
// Nothing is drawn; it keeps its colour, width and mode, and is switched on and off with `enabled`.
using UnityEngine;

[DisallowMultipleComponent]
public class Outline : MonoBehaviour
{
    public enum Mode { OutlineAll, OutlineVisible, OutlineHidden, OutlineAndSilhouette, SilhouetteOnly }

    [SerializeField] Mode outlineMode;
    [SerializeField] Color outlineColor = Color.white;
    [SerializeField, Range(0f, 10f)] float outlineWidth = 2f;
    [SerializeField] bool precomputeOutline;

    public Mode OutlineMode { get => outlineMode; set => outlineMode = value; }
    public Color OutlineColor { get => outlineColor; set => outlineColor = value; }
    public float OutlineWidth { get => outlineWidth; set => outlineWidth = value; }
}
