/*
 * Generic delegate that takes two values, which may have different types, and returns nothing.
 */
namespace CydeTia.Util.DataStructures
{
    public delegate void DoubleInstanceMethod<T, K>(T a, K b);
}
