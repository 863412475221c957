/*
 * Generic delegate that takes one instance of T and returns a float.
 */
namespace CydeTia.Util.DataStructures
{
    public delegate float InstanceFloat<T>(T instance);
}
