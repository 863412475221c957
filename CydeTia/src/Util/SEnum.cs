/*
 * Lists an enum's members by reflecting over the type's public static fields, returning them
 * either as a typed Array or as ints.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace CydeTia.Util
{
    public static class SEnum
    {
        public static Array GetValues(Type enumerationType)
        {
            // A default instance is passed to GetValue; static fields ignore the target object.
            object instance = Activator.CreateInstance(enumerationType);
            FieldInfo[] info = enumerationType.GetFields(BindingFlags.Static | BindingFlags.Public);
            Array ret = Array.CreateInstance(enumerationType, info.Length);

            for (int i = 0; i < ret.Length; i++)
            {
                ret.SetValue(info[i].GetValue(instance), i);
            }

            return ret;
        }

        public static List<int> GetValuesAsIntList(Type enumerationType)
        {
            object instance = Activator.CreateInstance(enumerationType);
            FieldInfo[] info = enumerationType.GetFields(BindingFlags.Static | BindingFlags.Public);
            List<int> ret = new List<int>(info.Length);

            for (int i = 0; i < info.Length; i++)
            {
                // Unboxing straight to int works only for enums whose underlying type is int;
                // other underlying types throw InvalidCastException here.
                ret.Add((int)info[i].GetValue(instance));
            }

            return ret;
        }
    }
}
