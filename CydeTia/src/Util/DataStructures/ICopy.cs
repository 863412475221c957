using System;

namespace CydeTia.Util.DataStructures
{
    /// <summary>   Generic Copy Contract. </summary>
    ///
    /// <typeparam name="T">    Type to copy. </typeparam>
    public interface ICopy<T> where T : class
    {
        /// <summary>   Copies this instance TO another instance.  </summary>
        /// <param name="copyTo">   The instance to copy to.  </param>
        void CopyTo(T copyTo);
    }
}
