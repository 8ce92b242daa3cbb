namespace NationalInstruments.Skyline.TestMonitorClient.Errors
{
    /// <summary>
    /// Defines a class to encapsulate common output parameters used when handling TestStand errors
    /// that typically appear when those errors are thrown.
    /// </summary>
    internal class TestStandErrorTriple
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TestStandErrorTriple"/> class
        /// </summary>
        public TestStandErrorTriple(int errorCode, string errorMessage)
        {
            ErrorCode = errorCode;
            ErrorMessage = errorMessage;
        }

        /// <summary>
        /// Gets the flag indicating if an error occurred
        /// </summary>
        public bool ErrorOccurred { get; } = true;

        /// <summary>
        /// Gets the error code
        /// </summary>
        public int ErrorCode { get; }

        /// <summary>
        /// Gets the error message
        /// </summary>
        public string ErrorMessage { get; }

        /// <summary>
        /// [Deconstruction] Function that allows this object to be destructured into its composite parts
        /// </summary>
        public void Deconstruct(out bool errorOccurred, out int errorCode, out string errorMessage)
        {
            errorOccurred = ErrorOccurred;
            errorCode = ErrorCode;
            errorMessage = ErrorMessage;
        }
    }
}
