/*
 * Publishes the last awakened instance through a static getter, and holds two public flags this
 * class only declares.
 */
using UnityEngine;

public class Aircraft_Instance : MonoBehaviour
{
    private static Aircraft_Instance _aircraft_Instance;
    public bool isGround=false;
    public bool isWater=false;

    public static Aircraft_Instance aircraft_Instance
    {
        get { return _aircraft_Instance; }
    }
    private void Awake()
    {
        _aircraft_Instance = this;
    }


}
