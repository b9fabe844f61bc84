/*
 * Holds the unit name that is serialized as JSON for the race group lookup request.
 */
using UnityEngine;
using LitJson;

[System.Serializable]
public class GetRaceGroupParas
{
    public string unitName;
}
