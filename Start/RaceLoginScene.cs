// Set-up of the race edition's start RaceLogin.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static void RaceLogin()
    {
    }
}
