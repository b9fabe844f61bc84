// Stand-in for the FFmpeg screen recorder (FFRecorder, the component that runs ffmpeg.exe to capture the screen).
// ffmpeg is not here: the component keeps its settings, and starting a recording records nothing and reports
// that ffmpeg is missing.
using System;
using System.IO;
using UnityEngine;

public class FFRecorder : MonoBehaviour
{
    public enum Framerate { _15 = 15, _24 = 24, _25 = 25, _30 = 30, _60 = 60 }
    public enum Resolution { _Auto, _720p, _1080p, _1440p, _2160p }
    public enum Bitrate { _500k, _800k, _1000k, _1500k, _2000k, _3000k, _4000k, _6000k, _8000k }
    public enum RecordType { GDIGRAB, DSHOW }
    public enum OutputPath { StreamingAsset, PersistentDataPath, Desktop, Custom }

    public Framerate framerate = Framerate._30;
    public Resolution resolution = Resolution._Auto;
    public Bitrate bitrate = Bitrate._1500k;
    public RecordType recordType = RecordType.GDIGRAB;
    public OutputPath outputPath = OutputPath.StreamingAsset;
    public string customOutputPath = "";
    public string ffmpegPath = "ffmpeg/ffmpeg.exe";

    public bool isRecording { get; private set; }
    public string lastError { get; private set; } = "";
    public event Action<string> OnRecordFailed;

    public string OutputDirectory
    {
        get
        {
            switch (outputPath)
            {
                case OutputPath.PersistentDataPath: return Application.persistentDataPath;
                case OutputPath.Desktop: return Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                case OutputPath.Custom: return customOutputPath;
                default: return Application.streamingAssetsPath;
            }
        }
    }
    public string FFmpegFullPath => Path.IsPathRooted(ffmpegPath) ? ffmpegPath : Path.Combine(Application.streamingAssetsPath, ffmpegPath);

    public bool StartRecord() => StartRecord(null);
    public bool StartRecord(string fileName)
    {
        isRecording = false;
        lastError = "ffmpeg is not here (" + FFmpegFullPath + "): nothing is recorded";
        Debug.LogWarning("FFRecorder: " + lastError);
        OnRecordFailed?.Invoke(lastError);
        return false;
    }
    public void StopRecord()
    {
        if (isRecording) isRecording = false;
        else Debug.Log("FFRecorder: no recording is running");
    }
    public void StartRecording() => StartRecord();
    public void StopRecording() => StopRecord();

    void OnDestroy() => isRecording = false;
}
