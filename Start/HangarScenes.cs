// Set-ups of the cloud hangar MyHanger, the local hangar MyLocalHanger and the wind-tunnel menu PlaneTestMenu.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static void MyHanger()
    {
    }
    static void MyLocalHanger()
    {
    }
    static void PlaneTestMenu()
    {
    }
}
