/*
 * Empty base type for objects that supply data to print templates.
 */
namespace DALLALIN.RENRIRA.Android.Business.PrintEngine
{
    public abstract class BaseDataSource
    {

    }
}
