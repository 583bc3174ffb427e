
/*
 * Declares an empty public class with only a parameterless constructor and no other members.
 */
namespace DALLALIN.RENRIRA.Android.Model
{
    public class PlatformClass1
    {
        public PlatformClass1()
        {

        }
    }
}
