/// <summary>
/// Record that pairs a userId with a medalId under its own u_medalId.
/// </summary>
public class U_medal
{
    public int u_medalId;
    public int userId;
    public int medalId;
}
