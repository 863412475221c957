/*
 * Generic delegate that takes one instance of T and returns an int.
 */
namespace CydeTia.Util.DataStructures
{
    public delegate int InstanceInt<T>(T instance);
}
