/*
 * Serializable record of one hangar slot: plane data, selection, thumbnail and textures.
 */
using UnityEngine;
[System.Serializable]
public class HangerData
{
  public   int slot;
    public int id;
    public bool isSelected = false;
    public string thumbnailPath;
    public PlaneData planedata;
    public string localTextureFolder;
}
