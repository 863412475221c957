/*
 * Generic delegate that takes no arguments and returns a value of type T.
 */
namespace CydeTia.Util.DataStructures
{
    public delegate T Construct<T>();
}
