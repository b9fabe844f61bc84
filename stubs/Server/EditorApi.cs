// Stand-in for the game's web servers: the plane editor (custom colours, contest grades).
using static Server.Http;

namespace Server;

public static class EditorApi
{
    public static void Map(WebApplication app)
    {
    }
}
