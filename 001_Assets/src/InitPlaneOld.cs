/*
 * Serializes airInfo to JSON and writes it to a new timestamped file under the streaming-assets
 * AircraftInfo folder.
 */
using System;
using System.IO;
using UnityEngine;
using DG.Tweening;
using Newtonsoft.Json;
using TMPro;
using UnityEngine.Networking;
using LitJson;
using UnityEngine.UI;
public partial class InitPlaneOld : MonoBehaviour
{
	public void DataToJson()
	{
		// File.WriteAllText throws if the folder is missing.
		if (!Directory.Exists(Application.streamingAssetsPath + "/AircraftInfo"))
		{
			Directory.CreateDirectory(Application.streamingAssetsPath + "/AircraftInfo");
		}

		var json = Newtonsoft.Json.JsonConvert.SerializeObject(airInfo, new UnityTypeConverter());

		// Saves within the same second share a name and overwrite one another.
		File.WriteAllText(Application.streamingAssetsPath + "/AircraftInfo/AircraftInfo" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".txt", json);

		if (NetworkManager.isManageMode || StaticHolder.projectEnum == ProjectEnum.准入)
		{
			SavePlaneDataToStreamingAssets();
		}
	}

}
