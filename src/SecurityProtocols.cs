using System.Net;

namespace NationalInstruments.Skyline.TestMonitorClient
{
    /// <summary>
    /// Contains the configuration of this assembly's network protocols.
    /// If the user's operating system is Windows 7, or TLS 1.2 is not enabled, TLS 1.2 will be enabled.
    /// </summary>
    internal static class SecurityProtocols
    {
        /// <summary>
        /// Configure configures the network connectivity methods.  
        /// </summary>
        public static void Configure()
        {
            // Windows 7 is NT 6.1, where TLS 1.2 is not in the default protocol set, so it is
            // always added there.
            var isWindows7 =
                System.Environment.OSVersion.Platform == System.PlatformID.Win32NT &&
                    System.Environment.OSVersion.Version.Major == 6 &&
                    System.Environment.OSVersion.Version.Minor == 1;

            // True when an explicit protocol set is configured that
            // lacks TLS 1.2; zero means the system default and is left alone.
            var isTls12Disabled = (int)ServicePointManager.SecurityProtocol != 0 &&
               !ServicePointManager.SecurityProtocol.HasFlag(SecurityProtocolType.Tls12);

            if (isWindows7 || isTls12Disabled)
            {
                // OR keeps every protocol already enabled and only adds TLS 1.2.
                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
            }
        }
    }
}
