/*
 * Converts a TestStand step-data property object into a StepData holding its report text and a
 * list of parameter maps. Any COM exception while reading makes the whole result null instead of
 * partial data.
 */
using NationalInstruments.Skyline.SkylineMessageLibrary.TestMonitorMessages;
using NationalInstruments.Skyline.TestMonitorClient.Extensions;
using NationalInstruments.TestStand.Interop.API;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace NationalInstruments.Skyline.TestMonitorClient
{
    internal static class StepDataBuilder
    {
        public static StepData Build(PropertyObject data)
        {
            try
            {
                return new StepData
                {
                    Text = GetReportText(data),
                    Parameters = BuildParameters(data)
                };
            }
            catch (COMException)
            {
                return null;
            }
        }

        private static List<Dictionary<string, string>> BuildParameters(PropertyObject data)
        {
            PropertyObject parameters = data.GetPropertyObject(TestMonitorClientConstants.StepDataParameters, PropertyOptions.PropOption_NoOptions);
            // Each array element becomes one dictionary mapping subproperty name to string value.
            // An element with no convertible values still adds an empty dictionary, so the list
            // length always matches the element count.
            int numParams = parameters.GetNumElements();
            List<Dictionary<string, string>> parameterList = new List<Dictionary<string, string>>();
            for (int i = 0; i < numParams; i += 1)
            {
                var parameter = new Dictionary<string, string>();
                PropertyObject param = parameters.GetPropertyObjectByOffset(i, PropertyOptions.PropOption_NoOptions);
                int numAttributes = param.GetNumSubProperties(string.Empty);
                for (int j = 0; j < numAttributes; j += 1)
                {
                    string key = param.GetNthSubPropertyName(string.Empty, j, PropertyOptions.PropOption_NoOptions);
                    PropertyObject value = param.GetNthSubProperty(string.Empty, j, PropertyOptions.PropOption_NoOptions);
                    // Values that TryGetValueAsString cannot convert are skipped, so their key is
                    // absent rather than mapped to null.
                    if (value.TryGetValueAsString(out string convertedValue))
                    {
                        parameter[key] = convertedValue;
                    }
                }
                parameterList.Add(parameter);
            }
            return parameterList;
        }

        private static string GetReportText(PropertyObject data)
        {
            var text = data.GetValString(TestMonitorClientConstants.StepDataText, PropertyOptions.PropOption_NoOptions);
            // Both an empty string and null come out as null, so StepData never carries empty
            // text.
            if (string.IsNullOrEmpty(text))
            {
                text = null; // let serializer omit it
            }

            return text;
        }
    }
}
