/*
 * Generic delegate that takes two values, which may have different types, and returns a float.
 */
namespace CydeTia.Util.DataStructures
{
    public delegate float DoubleInstanceFloat<T, K>(T a, K b);
}
