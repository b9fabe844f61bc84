// Stand-in for the game's web servers: the AI assistant (language model and agent).
using static Server.Http;

namespace Server;

public static class AiApi
{
    public static void Map(WebApplication app)
    {
    }
}
