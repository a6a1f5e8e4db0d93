/*
 * Reads or writes an array through an Archive, with ar.IsStoring choosing the direction. Storing
 * writes the element count and then the elements. Loading reads the count, then allocates or
 * resizes the caller's array through the ref parameter before filling it. Strings go one Write or
 * Read per item, structs go through a single bulk Write<T> or Read call, and IArchiveable classes
 * serialize themselves.
 */
using System;

namespace CmnGeneral
{
    public static class ArchiveableArray
    {
        public static void SerializeStrings(ref String[] array, Archive ar)
        {
            // Storing needs a non-null array, since its Length is written first.
            if (ar.IsStoring)
            {
                ar.Write(array.Length);
                foreach (String item in array)
                {
                    ar.Write(item);
                }
            }
            else
            {
                Int32 nArraySize;
                ar.Read(out nArraySize);
                // An existing array is reused when the stored count matches and resized otherwise;
                // a stored count of 3 cuts a 5-element array to its first 3 slots, which are then
                // overwritten.
                if (array == null)
                {
                    array = new String[nArraySize];
                }
                else if (nArraySize != array.Length)
                {
                    Array.Resize<String>(ref array, nArraySize);
                }
                for (Int32 i = 0; i < nArraySize; ++i)
                {
                    ar.Read(out array[i]);
                }
            }
        }

        public static void SerializeStructs<T>(ref T[] array, Archive ar) where T : struct
        {
            if (ar.IsStoring)
            {
                // The count goes before the bulk write so that the loading side can size the array
                // before the single Read fills it.
                ar.Write(array.Length);
                ar.Write<T>(array);
            }
            else
            {
                Int32 nArraySize;
                ar.Read(out nArraySize);
                if (array == null)
                {
                    array = new T[nArraySize];
                }
                else if (nArraySize != array.Length)
                {
                    Array.Resize<T>(ref array, nArraySize);
                }
                ar.Read(array);
            }
        }

        public static void SerializeClasses<T>(ref T[] array, Archive ar) where T : IArchiveable, new()
        {
            if (ar.IsStoring)
            {
                ar.Write(array.Length);
                foreach (T item in array)
                {
                    item.Serialize(ar);
                }
            }
            else
            {
                Int32 nArraySize;
                ar.Read(out nArraySize);
                if (array == null)
                {
                    array = new T[nArraySize];
                }
                else if (nArraySize != array.Length)
                {
                    Array.Resize<T>(ref array, nArraySize);
                }
                for (Int32 i = 0; i < nArraySize; ++i)
                {
                    // Every slot gets a fresh instance, so objects already in a reused array are
                    // replaced, not filled in.
                    array[i] = new T();
                    array[i].Serialize(ar);
                }
            }
        }
    }
}
