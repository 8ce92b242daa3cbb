/*
 * Declares a callback type that receives one int argument named socket.
 */
namespace NationalInstruments.Skyline.TestMonitorClient
{
    public delegate void OnRegistrationChangedHandler(int socket);
}
