/*
 * Database engine choice; the default value 0 matches neither engine.
 */
namespace DALLALIN.RENRIRA.Android.Model;

public enum DbType
{
    SQLite = 1,
    MySql = 2
}
