// Stand-in for TestStand (the host that loads the plug-in): an in-memory PropertyObject tree, the
// Engine and the SequenceContext, with only the members the plug-in, the example and the tests call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace NationalInstruments.TestStand.Interop.API
{
    public enum PropertyValueTypes
    {
        PropValType_Number,
        PropValType_String,
        PropValType_Boolean,
        PropValType_Container,
        PropValType_Array,
    }

    /// <summary>
    /// Option flags of the PropertyObject calls.
    /// </summary>
    public static class PropertyOptions
    {
        public const int PropOption_NoOptions = 0;
        public const int PropOption_InsertIfMissing = 1;
    }

    public enum EvalTypeMasks
    {
        StringType = 4,
        PathType = 4096,
    }

    public class EvaluationTypes
    {
        internal EvaluationTypes(int mask)
        {
            Mask = mask;
        }

        internal int Mask { get; }
    }

    public class PropertyObjectType
    {
        internal PropertyObjectType(PropertyObject owner)
        {
            _owner = owner;
        }

        private readonly PropertyObject _owner;

        public PropertyValueTypes ValueType => _owner.ValueType;
    }

    /// <summary>
    /// A named value (string, number or boolean), a container of named sub-properties, or an array.
    /// Lookups take dotted paths; "" is the object itself.
    /// </summary>
    public class PropertyObject
    {
        private const int UnknownPropertyError = -17306;
        private const int TypeMismatchError = -17308;

        private readonly List<PropertyObject> _subProperties = new List<PropertyObject>();
        private readonly List<PropertyObject> _elements = new List<PropertyObject>();
        private object _value;

        internal PropertyObject(PropertyValueTypes valueType, bool asArray = false)
        {
            ValueType = asArray ? PropertyValueTypes.PropValType_Array : valueType;
            ElementType = valueType;
        }

        public string Name { get; set; } = string.Empty;

        public PropertyObjectType Type => new PropertyObjectType(this);

        internal PropertyValueTypes ValueType { get; private set; }

        internal PropertyValueTypes ElementType { get; }

        /// <summary>
        /// In this stub every get, set and lookup method ignores its options argument except where
        /// InsertIfMissing is tested, whereas TestStand acts on the option flags.
        /// </summary>
        public string GetValString(string lookupString, int options) => (string)Read(lookupString, PropertyValueTypes.PropValType_String);

        public double GetValNumber(string lookupString, int options) => (double)Read(lookupString, PropertyValueTypes.PropValType_Number);

        public bool GetValBoolean(string lookupString, int options) => (bool)Read(lookupString, PropertyValueTypes.PropValType_Boolean);

        public void SetValString(string lookupString, int options, string newValue) => Write(lookupString, options, PropertyValueTypes.PropValType_String, newValue ?? string.Empty);

        public void SetValNumber(string lookupString, int options, double newValue) => Write(lookupString, options, PropertyValueTypes.PropValType_Number, newValue);

        public void SetValBoolean(string lookupString, int options, bool newValue) => Write(lookupString, options, PropertyValueTypes.PropValType_Boolean, newValue);

        public double GetValNumberByOffset(int arrayOffset, int options) => GetPropertyObjectByOffset(arrayOffset, options).GetValNumber(string.Empty, options);

        public void SetValStringByOffset(int arrayOffset, int options, string newValue)
        {
            var element = new PropertyObject(PropertyValueTypes.PropValType_String);
            element._value = newValue ?? string.Empty;
            SetPropertyObjectByOffset(arrayOffset, options, element);
        }

        public int GetNumElements()
        {
            if (ValueType != PropertyValueTypes.PropValType_Array)
            {
                throw new COMException("'" + Name + "' is not an array.", TypeMismatchError);
            }

            return _elements.Count;
        }

        public PropertyObject GetPropertyObjectByOffset(int arrayOffset, int options)
        {
            if (GetNumElements() <= arrayOffset || arrayOffset < 0)
            {
                throw new COMException("Array index " + arrayOffset + " is out of range for '" + Name + "'.", UnknownPropertyError);
            }

            return _elements[arrayOffset];
        }

        /// <summary>
        /// Sets an element; the array grows to hold the offset.
        /// </summary>
        public void SetPropertyObjectByOffset(int arrayOffset, int options, PropertyObject newValue)
        {
            // Only an array has elements: anything else throws here.
            GetNumElements();
            while (_elements.Count <= arrayOffset)
            {
                _elements.Add(new PropertyObject(ElementType) { Name = "[" + _elements.Count + "]" });
            }

            if (string.IsNullOrEmpty(newValue.Name))
            {
                newValue.Name = "[" + arrayOffset + "]";
            }

            _elements[arrayOffset] = newValue;
        }

        public PropertyObject GetPropertyObject(string lookupString, int options) => Find(lookupString);

        /// <summary>
        /// Places the object at the path, replacing what was there.
        /// </summary>
        public void SetPropertyObject(string lookupString, int options, PropertyObject newValue)
        {
            var (parent, name) = FindParent(lookupString, options);
            newValue.Name = name;
            var index = parent._subProperties.FindIndex(p => p.Name == name);
            if (index >= 0)
            {
                parent._subProperties[index] = newValue;
            }
            else if ((options & PropertyOptions.PropOption_InsertIfMissing) != 0)
            {
                parent._subProperties.Add(newValue);
            }
            else
            {
                throw Unknown(lookupString);
            }
        }

        public int GetNumSubProperties(string lookupString) => Find(lookupString)._subProperties.Count;

        public string GetNthSubPropertyName(string lookupString, int index, int options) => GetNthSubProperty(lookupString, index, options).Name;

        public PropertyObject GetNthSubProperty(string lookupString, int index, int options) => Find(lookupString)._subProperties[index];

        public bool Exists(string lookupString, int options) => TryFind(lookupString) != null;

        /// <summary>
        /// The format string, useValueFormatIfDefined and the separator are ignored, and a
        /// container or array throws here; TestStand applies the format string to the value.
        /// </summary>
        public string GetFormattedValue(string lookupString, int options, string formatString, bool useValueFormatIfDefined, string separator)
        {
            var property = Find(lookupString);
            switch (property._value)
            {
                case double number:
                    return number.ToString(CultureInfo.InvariantCulture);
                case bool boolean:
                    return boolean ? "True" : "False";
                case string text:
                    return text;
                default:
                    throw new COMException("'" + lookupString + "' has no value to format.", TypeMismatchError);
            }
        }

        private object Read(string lookupString, PropertyValueTypes type)
        {
            var property = Find(lookupString);
            if (property.ValueType != type || property._value == null)
            {
                throw new COMException("'" + lookupString + "' is not of type " + type + ".", TypeMismatchError);
            }

            return property._value;
        }

        private void Write(string lookupString, int options, PropertyValueTypes type, object value)
        {
            var property = TryFind(lookupString);
            if (property == null)
            {
                var (parent, name) = FindParent(lookupString, options);
                if ((options & PropertyOptions.PropOption_InsertIfMissing) == 0)
                {
                    throw Unknown(lookupString);
                }

                property = new PropertyObject(type) { Name = name };
                parent._subProperties.Add(property);
            }

            property.ValueType = type;
            property._value = value;
        }

        private PropertyObject Find(string lookupString)
        {
            return TryFind(lookupString) ?? throw Unknown(lookupString);
        }

        private PropertyObject TryFind(string lookupString)
        {
            var current = this;
            foreach (var name in Split(lookupString))
            {
                current = current._subProperties.Find(p => p.Name == name);
                if (current == null)
                {
                    return null;
                }
            }

            return current;
        }

        /// <summary>
        /// Finds the container of the last path segment; with InsertIfMissing, missing containers are made.
        /// </summary>
        private (PropertyObject parent, string name) FindParent(string lookupString, int options)
        {
            var names = Split(lookupString);
            var current = this;
            for (int i = 0; i < names.Length - 1; i++)
            {
                var next = current._subProperties.Find(p => p.Name == names[i]);
                if (next == null)
                {
                    if ((options & PropertyOptions.PropOption_InsertIfMissing) == 0)
                    {
                        throw Unknown(lookupString);
                    }

                    next = new PropertyObject(PropertyValueTypes.PropValType_Container) { Name = names[i] };
                    current._subProperties.Add(next);
                }

                current = next;
            }

            return (current, names[names.Length - 1]);
        }

        private static string[] Split(string lookupString)
        {
            return string.IsNullOrEmpty(lookupString) ? new string[0] : lookupString.Split('.');
        }

        private static COMException Unknown(string lookupString)
        {
            return new COMException("Unknown variable or property name '" + lookupString + "'.", UnknownPropertyError);
        }
    }

    public interface IEngine
    {
        PropertyObject NewPropertyObject(PropertyValueTypes valueType, bool asArray, string typeNameParam, int options);
    }

    /// <summary>
    /// The TestStand engine. Whether it suppresses modal dialog notifications is set by the host
    /// that creates it.
    /// </summary>
    public class Engine : IEngine
    {
        private readonly bool _suppressModalDialogs;
        private int _lastCookie;

        public Engine(bool suppressModalDialogs = false)
        {
            _suppressModalDialogs = suppressModalDialogs;
        }

        /// <summary>
        /// The type name and the options argument are ignored, and there are no named types, so
        /// this only ever gives a number, string, boolean, container or array; TestStand uses
        /// typeNameParam to create an instance of a named data type.
        /// </summary>
        public PropertyObject NewPropertyObject(PropertyValueTypes valueType, bool asArray, string typeNameParam, int options)
        {
            return new PropertyObject(valueType, asArray);
        }

        public EvaluationTypes NewEvaluationTypes(int mask)
        {
            return new EvaluationTypes(mask);
        }

        public int NotifyStartOfModalDialogEx(SequenceContext sequenceContext, out bool shouldSuppressDialog)
        {
            shouldSuppressDialog = _suppressModalDialogs;
            return ++_lastCookie;
        }

        /// <summary>
        /// The empty body records nothing, and the cookie is not checked; TestStand uses this call
        /// to end the modal dialog notification that NotifyStartOfModalDialogEx began.
        /// </summary>
        public void NotifyEndOfModalDialog(int cookie)
        {
        }
    }

    /// <summary>
    /// The context of a running sequence; its properties are those of the PropertyObject it is.
    /// </summary>
    public class SequenceContext : PropertyObject
    {
        public SequenceContext(Engine engine) : base(PropertyValueTypes.PropValType_Container)
        {
            Engine = engine;
        }

        public Engine Engine { get; }

        public PropertyObject AsPropertyObject()
        {
            return this;
        }
    }
}
