/*
 * Declares asynchronous notification calls that list the server's message templates, address
 * groups and notification strategies, and send a completion email filled from field values.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace NationalInstruments.Skyline.TestMonitorClient.Api
{
    internal interface INotificationSender
    {
        System.Uri ServerUri { get; }

        Task SendCompletionEmailAsync(List<string> toAddresses, string addressGroupId, string templateId, string notificationStrategyId, Dictionary<string, string> fields);

        Task<List<MessageTemplate>> GetTemplatesAsync();

        Task<List<AddressGroup>> GetAddressGroupsAsync();

        Task<List<NotificationStrategy>> GetNotificationStrategiesAsync();
    }
}
