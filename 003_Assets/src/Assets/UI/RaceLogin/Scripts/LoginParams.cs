/*
 * Login request body, serialized to JSON, where type is 3 for VR clients and 2 otherwise.
 */
using UnityEngine;
using LitJson;

[System.Serializable]
public class LoginParams
{
    public string username;
    public string groupName;
    public string unitName;
    public int type;
}
