/*
 * Generic delegate that produces a T from a dictionary of named, object-typed parameters.
 */
using System;
using System.Collections.Generic;

namespace CydeTia.Util.DataStructures
{
    public delegate T ConstructParam<T>(Dictionary<string, Object> param);
}
