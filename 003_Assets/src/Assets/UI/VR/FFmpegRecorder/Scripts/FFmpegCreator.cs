/*
 * At start, creates an FFRecorder object if no GameObject named "FFRecorder" exists, and keeps it
 * across scene loads. The recorder is set to 30 fps, automatic resolution, a 1500k bitrate, GDI
 * screen grab and StreamingAssets output.
 */
using UnityEngine;


public class FFmpegCreator : MonoBehaviour
{
    void Start()
    {
        if (GameObject.Find("FFRecorder") == null)
        {
            GameObject go = new GameObject("FFRecorder");
            FFRecorder ffRecorder = go.AddComponent<FFRecorder>();
            ffRecorder.framerate = FFRecorder.Framerate._30;
            ffRecorder.resolution = FFRecorder.Resolution._Auto;
            ffRecorder.bitrate = FFRecorder.Bitrate._1500k;
            ffRecorder.recordType = FFRecorder.RecordType.GDIGRAB;
            ffRecorder.outputPath = FFRecorder.OutputPath.StreamingAsset;
            DontDestroyOnLoad(go);
        }
    }

    void Update() { }
}
