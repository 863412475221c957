/*
 * Generic delegate that checks one instance of T and returns a bool.
 */
namespace CydeTia.Util.DataStructures
{
    public delegate bool InstanceBool<T>(T instanceToCheck);
}
