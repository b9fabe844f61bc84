// Stand-in for the game's web servers: the 2D races (grade uploads, grade lists, practice settings).
using static Server.Http;

namespace Server;

public static class RaceApi
{
    public static void Map(WebApplication app)
    {
    }
}
