// The example host: plays TestStand's part so that the plug-in's jobs can be tried by hand.
//   run <run file>       runs the UUT the run file describes through the plug-in
//   panel <step type>    shows that step type's settings panel; prints the step when it closes
using System;
using System.IO;
using System.Windows.Forms;
using NationalInstruments.Skyline.TestMonitorClient.Steps;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.SeqEdit.Support;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.Skyline.TestMonitorClient.Example
{
    public static class Program
    {
        /// <summary>
        /// Only two forms are accepted, each with exactly two arguments. Any other argument list,
        /// including a third argument, prints the usage line and returns 2 without running
        /// anything.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length == 2 && args[0] == "run")
            {
                // The full path is taken so that the run file's own directory becomes the host's
                // base directory. Relative report and upload paths in the run file are then
                // resolved against it, whatever the current directory is.
                var runFile = Path.GetFullPath(args[1]);
                new TestStandHost(Console.Out, Path.GetDirectoryName(runFile)).Run(JObject.Parse(File.ReadAllText(runFile)));
                // The plug-in sends e-mails without waiting for them; TestStand would live on meanwhile.
                System.Threading.Thread.Sleep(1000);
                return 0;
            }

            if (args.Length == 2 && args[0] == "panel")
            {
                var host = new TestStandHost(Console.Out, Environment.CurrentDirectory);
                // StepProperties gives back the step's default values as JSON and the panel info
                // through its out parameter. The host converts the JSON into a container
                // PropertyObject, which the panel then reads and edits.
                var step = host.ToPropertyObject(StepProperties(args[1], out var info));
                var panel = (StepTypeSettingsPanel)info.CreatePanel();
                // The title is TextExpr parsed as a JSON token. A quoted literal such as
                // "\"Keyword\"" becomes Keyword without quotes. Text that isn't valid JSON makes
                // JToken.Parse throw before the form opens.
                var form = new Form { Text = JToken.Parse(info.TextExpr).ToString(), Width = 420, Height = 320 };
                panel.Dock = DockStyle.Fill;
                form.Controls.Add(panel);
                // The step is shown before Application.Run. Application.Run blocks until the form
                // is closed, so PrintStep afterwards prints the values as the panel left them.
                panel.ShowStep(host.Engine, step);
                Application.Run(form);
                Console.WriteLine(PrintStep(step));
                return 0;
            }

            Console.Error.WriteLine("usage: Example.exe run <run file> | panel <AddKeyword|AddProperty|SendEmail|GetTemplates|GetAddressGroups|GetNotificationStrategies|UploadFile>");
            return 2;
        }

        /// <summary>
        /// The properties that the step type gives each of its steps.
        /// </summary>
        public static JObject StepProperties(string stepType, out StepTypeEditPanelTabInfo info)
        {
            // Each case sets info and returns defaults in TestStand expression syntax. String
            // literals therefore carry their own escaped quotes, while Locals.Templates and the
            // like are variable expressions. An unknown name throws ArgumentException, which Main
            // doesn't catch.
            switch (stepType)
            {
                case "AddKeyword":
                    info = new AddKeywordStepTypeSettingsPanelInfo();
                    return new JObject { ["KeywordExpr"] = "\"nightly\"" };
                case "AddProperty":
                    info = new AddPropertyStepTypeSettingsPanelInfo();
                    return new JObject { ["KeyExpr"] = "\"Fixture\"", ["ValueExpr"] = "\"F-7\"" };
                case "SendEmail":
                    info = new EmailStepTypeSettingsPanelInfo();
                    // The id fields start empty. Only the failed and errored outcomes are switched
                    // on, besides sending immediately.
                    return new JObject
                    {
                        ["RecipientExpr"] = "\"operator@example.com\"", ["TemplateId"] = "", ["AddressGroupId"] = "", ["NotificationStrategyId"] = "",
                        ["SendImmediately"] = true, ["SendOnPassed"] = false, ["SendOnTerminated"] = false, ["SendOnFailed"] = true, ["SendOnErrored"] = true,
                    };
                case "GetTemplates":
                    info = new GetEmailTemplatesStepTypeSettingsPanelInfo();
                    return new JObject { ["OutParameterExpr"] = "Locals.Templates" };
                case "GetAddressGroups":
                    info = new GetAddressGroupsStepTypeSettingsPanelInfo();
                    return new JObject { ["OutParameterExpr"] = "Locals.AddressGroups" };
                case "GetNotificationStrategies":
                    info = new GetNotificationStrategiesStepTypeSettingsPanelInfo();
                    return new JObject { ["OutParameterExpr"] = "Locals.Strategies" };
                case "UploadFile":
                    info = new UploadFileStepTypeSettingsPanelInfo();
                    return new JObject { ["FilePathExpr"] = "\"report.txt\"", ["FileIdExpr"] = "", ["UploadById"] = false };
                default:
                    throw new ArgumentException("Unknown step type " + stepType);
            }
        }

        /// <summary>
        /// The empty lookup string addresses the step object itself. The method walks its direct
        /// subproperties by index and appends one "name = formatted value" line per property, for
        /// example KeywordExpr followed by its expression text.
        /// </summary>
        public static string PrintStep(PropertyObject step)
        {
            var text = string.Empty;
            for (int i = 0; i < step.GetNumSubProperties(string.Empty); i++)
            {
                text += step.GetNthSubPropertyName(string.Empty, i, 0) + " = " + step.GetNthSubProperty(string.Empty, i, 0).GetFormattedValue(string.Empty, 0, string.Empty, false, string.Empty) + Environment.NewLine;
            }

            return text;
        }
    }
}
