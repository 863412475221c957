/*
 * Generic delegate that maps three inputs of types T, K and S to a result of type O.
 */
namespace CydeTia.Util.DataStructures
{
    public delegate O TripleInstanceOut<T, K, S, O>(T a, K b, S c);
}
