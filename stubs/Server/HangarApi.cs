// Stand-in for the game's web servers: the hangars and the archive share service.
using static Server.Http;

namespace Server;

public static class HangarApi
{
    public static void Map(WebApplication app)
    {
    }
}
