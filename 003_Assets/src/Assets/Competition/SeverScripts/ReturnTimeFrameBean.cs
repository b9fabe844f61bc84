/// <summary>
/// Holds an entry time and an end time as 64-bit long values.
/// </summary>
public class ReturnTimeFrameBean
{
    public long entryTime;
    public long endTime;
}
