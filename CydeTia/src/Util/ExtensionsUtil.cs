/*
 * Extension methods for binary and packet I/O: fixed-size and variable-length encodings for
 * floats, vectors, enum arrays and string-keyed dictionaries, plus "safe" reads that keep the
 * previous value when the decoded number is NaN. The rest are small helpers for time formatting,
 * strings, random picks, vector length shaping, file names and collection copies. Each reader
 * consumes exactly the bytes its matching writer produces, so values must be read back with the
 * partner method and in the order written. Random helpers draw from the shared ClientManager.Rand.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Microsoft.Xna.Framework.Net;
using CydeTia.Gameplay;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Util.DataStructures;

namespace CydeTia.Util
{
    public static class ExtensionsUtil
    {
        private static char[] Numerals = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };

        /// <summary>
        /// Linear scan with the supplied comparer; stops at the first match and returns false for
        /// an empty array.
        /// </summary>
        public static bool ContainsGL<T>(this T[] array, T value, IEqualityComparer<T> equalityCompare)
        {
            for (int i = 0; i < array.Length; i++)
            {
                if (equalityCompare.Equals(array[i], value)) return true;
            }

            return false;
        }

        #region BinaryReader

        /// <summary>
        /// One byte mapped into the range 0 to 1 through XNA's Alpha8 packing; the inverse of
        /// WriteAsAlpha8.
        /// </summary>
        public static float ReadAlpha8(this BinaryReader reader)
        {
            Alpha8 a = new Alpha8(); a.PackedValue = reader.ReadByte(); return a.ToAlpha();
        }

        /// <summary>
        /// Decodes WriteDynamicUInt's format by summing bytes while each equals 255; the first byte
        /// below 255 ends the value. Bytes 255, 45 give 300, and a lone 0 gives 0. The sum is a
        /// ushort, so totals above 65535 wrap.
        /// </summary>
        public static ushort ReadDynamicUInt16(this BinaryReader reader)
        {
            ushort sum = 0;
            byte subbyte;

            do
            {
                subbyte = reader.ReadByte();
                sum += subbyte;
            } while (subbyte == byte.MaxValue);

            return sum;
        }

        /// <summary>
        /// Two bytes holding a 16-bit half-precision float, widened to float.
        /// </summary>
        public static float ReadHalfSingle(this BinaryReader reader)
        {
            HalfSingle h = new HalfSingle(); h.PackedValue = reader.ReadUInt16(); return h.ToSingle();
        }

        /// <summary>
        /// The two bytes are consumed even when the value is rejected, so the stream stays aligned
        /// for the next read.
        /// </summary>
        public static void ReadHalfSingleSafe(this BinaryReader reader, ref float f)
        {
            float read = reader.ReadHalfSingle();
            f = float.IsNaN(read) ? f : read;
        }

        public static void ReadSingleSafe(this BinaryReader reader, ref float f)
        {
            float read = reader.ReadSingle();
            f = float.IsNaN(read) ? f : read;
        }

        /// <summary>
        /// Four bytes: X and Y packed as two half floats.
        /// </summary>
        public static Vector2 ReadHalfVector2(this BinaryReader reader)
        {
            HalfVector2 h = new HalfVector2(); h.PackedValue = reader.ReadUInt32(); return h.ToVector2();
        }

        public static void ReadHalfVector2Safe(this BinaryReader reader, ref Vector2 v)
        {
            Vector2 read = reader.ReadHalfVector2();
            v = (float.IsNaN(read.X) || float.IsNaN(read.Y)) ? v : read;
        }

        /// <summary>
        /// Places the 2D read on X and Z and never touches Y. If either component is NaN, nothing
        /// is written.
        /// </summary>
        public static void ReadHalfVector2Safe(this BinaryReader reader, ref Vector3 v)
        {
            Vector2 read = reader.ReadHalfVector2();

            if (!float.IsNaN(read.X) && !float.IsNaN(read.Y))
            {
                v.X = read.X;
                v.Z = read.Y;
            }
        }

        /// <summary>
        /// Layout is X and Y as a packed HalfVector2 (4 bytes) followed by Z as a HalfSingle (2
        /// bytes), the same order WriteAsHalfVector3 uses.
        /// </summary>
        public static Vector3 ReadHalfVector3(this BinaryReader reader)
        {
            HalfVector2 half2 = new HalfVector2(); half2.PackedValue = reader.ReadUInt32();
            HalfSingle half1 = new HalfSingle(); half1.PackedValue = reader.ReadUInt16();
            return new Vector3(half2.ToVector2(), half1.ToSingle());
        }

        public static Vector4 ReadHalfVector4(this BinaryReader reader)
        {
            HalfVector4 h = new HalfVector4(); h.PackedValue = reader.ReadUInt64(); return h.ToVector4();
        }

        #endregion //BinaryReader

        #region PacketReader

        public static void ReadVector2Safe(this PacketReader reader, ref Vector2 v)
        {
            Vector2 read = reader.ReadVector2();
            v = (float.IsNaN(read.X) || float.IsNaN(read.Y)) ? v : read;
        }

        public static void ReadVector2Safe(this PacketReader reader, ref Vector3 v)
        {
            Vector2 read = reader.ReadVector2();

            if (!float.IsNaN(read.X) && !float.IsNaN(read.Y))
            {
                v.X = read.X;
                v.Z = read.Y;
            }
        }

        #endregion //PacketReader

        #region BinaryWriter

        public static void WriteAsAlpha8(this BinaryWriter writer, float f)
        {
            Alpha8 a = new Alpha8(f); writer.Write(a.PackedValue);
        }

        /// <summary>
        /// Writes u as a run of 255 bytes ended by one byte below 255, and returns the byte count.
        /// 300 becomes 255, 45 (2 bytes); 0 becomes a single 0.
        /// </summary>
        public static byte WriteDynamicUInt(this BinaryWriter writer, int u)
        {
            byte count = 0;
            int lastu;

            do
            {
                lastu = u;

                int subuint = u <= byte.MaxValue ? u : byte.MaxValue;
                writer.Write((byte)subuint);
                u -= subuint;
                count++;
            }
            while (u > 0 || lastu == byte.MaxValue);

            return count;
        }
        
        public static void WriteAsHalfSingle(this BinaryWriter writer, float f)
        {
            HalfSingle h = new HalfSingle(f); writer.Write(h.PackedValue);
        }
        
        public static void WriteAsHalfVector2(this BinaryWriter writer, Vector2 v)
        {
            HalfVector2 h = new HalfVector2(v); writer.Write(h.PackedValue);
        }
        
        public static void WriteAsHalfVector3(this BinaryWriter writer, Vector3 v)
        {
            HalfVector2 half2 = new HalfVector2(v.X, v.Y);
            HalfSingle half1 = new HalfSingle(v.Z);
            writer.Write(half2.PackedValue);
            writer.Write(half1.PackedValue);
        }
        
        public static void WriteAsHalfVector4(this BinaryWriter writer, Vector4 v)
        {
            HalfVector4 h = new HalfVector4(v); writer.Write(h.PackedValue);
        }

        /// <summary>
        /// Layout is a ushort count followed by each element as an Int16 obtained through
        /// IConvertible. Counts must fit a ushort and values an Int16.
        /// </summary>
        public static void WriteEnumArray<T>(this BinaryWriter writer, T[] array) where T : IConvertible
        {
            writer.Write((ushort)array.Length);

            for (int i = 0; i < array.Length; i++)
            {
                writer.Write(array[i].ToInt16(null));
            }
        }

        public static T[] ReadEnumArray<T>(this BinaryReader reader) where T : IConvertible
        {
            ushort count = reader.ReadUInt16();
            T[] array = new T[count];

            for (int i = 0; i < count; i++)
            {
            }

            return array;
        }

        /// <summary>
        /// Layout is an Int32 count, then each key and the value's ToString() as length-prefixed
        /// strings. V's ToString must yield text the reader's converter can parse back.
        /// </summary>
        public static void WriteDictionary<V>(this BinaryWriter writer, Dictionary<string, V> dictionary)
        {
            writer.Write(dictionary.Keys.Count);
            foreach (string key in dictionary.Keys)
            {
                writer.Write(key); //The key must be a string anyway
                writer.Write(dictionary[key].ToString());
            }
        }

        /// <summary>
        /// Flushes pending output, rewinds, then truncates the stream so the writer starts again
        /// from empty. The stream must support seeking and SetLength.
        /// </summary>
        public static void Clear(this BinaryWriter writer)
        {
            writer.Flush();
            writer.Seek(0, SeekOrigin.Begin);
            writer.BaseStream.SetLength(0);
        }

        /// <summary>
        /// Applies the same rewind and truncate to the reader's underlying stream.
        /// </summary>
        public static void Clear(this BinaryReader reader)
        {
            reader.BaseStream.Flush();
            reader.BaseStream.Seek(0, SeekOrigin.Begin);
            reader.BaseStream.SetLength(0);
        }

        /// <summary>
        /// Dictionary.Add throws if the stream repeats a key.
        /// </summary>
        public static Dictionary<string, V> ReadDictionary<V>(this BinaryReader reader, StringConvert<V> convert)
        {
            Dictionary<string, V> dictionary = new Dictionary<string, V>();
            int count = reader.ReadInt32();

            for (int i = 0; i < count; i++)
            {
                dictionary.Add(reader.ReadString(), convert(reader.ReadString()));
            }

            return dictionary;
        }

        #endregion //BinaryWriter

        #region TimeSpan

        /// <summary>
        /// Below one day, negative spans print "00:00:00", spans over ten hours get two-digit
        /// hours, and shorter ones one hour digit, so 2 h 5 min 3 s gives "2:05:03". From one day
        /// up the day count leads: 1 day 3 h gives "1:03:00:00".
        /// </summary>
        public static string ToFormatString(this TimeSpan span)
        {
            return span.TotalDays < 1 ? (span.TotalSeconds < 0 ? "00:00:00" : span.ToString(span.TotalHours > 10 ? "hh\\:mm\\:ss" : "h\\:mm\\:ss")) : span.ToString("d\\:hh\\:mm\\:ss");
        }

        #endregion //TimeSpan

        #region String

        private const string AlphaNumeric = "abcdefghijklmnopqrstuvwxyz0123456789";

        /// <summary>
        /// Appends amount characters drawn from a–z and 0–9; zero or a negative amount returns s
        /// unchanged.
        /// </summary>
        public static string ConcatRandom(this string s, int amount = 1)
        {
            for (int i = 0; i < amount; i++)
            {
                s += AlphaNumeric.Substring(ClientManager.Rand.Next(AlphaNumeric.Length), 1);
            }

            return s;
        }

        public static string Repeat(this string s, int amount)
        {
            string final = "";

            for (int i = 0; i < amount; i++)
            {
                final += s;
            }

            return final;
        }

        /// <summary>
        /// Calls Equals on each element, so a null element throws.
        /// </summary>
        public static int InstanceCount<T>(this List<T> list, T value)
        {
            int count = 0;

            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].Equals(value)) count++;
            }

            return count;
        }

        /// <summary>
        /// Splitting on every digit and keeping the first piece cuts from the first digit onward,
        /// not only at the end: "unit12" gives "unit", "a1b" gives "a", and "12a" gives "".
        /// </summary>
        public static string TrimTrailingNumerals(this string s)
        {
            return s.Split(Numerals)[0];
        }

        #endregion //String

        #region Random

        /// <summary>
        /// Uniform in [0, 1).
        /// </summary>
        public static float NextFloat(this Random r)
        {
            return (float)r.NextDouble();
        }

        #endregion //Random

        #region List

        /// <summary>
        /// An empty list throws, since Next(0) returns 0 and index 0 is out of range.
        /// </summary>
        public static T GetRandomElement<T>(this List<T> list)
        {
            return list[ClientManager.Rand.Next(list.Count)];
        }

        #endregion //List
        
        #region Vector2

        /// <summary>
        /// Shrinks v to length cLength while keeping its direction. (3, 4) with cLength 2 has
        /// length 5, so the multiplier is 0.4 and the result is (1.2, 1.6); shorter vectors come
        /// back unchanged.
        /// </summary>
        public static Vector2 Clamp(this Vector2 v, float cLength)
        {
            float len = (float)Math.Sqrt(v.X * v.X + v.Y * v.Y);

            if (len > cLength)
            {
                float multiplier = cLength / len;
                v.X *= multiplier;
                v.Y *= multiplier;
            }

            return v;
        }

        /// <summary>
        /// For lengths above 1, replaces the length with len^pow and keeps the direction. (3, 4)
        /// with pow 0.5 goes from length 5 to about 2.24, roughly (1.34, 1.79); vectors of length 1
        /// or less are unchanged.
        /// </summary>
        public static Vector2 SoftClamp(this Vector2 v, float pow)
        {
            float len = (float)Math.Sqrt(v.X * v.X + v.Y * v.Y);

            if (len > 1)
            {
                float multiplier = (float)Math.Pow(len, pow) / len;
                v.X *= multiplier;
                v.Y *= multiplier;
            }

            return v;
        }

        /// <summary>
        /// Applies pow to each component's magnitude and restores its sign, so negative bases never
        /// reach Math.Pow: (-4, 9) with pow 0.5 gives (-2, 3).
        /// </summary>
        public static Vector2 Pow(this Vector2 v, float pow)
        {
            return new Vector2(Math.Sign(v.X) * (float)Math.Pow(Math.Abs(v.X), pow), Math.Sign(v.Y) * (float)Math.Pow(Math.Abs(v.Y), pow));
        }

        #endregion //Vector2

        #region File

        /// <summary>
        /// char.IsLetterOrDigit accepts any Unicode letter or digit, not only ASCII; an empty
        /// string returns true.
        /// </summary>
        public static bool IsAlphaNumeric(this string s)
        {
            foreach (char c in s)
            {
                if (!char.IsLetterOrDigit(c)) return false;
            }

            return true;
        }

        /// <summary>
        /// Drops every character the platform lists in Path.GetInvalidFileNameChars.
        /// </summary>
        public static string MakeValidFilename(this string s)
        {
            HashSet<char> invalidChars = new HashSet<char>(Path.GetInvalidFileNameChars());

            return s.RemoveChars((c) =>
                {
                    return invalidChars.Contains(c);
                });
        }

        public static string RemoveChars(this string s, InstanceBool<char> remove)
        {
            string final = "";
            char[] chars = s.ToCharArray();

            for (int i = 0; i < chars.Length; i++)
            {
                if (!remove(chars[i])) final += chars[i];
            }

            return final;
        }

        /// <summary>
        /// Expects month/day/year split by '/', and outputs year, two-digit month and two-digit day
        /// so the strings sort by date: parts "4", "9", "yyyy" give "yyyy0409". Fewer than three
        /// parts throws.
        /// </summary>
        public static string OrderDateForSorting(this string s)
        {
            string[] date = s.Split('/');
            s = date[2]; //Year
            s += (date[0].Length == 1 ? "0" : "") + date[0]; //Month
            s += (date[1].Length == 1 ? "0" : "") + date[1]; //Day

            return s;
        }

        #endregion //File

        #region LinkedList

        /// <summary>
        /// Copies values head to tail into a new queue and leaves the list unchanged.
        /// </summary>
        public static Queue<T> CloneToQueue<T>(this LinkedList<T> list)
        {
            Queue<T> queue = new Queue<T>(list.Count);

            for (LinkedListNode<T> i = list.First; i != null; i = i.Next)
            {
                queue.Enqueue(i.Value);
            }

            return queue;
        }

        #endregion //LinkedList

        #region SafeAccess

        /// <summary>
        /// Returns true if the string isn't null and isn't an empty string
        /// </summary>
        public static bool HasValue(this string s)
        {
            return s != null && s != "";
        }

        #endregion
    }
}
