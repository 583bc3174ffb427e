/*
 * Print route: through a port (1) or a driver (2); None is 0.
 */
namespace DALLALIN.RENRIRA.Android.Model;

public enum PrintChannelEnum
{
    None = 0,
    端口 = 1,
    驱动 = 2
}
