/*
 * Attaches an integer ID to a game object for lookup.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Networking;
using Newtonsoft.Json;

public class ItemID : MonoBehaviour
{
    public int ID;
}
