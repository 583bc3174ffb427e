/*
 * Shared decimal constants for zero and one.
 */
namespace DALLALIN.RENRIRA.Android.Common
{
    public static class CommonConsts
    {
        public const decimal DECIMAL_ZERO = 0m;
        public const decimal DECIMAL_ONE = 1m;
    }
}
