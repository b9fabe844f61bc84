// Stand-in for the game's web servers: the test flight (flight data, scores, textures, hangar-slot save, practice grade).
using static Server.Http;

namespace Server;

public static class FlightApi
{
    public static void Map(WebApplication app)
    {
    }
}
