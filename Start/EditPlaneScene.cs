// Set-up of the plane editor EditPlane.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static void EditPlane()
    {
        AiPanels();
    }
}
