/*
 * Carries the resource type string that is sent as the plan download request body.
 */
using UnityEngine;
using LitJson;

[System.Serializable]
public class DownloadParam
{
    public string type;
}
