/*
 * Declares two settable boolean flags, IsOffline and StoreAndForwardAlways, with no logic
 * attached.
 */
namespace NationalInstruments.Skyline.TestMonitorClient
{
    internal interface IConnectionState
    {
        bool IsOffline { get; set; }

        bool StoreAndForwardAlways { get; set; }
    }
}
