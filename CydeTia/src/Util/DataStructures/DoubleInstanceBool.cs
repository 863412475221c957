/*
 * Generic delegate that takes two values, which may have different types, and returns a bool.
 */
namespace CydeTia.Util.DataStructures
{
    public delegate bool DoubleInstanceBool<T, K>(T a, K b);
}
