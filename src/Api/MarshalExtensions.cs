using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Newtonsoft.Json;

namespace NationalInstruments.Skyline.TestMonitorClient.Api
{
    /// <summary>
    /// Copies the shared structs into unmanaged memory for the native stores, and frees them.
    /// </summary>
    internal static class MarshalExtensions
    {
        /// <summary>
        /// How to dispose the elements of each allocated array, which its deallocation is not told.
        /// </summary>
        private static readonly ConcurrentDictionary<IntPtr, Action<IntPtr, ulong>> ElementDisposers =
            new ConcurrentDictionary<IntPtr, Action<IntPtr, ulong>>();

        /// <summary>
        /// Lays the structs out back to back in one unmanaged block.
        /// </summary>
        public static IntPtr AllocateFixedSizeStructArray<T>(this List<T> structs) where T : struct, IDisposable
        {
            var size = Marshal.SizeOf<T>();
            var array = Marshal.AllocHGlobal(Math.Max(1, size * structs.Count));
            for (int i = 0; i < structs.Count; i++)
            {
                Marshal.StructureToPtr(structs[i], array + (i * size), false);
            }

            ElementDisposers[array] = DisposeElements<T>;
            return array;
        }

        public static IntPtr AllocateFixedSizeStructPtr<T>(this T value) where T : struct
        {
            var pointer = Marshal.AllocHGlobal(Marshal.SizeOf<T>());
            Marshal.StructureToPtr(value, pointer, false);
            return pointer;
        }

        /// <summary>
        /// Disposes each element of an array made by AllocateFixedSizeStructArray, then frees it.
        /// </summary>
        public static void DeallocateFixedSizeDisposableStructArray(this IntPtr array, ulong length)
        {
            if (array == IntPtr.Zero)
            {
                return;
            }

            if (ElementDisposers.TryRemove(array, out var disposeElements))
            {
                disposeElements(array, length);
            }

            Marshal.FreeHGlobal(array);
        }

        /// <summary>
        /// Disposes the struct that the pointer holds, then frees it; IntPtr.Zero is left alone.
        /// </summary>
        public static void DeallocateFixedSizeDisposableStruct<T>(this IntPtr pointer) where T : struct, IDisposable
        {
            if (pointer == IntPtr.Zero)
            {
                return;
            }

            Marshal.PtrToStructure<T>(pointer).Dispose();
            Marshal.DestroyStructure<T>(pointer);
            Marshal.FreeHGlobal(pointer);
        }

        /// <summary>
        /// A list of strings as one string for the native side: a JSON array.
        /// </summary>
        public static string ToWinApiInteropFormat(this List<string> values)
        {
            return JsonConvert.SerializeObject(values);
        }

        private static void DisposeElements<T>(IntPtr array, ulong length) where T : struct, IDisposable
        {
            var size = Marshal.SizeOf<T>();
            for (ulong i = 0; i < length; i++)
            {
                var element = array + (int)i * size;
                Marshal.PtrToStructure<T>(element).Dispose();
                Marshal.DestroyStructure<T>(element);
            }
        }
    }
}
