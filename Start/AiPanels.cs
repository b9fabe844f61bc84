// The AI assistant's small and big chat panels, held by the scenes that open them (MainPage, EditPlane).
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static void AiPanels()
    {
    }
}
