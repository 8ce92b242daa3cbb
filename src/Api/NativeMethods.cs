/*
 * Declares P/Invoke entry points into two native libraries, one for file metadata and chunks and
 * one for test results and steps, along with sequential-layout structs that carry managed request
 * objects across that boundary. Each public Shared* struct is built from a message-library request
 * in its public constructor. That constructor sends strings as ANSI fields, serializes values to
 * JSON, and places nested structs and arrays behind IntPtr fields through allocation helpers. A
 * caller builds a struct, passes it to the matching extern method, and then calls Dispose to
 * release what those helpers allocated. Instances come from the Create* methods as safe-handle
 * types, and every store call takes one of those handles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Text;
using System.Diagnostics.CodeAnalysis;
using NationalInstruments.Skyline.SkylineMessageLibrary.TestMonitorMessages;
using Newtonsoft.Json;

namespace NationalInstruments.Skyline.TestMonitorClient.Api
{
    /// <summary>
    /// LPStr fields and parameters are converted to ANSI. With best-fit mapping off and
    /// ThrowOnUnmappableChar set, a character that has no ANSI equivalent throws during marshaling
    /// instead of being silently swapped for a look-alike or '?'.
    /// </summary>
    [BestFitMapping(false, ThrowOnUnmappableChar = true)] // Disallow unmappable characters
    internal static class NativeMethods
    {
        #region Constants

        /// <summary>
        /// Both libraries export functions under the same names (CreateInstance, FreeInstance,
        /// CreateInstanceFromPath), so every import below sets EntryPoint and gives the managed
        /// method a library-specific name.
        /// </summary>
        private const string FileStoreDllName = "niskyline_file_store.dll";
        private const string TestMonitorStoreDllName = "niskyline_testmon_store.dll";

        #endregion

        #region Management Methods

        /// <summary>
        /// The runtime wraps the returned native pointer in a SafeFileStoreHandle, which the file
        /// store methods below take.
        /// </summary>
        [DllImport(FileStoreDllName, EntryPoint = "CreateInstance")]
        public static extern SafeFileStoreHandle CreateFileStoreInstance();

        [DllImport(TestMonitorStoreDllName, EntryPoint = "CreateInstance")]
        public static extern SafeTestMonitorStoreHandle CreateTestMonitorStoreInstance();

        /// <summary>
        /// Both path arguments are converted to null-terminated ANSI strings only for the duration
        /// of the call.
        /// </summary>
        [DllImport(FileStoreDllName, EntryPoint = "CreateInstanceFromPath", BestFitMapping = false)]
        public static extern SafeFileStoreHandle CreateFileStoreInstanceFromPath(
            [MarshalAs(UnmanagedType.LPStr), In] string baseDirectory,
            [MarshalAs(UnmanagedType.LPStr), In] string relativeSubdirectory);

        [DllImport(TestMonitorStoreDllName, EntryPoint = "CreateInstanceFromPath", BestFitMapping = false)]
        public static extern SafeTestMonitorStoreHandle CreateTestMonitorStoreInstanceFromPath(
            [MarshalAs(UnmanagedType.LPStr), In] string baseDirectory,
            [MarshalAs(UnmanagedType.LPStr), In] string relativeSubdirectory);

        /// <summary>
        /// Takes a raw IntPtr rather than a safe handle, so it can be given the pointer that a safe
        /// handle wraps.
        /// </summary>
        [DllImport(FileStoreDllName, EntryPoint = "FreeInstance")]
        public static extern void FreeFileStoreInstance(IntPtr handle);

        [DllImport(TestMonitorStoreDllName, EntryPoint = "FreeInstance")]
        public static extern void FreeTestMonitorStoreInstance(IntPtr handle);

        #endregion

        #region File Store Methods

        /// <summary>
        /// The properties struct is passed by value, so the native side receives the Properties
        /// pointer and PropertiesLength directly. idBuffer is marshaled as a writable character
        /// buffer, so its Capacity must be set large enough before the call. The int result is
        /// passed back unchanged.
        /// </summary>
        [DllImport(FileStoreDllName, EntryPoint = "WriteMetadata", BestFitMapping = false)]
        public static extern int WriteMetadata(
            SafeFileStoreHandle handle,
            [MarshalAs(UnmanagedType.LPStr), In] String name,
            SharedProperties properties,
            StringBuilder idBuffer);

        /// <summary>
        /// Passes size exactly as given; it is not checked here against bytes.Length. The array is
        /// In only, so native writes to it are not copied back. finalize is marshaled as a one-byte
        /// U1 value instead of the four-byte Win32 BOOL that bool uses by default.
        /// </summary>
        [DllImport(FileStoreDllName, EntryPoint = "WriteFileChunk", BestFitMapping = false)]
        public static extern int WriteFileChunk(
           SafeFileStoreHandle handle,
           [MarshalAs(UnmanagedType.LPStr), In] string id,
           uint size,
           [In] byte[] bytes,
           [MarshalAs(UnmanagedType.U1), In] bool finalize);

        #endregion

        #region Test Monitor Store Methods

        #region Results

        /// <summary>
        /// The SharedTestResult must stay undisposed until this returns, because its Status and
        /// Properties pointers are read during the call. idBuffer needs the same Capacity setup as
        /// in WriteMetadata.
        /// </summary>
        [DllImport(TestMonitorStoreDllName, EntryPoint = "CreateResult", BestFitMapping = false)]
        public static extern int CreateResult(
            SafeTestMonitorStoreHandle handle,
            SharedTestResult result,
            StringBuilder idBuffer);

        /// <summary>
        /// Null string fields and IntPtr.Zero pointers in the update reach native code as null.
        /// </summary>
        [DllImport(TestMonitorStoreDllName, EntryPoint = "UpdateResult", BestFitMapping = false)]
        public static extern int UpdateResult(
            SafeTestMonitorStoreHandle handle,
            SharedResultUpdateRequest update);

        #endregion

        #region Steps

        [DllImport(TestMonitorStoreDllName, EntryPoint = "CreateStep", BestFitMapping = false)]
        public static extern int CreateStep(
            SafeTestMonitorStoreHandle handle,
            SharedTestStep step);

        [DllImport(TestMonitorStoreDllName, EntryPoint = "UpdateStep")]
        public static extern int UpdateStep(
            SafeTestMonitorStoreHandle handle,
            SharedStepUpdateRequest update);

        #endregion

        #region Finalize Result

        /// <summary>
        /// Takes only an ANSI id string, so there is no struct to dispose after the call.
        /// </summary>
        [DllImport(TestMonitorStoreDllName, EntryPoint = "FinalizeResult", BestFitMapping = false)]
        public static extern int FinalizeResult(
            SafeTestMonitorStoreHandle handle,
            [MarshalAs(UnmanagedType.LPStr), In] string id);

        #endregion

        #endregion

        #region Structs

        /// <summary>
        /// Holds one key/value pair as two ANSI string pointers. CharSet.Auto does not affect these
        /// fields because each one sets LPStr explicitly. The struct is private, so only
        /// SharedProperties builds arrays of it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto), BestFitMapping(false)]
        private struct SharedProperty : IDisposable
        {
            [MarshalAs(UnmanagedType.LPStr)]
            public string Key;

            [MarshalAs(UnmanagedType.LPStr)]
            public string Value;

            public SharedProperty(KeyValuePair<string, string> kvp) : this(kvp.Key, kvp.Value) { }

            private SharedProperty(string key, string value)
            {
                Key = key;
                Value = value;
            }

            /// <summary>
            /// Nothing to release, because the struct holds only strings, which the marshaler
            /// converts, and no IntPtr of its own.
            /// </summary>
            public void Dispose()
            {
            }
        }

        /// <summary>
        /// Carries a pointer to an array of SharedProperty built from a dictionary, with the
        /// element count stored beside it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct SharedProperties : IDisposable
        {
            public IntPtr Properties;
            public UInt64 PropertiesLength;

            public SharedProperties(Dictionary<string, string> properties)
            {
                // Element order follows the dictionary's enumeration order. A null dictionary
                // makes Select throw ArgumentNullException, and an empty one gives
                // PropertiesLength 0. For example, {"a":"1","b":"2"} becomes two SharedProperty
                // elements and PropertiesLength 2.
                var arrayOfProperties = properties
                   .Select(kvp => new SharedProperty(kvp))
                   .ToList();
                Properties = arrayOfProperties.AllocateFixedSizeStructArray();
                PropertiesLength = (UInt64)arrayOfProperties.Count;
            }

            public void Dispose()
            {
                // Passes the same count back so the helper knows how many elements the pointer
                // covers. Because this is a value type, every copy shares the pointer, so only one
                // copy should be disposed.
                Properties.DeallocateFixedSizeDisposableStructArray(PropertiesLength);
            }
        }

        /// <summary>
        /// Sends the status type as its enum-member text, next to the free-form status name.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto), BestFitMapping(false)]
        public struct SharedStatus : IDisposable
        {
            [MarshalAs(UnmanagedType.LPStr)]
            public string StatusType;

            [MarshalAs(UnmanagedType.LPStr)]
            public string StatusName;

            /// <summary>
            /// A null status throws NullReferenceException here when status.StatusType is read.
            /// </summary>
            public SharedStatus(Status status) : this(EnumMemberValue(status.StatusType), status.StatusName) { }

            private SharedStatus(string statusType, string statusName)
            {
                StatusType = statusType;
                StatusName = statusName;
            }

            public void Dispose()
            {
            }

            /// <summary>
            /// Finds the EnumMemberAttribute on the enum's member. ToString gives the member name,
            /// GetMember finds that field, and the attribute's Value is returned, or null when the
            /// member has no such attribute. A value that is not a named member, such as an
            /// undefined number, makes ToString return digits. GetMember then returns an empty
            /// array, and [0] throws IndexOutOfRangeException.
            /// </summary>
            private static string EnumMemberValue(Enum enumValue)
            {
                return enumValue.GetType()
                    .GetMember(enumValue.ToString())[0]
                    .GetCustomAttributes(false)
                    .OfType<EnumMemberAttribute>()
                    .FirstOrDefault()?.Value;
            }
        }

        /// <summary>
        /// Holds the step text plus a list of parameter sets, where each set becomes its own
        /// SharedProperties with its own native array.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto), BestFitMapping(false)]
        public struct SharedStepData : IDisposable
        {
            [MarshalAs(UnmanagedType.LPStr)]
            public string Text;

            public IntPtr Parameters;

            public UInt64 ParametersLength;

            public SharedStepData(StepData data) : this(data.Text, data.Parameters) { }

            private SharedStepData(string text, List<Dictionary<string, string>> parameters)
            {
                Text = text;

                // Each SharedProperties created here allocates its own array before the outer
                // array is built from those structs. That leaves two levels of native memory. A
                // null parameters list throws ArgumentNullException in Select.
                var arrayOfParameters = parameters
                    .Select(param => new SharedProperties(param))
                    .ToList();
                Parameters = arrayOfParameters.AllocateFixedSizeStructArray();
                ParametersLength = (UInt64)arrayOfParameters.Count;
            }

            public void Dispose()
            {
                // Uses the disposable-array release because each element is itself an IDisposable
                // SharedProperties holding a pointer.
                Parameters.DeallocateFixedSizeDisposableStructArray(ParametersLength);
            }
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto), BestFitMapping(false)]
        public struct SharedNamedValue : IDisposable
        {
            [MarshalAs(UnmanagedType.LPStr)]
            public string Name;

            [MarshalAs(UnmanagedType.LPStr)]
            public string ValueJson;

            public SharedNamedValue(NamedValue namedValue) : this(namedValue.Name, namedValue.Value) { }

            private SharedNamedValue(string name, object value)
            {
                Name = name;
                // Sends the value as JSON text so that any object type fits one string field. For
                // example, 3.5 becomes 3.5, the string abc becomes "abc" with its quotes, and null
                // becomes the text null.
                ValueJson = JsonConvert.SerializeObject(value);
            }

            public void Dispose()
            {
            }
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto), BestFitMapping(false)]
        public struct SharedNamedValueArray : IDisposable
        {
            public IntPtr NamedValues;
            public UInt64 NamedValuesLength;

            public SharedNamedValueArray(List<NamedValue> namedValues)
            {
                // Each NamedValue is serialized to JSON as its element is built. A null list
                // throws ArgumentNullException, so callers below check for null first.
                var arrayOfNamedValues = namedValues.Select(value => new SharedNamedValue(value)).ToList();
                NamedValues = arrayOfNamedValues.AllocateFixedSizeStructArray();
                NamedValuesLength = (UInt64)arrayOfNamedValues.Count;
            }

            public void Dispose()
            {
                // Releases the array with the count recorded at construction, following the same
                // pattern as SharedProperties.
                NamedValues.DeallocateFixedSizeDisposableStructArray(NamedValuesLength);
            }
        }

        [SuppressMessage("Globalization", "CA1305:Specify IFormatProvider", Justification = "Suppressed to enable code analysis ruleset. Evaluate and potentially fix.")]
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto), BestFitMapping(false)]
        public struct SharedTestResult : IDisposable
        {
            /// <summary>
            /// Points to a separately allocated SharedStatus rather than holding it inline.
            /// </summary>
            public IntPtr Status;

            [MarshalAs(UnmanagedType.LPStr)]
            public string StartedAt;

            [MarshalAs(UnmanagedType.LPStr)]
            public string ProgramName;

            [MarshalAs(UnmanagedType.LPStr)]
            public string SystemId;

            [MarshalAs(UnmanagedType.LPStr)]
            public string HostName;

            [MarshalAs(UnmanagedType.LPStr)]
            public string Oper;

            [MarshalAs(UnmanagedType.LPStr)]
            public string SerialNumber;

            [MarshalAs(UnmanagedType.LPStr)]
            public string PartNumber;

            public double TotalTimeInSeconds;

            [MarshalAs(UnmanagedType.LPStr)]
            public string Keywords;

            [MarshalAs(UnmanagedType.LPStr)]
            public string FileIds;

            public SharedProperties Properties;

            /// <summary>
            /// The status is always wrapped in a new SharedStatus here, so Status is never
            /// IntPtr.Zero on this path, and a null result.Status throws NullReferenceException.
            /// The argument order must match the private constructor, not the field order.
            /// </summary>
            public SharedTestResult(ResultCreateRequest result) : this(
                new SharedStatus(result.Status),
                result.StartedAt,
                result.ProgramName,
                result.SystemId,
                result.HostName,
                result.Operator,
                result.SerialNumber,
                result.PartNumber,
                result.TotalTimeInSeconds,
                result.Keywords,
                result.Properties,
                result.FileIds)
            { }

            private SharedTestResult(
            SharedStatus? status,
            DateTime startedAt,
            String programName,
            String systemId,
            String hostName,
            String oper,
            String serialNumber,
            String partNumber,
            double totalTimeInSeconds,
            List<String> keywords,
            Dictionary<string, string> properties,
            List<String> fileIds)
            {
                Status = status.HasValue ? status.Value.AllocateFixedSizeStructPtr() : IntPtr.Zero;
                // The "o" round-trip format writes ISO 8601 with seven fractional digits and a
                // suffix that depends on DateTime.Kind: Z for Utc, an offset for Local, nothing
                // for Unspecified. It is culture-invariant, so the missing IFormatProvider does
                // not change the text.
                StartedAt = startedAt.ToString("o");
                ProgramName = programName;
                SystemId = systemId;
                HostName = hostName;
                Oper = oper;
                SerialNumber = serialNumber;
                PartNumber = partNumber;
                TotalTimeInSeconds = totalTimeInSeconds;
                // A null list stays a null string, and a non-null list is turned into one string
                // by ToWinApiInteropFormat.
                Keywords = keywords?.ToWinApiInteropFormat();
                FileIds = fileIds?.ToWinApiInteropFormat();
                // A null dictionary is replaced by an empty one, so Properties gets
                // PropertiesLength 0 instead of throwing in the SharedProperties constructor.
                Properties = properties == null ? new SharedProperties(new Dictionary<string, string>()) : new SharedProperties(properties);
            }

            /// <summary>
            /// Releases the Status block and the embedded Properties array. Disposing before the
            /// native call returns would free memory that the call still reads.
            /// </summary>
            public void Dispose()
            {
                Status.DeallocateFixedSizeDisposableStruct<SharedStatus>();
                Properties.Dispose();
            }
        }

        /// <summary>
        /// Has the same layout and ownership rules as SharedTestResult, with an Id string placed
        /// first.
        /// </summary>
        [SuppressMessage("Globalization", "CA1305:Specify IFormatProvider", Justification = "Suppressed to enable code analysis ruleset. Evaluate and potentially fix.")]
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto), BestFitMapping(false)]
        public struct SharedResultUpdateRequest : IDisposable
        {
            [MarshalAs(UnmanagedType.LPStr)]
            public string Id;

            public IntPtr Status;

            [MarshalAs(UnmanagedType.LPStr)]
            public string StartedAt;

            [MarshalAs(UnmanagedType.LPStr)]
            public string ProgramName;

            [MarshalAs(UnmanagedType.LPStr)]
            public string SystemId;

            [MarshalAs(UnmanagedType.LPStr)]
            public string HostName;

            [MarshalAs(UnmanagedType.LPStr)]
            public string Oper;

            [MarshalAs(UnmanagedType.LPStr)]
            public string SerialNumber;

            [MarshalAs(UnmanagedType.LPStr)]
            public string PartNumber;

            public double TotalTimeInSeconds;
            
            [MarshalAs(UnmanagedType.LPStr)]
            public string Keywords;

            [MarshalAs(UnmanagedType.LPStr)]
            public string FileIds;

            public SharedProperties Properties;

            /// <summary>
            /// A null status is sent as IntPtr.Zero, so the update leaves the stored status alone.
            /// </summary>
            public SharedResultUpdateRequest(ResultUpdateRequest update) : this(
                update.Id,
                update.Status == null ? (SharedStatus?)null : new SharedStatus(update.Status),
                update.StartedAt,
                update.ProgramName,
                update.SystemId,
                update.HostName,
                update.Operator,
                update.SerialNumber,
                update.PartNumber,
                update.TotalTimeInSeconds,
                update.Keywords,
                update.Properties,
                update.FileIds)
            { }

            private SharedResultUpdateRequest(
            string id,
            SharedStatus? status,
            DateTime startedAt,
            String programName,
            String systemId,
            String hostName,
            String oper,
            String serialNumber,
            String partNumber,
            double totalTimeInSeconds,
            List<String> keywords,
            Dictionary<string, string> properties,
            List<String> fileIds)
            {
                Id = id;
                Status = status.HasValue ? status.Value.AllocateFixedSizeStructPtr() : IntPtr.Zero;
                // StartedAt is a non-nullable DateTime, so unlike Status it is always formatted
                // and sent. An unset value goes out as the text of DateTime.MinValue.
                StartedAt = startedAt.ToString("o");
                ProgramName = programName;
                SystemId = systemId;
                HostName = hostName;
                Oper = oper;
                SerialNumber = serialNumber;
                PartNumber = partNumber;
                TotalTimeInSeconds = totalTimeInSeconds;
                Keywords = keywords?.ToWinApiInteropFormat();
                FileIds = fileIds?.ToWinApiInteropFormat();
                // Same null-to-empty substitution as in SharedTestResult, so an update without
                // properties still sends a count of 0.
                Properties = properties == null ? new SharedProperties(new Dictionary<string, string>()) : new SharedProperties(properties);
            }

            public void Dispose()
            {
                Status.DeallocateFixedSizeDisposableStruct<SharedStatus>();
                Properties.Dispose();
            }
        }

        /// <summary>
        /// Inputs, Outputs, Status and Data each point to a separately allocated struct. Each is
        /// IntPtr.Zero when the request's matching member is null.
        /// </summary>
        [SuppressMessage("Globalization", "CA1305:Specify IFormatProvider", Justification = "Suppressed to enable code analysis ruleset. Evaluate and potentially fix.")]
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto), BestFitMapping(false)]
        public struct SharedTestStep : IDisposable
        {
            [MarshalAs(UnmanagedType.LPStr)]
            public string StepId;

            [MarshalAs(UnmanagedType.LPStr)]
            public string ParentId;

            [MarshalAs(UnmanagedType.LPStr)]
            public string ResultId;

            [MarshalAs(UnmanagedType.LPStr)]
            public string Name;

            [MarshalAs(UnmanagedType.LPStr)]
            public string StepType;

            [MarshalAs(UnmanagedType.LPStr)]
            public string StartedAt;

            public double TotalTimeInSeconds;

            public IntPtr Inputs;

            public IntPtr Outputs;

            public IntPtr Status;

            [MarshalAs(UnmanagedType.LPStr)]
            public string DataModel;

            public IntPtr Data;

            /// <summary>
            /// The null checks run here, before any allocation. A missing member therefore never
            /// reaches the SharedNamedValueArray, SharedStatus or SharedStepData constructors,
            /// which would throw on null.
            /// </summary>
            public SharedTestStep(StepCreateRequest step) : this(
                step.StepId,
                step.ParentId,
                step.ResultId,
                step.Name,
                step.StepType,
                step.StartedAt,
                step.TotalTimeInSeconds,
                step.Inputs == null ? (SharedNamedValueArray?)null : new SharedNamedValueArray(step.Inputs),
                step.Outputs == null ? (SharedNamedValueArray?)null : new SharedNamedValueArray(step.Outputs),
                step.Status == null ? (SharedStatus?)null : new SharedStatus(step.Status),
                step.DataModel,
                step.Data == null ? (SharedStepData?)null : new SharedStepData(step.Data))
            { }

            private SharedTestStep(
            string stepId,
            string parentId,
            string resultId,
            string name,
            string stepType,
            DateTime startedAt,
            double totalTimeInSeconds,
            SharedNamedValueArray? inputs,
            SharedNamedValueArray? outputs,
            SharedStatus? status,
            string dataModel,
            SharedStepData? data)
            {
                StepId = stepId;
                ParentId = parentId;
                ResultId = resultId;
                Name = name;
                StepType = stepType;
                StartedAt = startedAt.ToString("o");
                TotalTimeInSeconds = totalTimeInSeconds;
                // Each nested struct has already allocated its own arrays in its constructor, so
                // these pointers lead to a second level of native memory.
                Inputs = inputs.HasValue ? inputs.Value.AllocateFixedSizeStructPtr() : IntPtr.Zero;
                Outputs = outputs.HasValue ? outputs.Value.AllocateFixedSizeStructPtr() : IntPtr.Zero;
                Status = status.HasValue ? status.Value.AllocateFixedSizeStructPtr() : IntPtr.Zero;
                DataModel = dataModel;
                Data = data.HasValue ? data.Value.AllocateFixedSizeStructPtr() : IntPtr.Zero;
            }

            /// <summary>
            /// Every pointer goes through the release helper, including those left at IntPtr.Zero.
            /// The type argument names the struct stored at each pointer, and it must match the
            /// type allocated in the constructor.
            /// </summary>
            public void Dispose()
            {
                Inputs.DeallocateFixedSizeDisposableStruct<SharedNamedValueArray>();
                Outputs.DeallocateFixedSizeDisposableStruct<SharedNamedValueArray>();
                Status.DeallocateFixedSizeDisposableStruct<SharedStatus>();
                Data.DeallocateFixedSizeDisposableStruct<SharedStepData>();
            }
        }

        /// <summary>
        /// Mirrors SharedTestStep without ParentId, with the same optional pointers and release
        /// rules.
        /// </summary>
        [SuppressMessage("Globalization", "CA1305:Specify IFormatProvider", Justification = "Suppressed to enable code analysis ruleset. Evaluate and potentially fix.")]
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto), BestFitMapping(false)]
        public struct SharedStepUpdateRequest : IDisposable
        {
            [MarshalAs(UnmanagedType.LPStr)]
            public string StepId;

            [MarshalAs(UnmanagedType.LPStr)]
            public string ResultId;

            [MarshalAs(UnmanagedType.LPStr)]
            public string Name;

            [MarshalAs(UnmanagedType.LPStr)]
            public string StepType;

            [MarshalAs(UnmanagedType.LPStr)]
            public string StartedAt;

            public double TotalTimeInSeconds;

            public IntPtr Inputs;

            public IntPtr Outputs;

            public IntPtr Status;

            [MarshalAs(UnmanagedType.LPStr)]
            public string DataModel;

            public IntPtr Data;

            /// <summary>
            /// Absent members become IntPtr.Zero in the same way as in SharedTestStep.
            /// </summary>
            public SharedStepUpdateRequest(StepUpdateRequest update) : this(
                update.StepId,
                update.ResultId,
                update.Name,
                update.StepType,
                update.StartedAt,
                update.TotalTimeInSeconds,
                update.Inputs == null ? (SharedNamedValueArray?)null : new SharedNamedValueArray(update.Inputs),
                update.Outputs == null ? (SharedNamedValueArray?)null : new SharedNamedValueArray(update.Outputs),
                update.Status == null ? (SharedStatus?)null : new SharedStatus(update.Status),
                update.DataModel,
                update.Data == null ? (SharedStepData?)null : new SharedStepData(update.Data))
            { }

            private SharedStepUpdateRequest(
            string stepId,
            string resultId,
            string name,
            string stepType,
            DateTime startedAt,
            double totalTimeInSeconds,
            SharedNamedValueArray? inputs,
            SharedNamedValueArray? outputs,
            SharedStatus? status,
            string dataModel, 
            SharedStepData? data)
            {
                StepId = stepId;
                ResultId = resultId;
                Name = name;
                StepType = stepType;
                StartedAt = startedAt.ToString("o");
                TotalTimeInSeconds = totalTimeInSeconds;
                Inputs = inputs.HasValue ? inputs.Value.AllocateFixedSizeStructPtr() : IntPtr.Zero;
                Outputs = outputs.HasValue ? outputs.Value.AllocateFixedSizeStructPtr() : IntPtr.Zero;
                Status = status.HasValue ? status.Value.AllocateFixedSizeStructPtr() : IntPtr.Zero;
                DataModel = dataModel;
                Data = data.HasValue ? data.Value.AllocateFixedSizeStructPtr() : IntPtr.Zero;
            }

            /// <summary>
            /// Same release sequence as SharedTestStep. Each type argument must match the struct
            /// that was allocated for that field.
            /// </summary>
            public void Dispose()
            {
                Inputs.DeallocateFixedSizeDisposableStruct<SharedNamedValueArray>();
                Outputs.DeallocateFixedSizeDisposableStruct<SharedNamedValueArray>();
                Status.DeallocateFixedSizeDisposableStruct<SharedStatus>();
                Data.DeallocateFixedSizeDisposableStruct<SharedStepData>();
            }
        }
        #endregion
    }
}
