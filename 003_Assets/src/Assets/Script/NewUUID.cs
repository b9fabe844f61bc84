/*
 * Serializable data record for user identity, token, phone and VR flag fields.
 */
using UnityEngine;

[System.Serializable]
public class NewUUID
{
    public string username;
    public long userId;
    public string uuid;
    public string token;
    public string phone;
    public bool isVR;
    public long id;
}
