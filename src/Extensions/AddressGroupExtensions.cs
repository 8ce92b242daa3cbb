/*
 * Reads the recipient lists of an AddressGroup from its Fields dictionary, using one JSON key each
 * for the to, cc and bcc lists. A missing or null Fields dictionary, a missing key or a null token
 * all give a new empty list, so callers can iterate the result without checking for null.
 */
using Newtonsoft.Json.Linq;
using NationalInstruments.Skyline.TestMonitorClient.Api;
using System;
using System.Collections.Generic;

namespace NationalInstruments.Skyline.TestMonitorClient.Extensions
{
    internal static class AddressGroupExtensions
    {
        public static List<string> GetToAddresses(this AddressGroup addressGroup)
        {
            return addressGroup.GetAddressList("toAddresses");
        }

        public static List<string> GetCcAddresses(this AddressGroup addressGroup)
        {
            return addressGroup.GetAddressList("ccAddresses");
        }

        public static List<string> GetBccAddresses(this AddressGroup addressGroup)
        {
            return addressGroup.GetAddressList("bccAddresses");
        }

        private static List<string> GetAddressList(this AddressGroup addressGroup, string addressListKey)
        {
            try
            {
                // The shared helper returns null when the key is absent, and the null-conditional
                // operator then skips ToObject so the coalesce yields an empty list. An
                // ArgumentException thrown during lookup or conversion is also turned into an
                // empty list.
                return addressGroup.Fields.GetWithDefault(addressListKey, default(JToken))?.ToObject<List<string>>()
                       ?? new List<string>();
            }
            catch (ArgumentException)
            {
                return new List<string>();
            }
        }

        /// <summary>
        /// Gives dictionary lookup a fallback value, so a null dictionary and a missing key are
        /// handled the same way.
        /// </summary>
        private static TValue GetWithDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue = default)
        {
            if (dictionary == null)
            {
                return defaultValue;
            }

            return dictionary.TryGetValue(key, out var val) ? val : defaultValue;
        }
    }
}
