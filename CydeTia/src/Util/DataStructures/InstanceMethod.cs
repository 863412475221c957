/*
 * Generic delegate that takes one instance of T and returns nothing.
 */
namespace CydeTia.Util.DataStructures
{
    public delegate void InstanceMethod<T>(T instance);
}
