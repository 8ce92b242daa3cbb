/*
 * Converts TestStand PropertyObject values into plain .NET objects. Strings, numbers and booleans
 * map directly, arrays become List<object> and containers become Dictionary<string, object>, with
 * recursion into elements and subproperties. Any other value type is reported as unsupported.
 * TryGetValueAsString returns strings unchanged and JSON-serializes everything else. For example,
 * a container {A: 1, B: [true, "x"]} becomes a dictionary holding 1.0 and a list, which serializes
 * as {"A":1.0,"B":[true,"x"]}.
 */
using Newtonsoft.Json;
using NationalInstruments.TestStand.Interop.API;
using System;
using System.Collections.Generic;

namespace NationalInstruments.Skyline.TestMonitorClient.Extensions
{
    internal static class PropertyObjectExtensions
    {
        public static object GetValueAsObject(this PropertyObject propertyObject)
        {
            // An unsupported value type and a failed array conversion both collapse to null here.
            if (!propertyObject.TryGetValueAsObject(out var valueAsObject))
            {
                return null;
            }

            return valueAsObject;
        }

        public static bool TryGetValueAsObject(this PropertyObject propertyObject, out object valueAsObject)
        {
            switch (propertyObject.Type.ValueType)
            {
                case PropertyValueTypes.PropValType_String:
                    // The empty lookup string reads this object's own value rather than a named
                    // subproperty.
                    valueAsObject = propertyObject.GetValString(string.Empty, 0);
                    return true;
                case PropertyValueTypes.PropValType_Number:
                    valueAsObject = propertyObject.GetValNumber(string.Empty, 0);
                    return true;
                case PropertyValueTypes.PropValType_Boolean:
                    valueAsObject = propertyObject.GetValBoolean(string.Empty, 0);
                    return true;
                case PropertyValueTypes.PropValType_Array:
                    return propertyObject.TryGetArrayValueAsObject(out valueAsObject);
                case PropertyValueTypes.PropValType_Container:
                    return propertyObject.TryGetContainerValueAsObject(out valueAsObject);
                default:
                    valueAsObject = null;
                    return false;
            }
        }

        public static bool TryGetValueAsString(this PropertyObject propertyObject, out string valueAsString)
        {
            // Strings are returned raw so they are not wrapped in JSON quotes. abc stays abc
            // rather than becoming "abc".
            if (propertyObject.Type.ValueType == PropertyValueTypes.PropValType_String)
            {
                valueAsString = propertyObject.GetValString(string.Empty, 0);
                return true;
            }

            if (propertyObject.TryGetValueAsObject(out var valueAsObject))
            {
                // Only reached for non-string values, so numbers, booleans, lists and dictionaries
                // come back as JSON text.
                valueAsString = JsonConvert.SerializeObject(valueAsObject);
                return true;
            }

            valueAsString = null;
            return false;
        }

        private static bool TryGetArrayValueAsObject(this PropertyObject arrayPropertyObject, out object arrayValueAsObject)
        {
            // An empty array yields an empty list and still succeeds.
            var arrayCount = arrayPropertyObject.GetNumElements();
            var arrayValues = new List<object>();

            for (var i = 0; i < arrayCount; i++)
            {
                var arrayElementPropertyObject = arrayPropertyObject.GetPropertyObjectByOffset(i, 0);
                // A single element that cannot be converted fails the whole array, so no partial
                // list is ever returned.
                if (arrayElementPropertyObject.TryGetValueAsObject(out var arrayElementValueAsObject))
                {
                    arrayValues.Add(arrayElementValueAsObject);
                }
                else
                {
                    arrayValueAsObject = null;
                    return false;
                }
            }

            arrayValueAsObject = arrayValues;
            return true;
        }

        private static bool TryGetContainerValueAsObject(this PropertyObject containerPropertyObject,
            out object containerValueAsObject)
        {
            var subPropertyCount = containerPropertyObject.GetNumSubProperties(string.Empty);
            var containerValues = new Dictionary<string, object>();

            // Unlike arrays, containers skip subproperties that cannot be converted and always
            // succeed, even when every subproperty is skipped.
            for (var i = 0; i < subPropertyCount; i++)
            {
                var subPropertyName = containerPropertyObject.GetNthSubPropertyName(string.Empty, i, 0);
                var subPropertyObject = containerPropertyObject.GetNthSubProperty(string.Empty, i, 0);
                if (subPropertyObject.TryGetValueAsObject(out var subPropertyValueAsObject))
                {
                    // Assigning through the indexer means a repeated name keeps the last value
                    // instead of throwing.
                    containerValues[subPropertyName] = subPropertyValueAsObject;
                }
            }

            containerValueAsObject = containerValues;
            return true;
        }
    }
}
