/*
 * Wraps the notification service's HTTP routes: one POST sends a templated e-mail through a
 * notification strategy, and three GETs fetch the lists of message templates, address groups and
 * strategies. Each list comes from one named property of the JSON answer. All calls share one
 * SystemLinkHttpClient created with this object, so constructing it reads the server
 * configuration. The class keeps no other state and needs no order of calls.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.Skyline.TestMonitorClient.Api
{
    /// <summary>
    /// A message template of the notification service.
    /// </summary>
    internal class MessageTemplate
    {
        public string Id { get; set; }

        public string DisplayName { get; set; }
    }

    /// <summary>
    /// An address group of the notification service; its Fields hold the address lists.
    /// </summary>
    internal class AddressGroup
    {
        public string Id { get; set; }

        public string DisplayName { get; set; }

        /// <summary>
        /// Kept as raw JSON tokens so that field values of any shape deserialize without a fixed
        /// schema.
        /// </summary>
        public Dictionary<string, JToken> Fields { get; set; }
    }

    /// <summary>
    /// A notification strategy of the notification service.
    /// </summary>
    internal class NotificationStrategy
    {
        public string Id { get; set; }

        public string DisplayName { get; set; }

        public string Description { get; set; }
    }

    /// <summary>
    /// Sends e-mails and lists templates, address groups and strategies through the SystemLink
    /// notification service.
    /// </summary>
    internal class NotificationHttpApi : INotificationSender
    {
        private const string RoutePrefix = "ninotification/v1/";

        private readonly SystemLinkHttpClient _client = new SystemLinkHttpClient();

        public Uri ServerUri => _client.ServerUri;

        public Task SendCompletionEmailAsync(List<string> toAddresses, string addressGroupId, string templateId, string notificationStrategyId, Dictionary<string, string> fields)
        {
            // The anonymous members become the JSON names unchanged, because the client serializes
            // with Json.NET's default settings; a null argument is still sent, as an explicit JSON
            // null.
            return _client.PostAsync(RoutePrefix + "apply-dynamic-strategy", new
            {
                messageTemplateId = templateId,
                addressGroupId,
                notificationStrategyId,
                toAddresses,
                messageTemplateSubstitutionFields = fields,
            });
        }

        public Task<List<MessageTemplate>> GetTemplatesAsync()
        {
            return GetListAsync<MessageTemplate>("message-templates", "messageTemplates");
        }

        public Task<List<AddressGroup>> GetAddressGroupsAsync()
        {
            return GetListAsync<AddressGroup>("address-groups", "addressGroups");
        }

        public Task<List<NotificationStrategy>> GetNotificationStrategiesAsync()
        {
            return GetListAsync<NotificationStrategy>("notification-strategies", "notificationStrategies");
        }

        private async Task<List<T>> GetListAsync<T>(string route, string listName)
        {
            var answer = await _client.GetAsync(RoutePrefix + route).ConfigureAwait(false);
            // A missing list property gives null, not an empty list, and so does an empty response
            // body, which GetAsync turns into an empty JObject.
            return answer[listName]?.ToObject<List<T>>();
        }
    }
}
