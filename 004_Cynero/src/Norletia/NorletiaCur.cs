using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Norletia
{
    /// <summary>
    /// Marshals the object argument of the Confx.dll cursor functions: the value travels as a
    /// zero-terminated UTF-16 string of its invariant text (0.1m as "0.1").
    /// </summary>
    class NorletiaCur : ICustomMarshaler
    {
        private static readonly NorletiaCur instance = new NorletiaCur();

        public static ICustomMarshaler GetInstance(string cookie)
        {
            return instance;
        }

        public IntPtr MarshalManagedToNative(object managedObj)
        {
            return Marshal.StringToHGlobalUni(Convert.ToString(managedObj, CultureInfo.InvariantCulture));
        }

        public object MarshalNativeToManaged(IntPtr pNativeData)
        {
            return Marshal.PtrToStringUni(pNativeData);
        }

        public void CleanUpNativeData(IntPtr pNativeData)
        {
            Marshal.FreeHGlobal(pNativeData);
        }

        public void CleanUpManagedData(object managedObj)
        {
        }

        public int GetNativeDataSize()
        {
            return -1;
        }
    }
}
