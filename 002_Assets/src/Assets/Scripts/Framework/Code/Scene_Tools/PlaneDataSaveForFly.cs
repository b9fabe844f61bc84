/*
 * Writes the current plane to fixed files under the streaming assets folder: JSON text, up to four
 * PNG colour textures and a thumbnail. Each call overwrites whatever file is already at its path.
 * The methods share no state and may be called in any order.
 */
using System.IO;
using UnityEngine;

public class PlaneDataSaveForFly
{
    public static void SaveToCurrentAircraft(string content)
    {
        File.WriteAllText(Application.streamingAssetsPath + "/currentAircraft.json", content);
    }

    public static void SaveToAircraftTexture(byte[] pngData01, byte[] pngData02, byte[] pngData03, byte[] pngData04)
    {
        Debug.Log("SaveToAircraftTexture:" + (pngData01 != null ? pngData01.Length : 0));
        // Null arrays and arrays of 1024 bytes or fewer are skipped, so a 900-byte payload writes
        // nothing and the previous colorNN.png stays in place. The AircraftTexture folder must
        // already exist, since WriteAllBytes does not create directories.
        if(pngData01 != null && pngData01.Length > 1024)
        {
            File.WriteAllBytes(Application.streamingAssetsPath + "/AircraftTexture/color01.png", pngData01);
        }
        if(pngData02 != null && pngData02.Length > 1024)
        {
            File.WriteAllBytes(Application.streamingAssetsPath + "/AircraftTexture/color02.png", pngData02);
        }
        if(pngData03 != null && pngData03.Length > 1024)
        {
            File.WriteAllBytes(Application.streamingAssetsPath + "/AircraftTexture/color03.png", pngData03);
        }
        if(pngData04 != null && pngData04.Length > 1024)
        {
            File.WriteAllBytes(Application.streamingAssetsPath + "/AircraftTexture/color04.png", pngData04);
        }
    }

    /// <summary>
    /// 保存编辑器后的缩略图
    /// </summary>
    /// <param name="pngData"></param>
    public static void SaveThumb(byte[] pngData)
    {
        File.WriteAllBytes(Application.streamingAssetsPath + "/Screenshot.png", pngData);
    }
}
