/*
 * Generic delegate that takes three values of types T, K and S and returns nothing.
 */
namespace CydeTia.Util.DataStructures
{
    public delegate void TripleInstanceMethod<T, K, S>(T a, K b, S c);
}
