/*
 * Declares an empty public class with no state or behavior.
 */
using Microsoft.Maui.Devices.Sensors;

namespace DALLALIN.RENRIRA.Android.Business
{
    public class PlatformClass1
    {
        public PlatformClass1() { }
    }
}
