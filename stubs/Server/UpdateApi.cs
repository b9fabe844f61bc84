// Stand-in for the game's web servers: the DLC updater (version, eligibility, IP region, report, module files).
using static Server.Http;

namespace Server;

public static class UpdateApi
{
    public static void Map(WebApplication app)
    {
    }
}
