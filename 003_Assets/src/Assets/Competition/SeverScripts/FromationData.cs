/// <summary>
/// Holds a RoomID defaulting to 111111, a seat number, and four boolean flags that start false.
/// </summary>
public class FromationData
{
    public int RoomID = 111111;
    public int SeatInThePlane;
    public bool AIFT = false;
    public bool AISC = false;
    public bool AITD = false;
    public bool AIFR = false;
}
