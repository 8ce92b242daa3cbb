/*
 * Holds one email a user step asks for: the result it concerns, its recipient, template, address
 * group and strategy ids, and flags choosing the outcomes that send it.
 */
using NationalInstruments.Skyline.SkylineMessageLibrary.TestMonitorMessages;
using System;

namespace NationalInstruments.Skyline.TestMonitorClient.Steps
{
    /// <summary>
    /// Each option is its own bit, so options combine; for example, SendOnErrored | SendOnFailed is
    /// 3.
    /// </summary>
    [Flags]
    internal enum DelayedEmailOptions
    {
        None = 0,
        SendOnErrored = 1 << 0,
        SendOnFailed = 1 << 1,
        SendOnTerminated = 1 << 2,
        SendOnPassed = 1 << 3,
    }

    /// <summary>
    /// Single email from a user step
    /// </summary>
    internal struct Email
    {
        public string ResultId;
        public ResultCreateRequest Result;
        public string Address;
        public string TemplateId;
        public string AddressGroupId;
        public string NotificationStrategyId;
        public DelayedEmailOptions Options;
    }
}
