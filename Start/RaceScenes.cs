// Set-ups of the 2D races: StartMenu2D, SelectMenu2D, the race maps and the score screens.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static void StartMenu2D()
    {
    }
    static void SelectMenu2D()
    {
    }
}
