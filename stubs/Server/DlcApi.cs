// Stand-in for the game's web servers: the DLC modules and the department launcher.
using static Server.Http;

namespace Server;

public static class DlcApi
{
    public static void Map(WebApplication app)
    {
    }
}
