/*
 * Module edit operations Delete 1, Add 2 and Replace 3; zero has no name.
 */
namespace DALLALIN.RENRIRA.Android.Model;

public enum ModuleAction
{
    Delete = 1,
    Add = 2,
    Replace = 3
}
