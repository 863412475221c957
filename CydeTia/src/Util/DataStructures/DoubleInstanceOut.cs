/*
 * Generic delegate that maps two inputs of types T and K to a result of type S.
 */
namespace CydeTia.Util.DataStructures
{
    public delegate S DoubleInstanceOut<T, K, S>(T a, K b);
}
