// Stand-in for the game's web servers: the race edition's start (race groups, race login, plan download, result upload).
using static Server.Http;

namespace Server;

public static class RaceLoginApi
{
    public static void Map(WebApplication app)
    {
    }
}
