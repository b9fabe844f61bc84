/// <summary>
/// Holds flight settings with preset defaults: isPlayback 0, audioEffect and music "1",
/// imageQuality 2, time 1, empty playBackPath.
/// </summary>
public class FlightInputjunyong
{
    public int weather;
    public int wind;
    public int windDirection;
    public int isPlayback = 0;

    public string audioEffect = "1";
    public string music = "1";
    public int imageQuality = 2;
    public int time = 1;

    public string playBackPath = "";
    public string answer_order;
}
