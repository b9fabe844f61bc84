// Set-up of the test flight PlaneTestScene 3.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static void TestScene()
    {
    }
}
