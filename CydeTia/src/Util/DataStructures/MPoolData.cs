/*
 * Holds a pool size and factory; the constructor calls the factory once, discarding the object, to
 * record the runtime type it produces.
 */
using System;

namespace CydeTia.Util.DataStructures
{
    public class MPoolData<T>
    {
        public Type Type;
        public int NumPooled;
        public Construct<T> Constructor;
        public MPoolData(int numPooled, Construct<T> constructor)
        {
            this.NumPooled = numPooled;
            this.Constructor = constructor;
            T type = constructor();
            this.Type = type.GetType();
        }
    }
}
