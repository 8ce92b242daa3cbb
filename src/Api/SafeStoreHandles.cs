using Microsoft.Win32.SafeHandles;

namespace NationalInstruments.Skyline.TestMonitorClient.Api
{
    /// <summary>
    /// An instance of the native test monitor store, freed with it.
    /// </summary>
    internal class SafeTestMonitorStoreHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeTestMonitorStoreHandle() : base(true)
        {
        }

        protected override bool ReleaseHandle()
        {
            NativeMethods.FreeTestMonitorStoreInstance(handle);
            return true;
        }
    }

    /// <summary>
    /// An instance of the native file store, freed with it.
    /// </summary>
    internal class SafeFileStoreHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeFileStoreHandle() : base(true)
        {
        }

        protected override bool ReleaseHandle()
        {
            NativeMethods.FreeFileStoreInstance(handle);
            return true;
        }
    }
}
