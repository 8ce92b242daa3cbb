// Stand-in for the SystemLink server: an in-memory server on a loopback port, serving the Test
// Monitor, tag, file, notification, systems management and asset routes the plug-in calls.
// Usage: SystemLinkServer.exe <port> <data file>. It prints one line per request it handles.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.SystemLink.Server
{
    internal class ServerException : Exception
    {
        public ServerException(int status, string name, string message) : base(message)
        {
            Status = status;
            Name = name;
        }

        public int Status { get; }

        public string Name { get; }
    }

    internal class Program
    {
        private readonly JObject _data;
        private readonly Dictionary<string, JObject> _results = new Dictionary<string, JObject>();
        private readonly Dictionary<string, List<JObject>> _steps = new Dictionary<string, List<JObject>>();
        private readonly Dictionary<string, JObject> _tags = new Dictionary<string, JObject>();
        private readonly Dictionary<string, JObject> _currentValues = new Dictionary<string, JObject>();
        private readonly Dictionary<string, JObject> _files = new Dictionary<string, JObject>();
        private readonly Dictionary<string, byte[]> _fileContents = new Dictionary<string, byte[]>();
        private readonly List<JObject> _emails = new List<JObject>();
        private readonly Dictionary<string, JObject> _utilizations = new Dictionary<string, JObject>();

        private Program(JObject data)
        {
            _data = data;
        }

        public static void Main(string[] args)
        {
            var program = new Program(JObject.Parse(File.ReadAllText(args[1])));
            var listener = new HttpListener();
            listener.Prefixes.Add("http://localhost:" + args[0] + "/");
            listener.Start();
            Console.WriteLine("SystemLink server stand-in listening on http://localhost:" + args[0]);
            // Requests are served one at a time on this thread, so one slow request holds up every
            // other caller; the real server handles requests concurrently.
            while (true)
            {
                program.Handle(listener.GetContext());
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var route = request.HttpMethod + " " + request.Url.AbsolutePath;
            int status = 200;
            JToken answer;
            string log;
            try
            {
                byte[] body;
                using (var memory = new MemoryStream())
                {
                    request.InputStream.CopyTo(memory);
                    body = memory.ToArray();
                }

                (answer, log) = Route(request, body);
            }
            catch (ServerException e)
            {
                status = e.Status;
                answer = new JObject { ["error"] = new JObject { ["name"] = e.Name, ["message"] = e.Message } };
                log = "refused: " + e.Name + ": " + e.Message;
            }

            Console.WriteLine(route + " -> " + status + " " + log);
            var bytes = Encoding.UTF8.GetBytes(answer.ToString(Formatting.None));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private (JToken answer, string log) Route(HttpListenerRequest request, byte[] body)
        {
            var path = Uri.UnescapeDataString(request.Url.AbsolutePath).TrimEnd('/');
            var post = request.HttpMethod == "POST";
            JObject Json() => JObject.Parse(Encoding.UTF8.GetString(body));
            Match match;

            if (post && path == "/nitestmonitor/v2/results") return CreateResults(Json());
            if (post && path == "/nitestmonitor/v2/update-results") return UpdateResults(Json());
            if (post && path == "/nitestmonitor/v2/steps") return CreateSteps(Json());
            if (post && path == "/nitestmonitor/v2/update-steps") return UpdateSteps(Json());
            if ((match = Regex.Match(path, "^/nitestmonitor/v2/results/([^/]+)$")).Success)
            {
                return (FindResult(match.Groups[1].Value), "answered result " + match.Groups[1].Value);
            }

            if (path == "/nitestmonitor/v2/steps")
            {
                var resultId = request.QueryString["resultId"];
                var steps = _steps.TryGetValue(resultId ?? string.Empty, out var list) ? list : new List<JObject>();
                return (new JObject { ["steps"] = new JArray(steps) }, "answered " + steps.Count + " steps of " + resultId);
            }

            if (post && path == "/nitag/v2/update-tags") return UpdateTags(Json());
            if (post && path == "/nitag/v2/query-tags") return QueryTags(Json());
            if (post && path == "/nitag/v2/update-current-values") return UpdateCurrentValues(Json());
            if ((match = Regex.Match(path, "^/nitag/v2/tags/(.+)/values/current$")).Success)
            {
                if (!_currentValues.TryGetValue(match.Groups[1].Value, out var value))
                {
                    throw new ServerException(404, "Skyline.Tag.NoValue", "Tag " + match.Groups[1].Value + " has no value.");
                }

                return (value, "answered " + match.Groups[1].Value + " = " + value["value"]);
            }

            if (post && path == "/nifile/v1/service-groups/Default/upload-files") return UploadFile(request.ContentType, body);
            if (path == "/nifile/v1/service-groups/Default/files")
            {
                return (new JObject { ["availableFiles"] = new JArray(_files.Values) }, "answered " + _files.Count + " files");
            }

            if ((match = Regex.Match(path, "^/nifile/v1/service-groups/Default/files/([^/]+)/data$")).Success)
            {
                var id = match.Groups[1].Value;
                if (!_fileContents.TryGetValue(id, out var content))
                {
                    throw new ServerException(404, "Skyline.File.NotFound", "File " + id + " does not exist.");
                }

                return (new JObject { ["id"] = id, ["content"] = Encoding.UTF8.GetString(content) }, "answered content of " + id);
            }

            if (path.StartsWith("/ninotification/v1/", StringComparison.Ordinal)) return Notification(path.Substring(19), post ? Json() : null);
            if (post && path == "/nisysmgmt/v1/generate-software-report") return SoftwareReport(Json());
            if (post && path == "/niapm/v1/query-assets") return AssetReport(Json());
            if (post && path == "/niapm/v1/assets/start-utilization") return StartUtilization(Json());
            if (post && path == "/niapm/v1/assets/end-utilization") return EndUtilization(Json());
            if (path == "/niapm/v1/assets/utilizations")
            {
                return (new JObject { ["utilizations"] = new JArray(_utilizations.Values) }, "answered " + _utilizations.Count + " utilizations");
            }

            throw new ServerException(404, "Skyline.NotFound", "No route " + request.HttpMethod + " " + path + ".");
        }

        private JObject FindResult(string id)
        {
            if (id == null || !_results.TryGetValue(id, out var result))
            {
                throw new ServerException(404, "Skyline.TestMonitor.ResultNotFound", "Result " + id + " does not exist.");
            }

            return result;
        }

        private (JToken, string) CreateResults(JObject body)
        {
            var created = new JArray();
            foreach (JObject result in body["results"])
            {
                var id = Guid.NewGuid().ToString();
                result["id"] = id;
                result["updatedAt"] = DateTime.UtcNow;
                foreach (var list in new[] { "keywords", "fileIds" })
                {
                    result[list] = result[list] ?? new JArray();
                }

                result["properties"] = result["properties"] ?? new JObject();
                _results[id] = result;
                _steps[id] = new List<JObject>();
                created.Add(result);
            }

            return (new JObject { ["results"] = created }, "created results " + string.Join(", ", created.Select(r => r["id"] + " (" + r["programName"] + ", " + r["status"]?["statusType"] + ")")));
        }

        /// <summary>
        /// Keywords and file ids are added, properties merged and other given fields set.
        /// </summary>
        private (JToken, string) UpdateResults(JObject body)
        {
            var updated = new JArray();
            foreach (JObject update in body["results"])
            {
                var result = FindResult((string)update["id"]);
                foreach (var field in update.Properties())
                {
                    if (field.Name == "keywords" || field.Name == "fileIds")
                    {
                        var list = (JArray)result[field.Name];
                        foreach (var item in field.Value.Where(item => !list.Any(known => JToken.DeepEquals(known, item))))
                        {
                            list.Add(item);
                        }
                    }
                    else if (field.Name == "properties")
                    {
                        ((JObject)result["properties"]).Merge(field.Value);
                    }
                    else
                    {
                        result[field.Name] = field.Value;
                    }
                }

                result["updatedAt"] = DateTime.UtcNow;
                updated.Add(result);
            }

            return (new JObject { ["results"] = updated }, "updated results " + string.Join("; ", body["results"].Select(u => u.ToString(Formatting.None))));
        }

        /// <summary>
        /// A step whose parent is not a stored step of its result is refused, with the steps after it.
        /// </summary>
        private (JToken, string) CreateSteps(JObject body)
        {
            var created = new List<string>();
            foreach (JObject step in body["steps"])
            {
                FindResult((string)step["resultId"]);
                var steps = _steps[(string)step["resultId"]];
                var parentId = (string)step["parentId"];
                if (parentId != null && !steps.Any(s => (string)s["stepId"] == parentId))
                {
                    throw new ServerException(400, "Skyline.TestMonitor.ParentNotFound",
                        "Step " + step["stepId"] + " names parent " + parentId + ", which is not a step of result " + step["resultId"] + " (created before it: " + string.Join(", ", created) + ").");
                }

                steps.Add(step);
                created.Add((string)step["stepId"]);
            }

            return (new JObject { ["steps"] = body["steps"] }, "created steps " + string.Join(", ", created));
        }

        private (JToken, string) UpdateSteps(JObject body)
        {
            foreach (JObject update in body["steps"])
            {
                FindResult((string)update["resultId"]);
                var step = _steps[(string)update["resultId"]].FirstOrDefault(s => (string)s["stepId"] == (string)update["stepId"])
                    ?? throw new ServerException(404, "Skyline.TestMonitor.StepNotFound", "Step " + update["stepId"] + " does not exist.");
                foreach (var field in update.Properties())
                {
                    step[field.Name] = field.Value;
                }
            }

            return (new JObject { ["steps"] = body["steps"] }, "updated steps " + string.Join(", ", body["steps"].Select(s => s["stepId"] + " (" + s["status"]?["statusType"] + ")")));
        }

        private (JToken, string) UpdateTags(JObject body)
        {
            foreach (JObject tag in body["tags"])
            {
                _tags[(string)tag["path"]] = tag;
            }

            return (new JObject(), "updated tags " + string.Join(", ", body["tags"].Select(t => t["path"])));
        }

        /// <summary>
        /// Tags whose path matches (* is a wildcard) and that carry every keyword and property asked for.
        /// </summary>
        private (JToken, string) QueryTags(JObject body)
        {
            var path = (string)body["path"];
            var pattern = path == null ? null : new Regex("^" + Regex.Escape(path).Replace("\\*", ".*") + "$");
            var keywords = body["keywords"]?.Values<string>().ToList() ?? new List<string>();
            var properties = (body["properties"] as JObject)?.Properties().ToList() ?? new List<JProperty>();
            var found = _tags.Values.Where(tag =>
                (pattern == null || pattern.IsMatch((string)tag["path"])) &&
                keywords.All(k => tag["keywords"]?.Values<string>().Contains(k) == true) &&
                properties.All(p => (string)tag["properties"]?[p.Name] == (string)p.Value)).ToList();
            return (new JObject { ["tags"] = new JArray(found) }, "answered " + found.Count + " tags for path " + (path ?? "*") + " keywords " + string.Join(",", keywords));
        }

        private (JToken, string) UpdateCurrentValues(JObject body)
        {
            foreach (JObject value in body["values"])
            {
                var path = (string)value["path"];
                if (!_tags.ContainsKey(path))
                {
                    throw new ServerException(404, "Skyline.Tag.NotFound", "Tag " + path + " does not exist.");
                }

                value["timestamp"] = DateTime.UtcNow;
                _currentValues[path] = value;
            }

            return (new JObject(), "wrote " + string.Join(", ", body["values"].Select(v => v["path"] + " = " + v["value"])));
        }

        /// <summary>
        /// Reads the multipart form: the part "file", and the optional JSON part "metadata".
        /// </summary>
        private (JToken, string) UploadFile(string contentType, byte[] body)
        {
            var latin1 = Encoding.GetEncoding("ISO-8859-1");
            var boundary = "--" + Regex.Match(contentType ?? string.Empty, "boundary=\"?([^\";]+)").Groups[1].Value;
            string fileName = null;
            byte[] content = null;
            var metadata = new JObject();
            foreach (var part in latin1.GetString(body).Split(new[] { boundary }, StringSplitOptions.None))
            {
                var split = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (split < 0)
                {
                    continue;
                }

                var headers = part.Substring(0, split);
                var value = part.Substring(split + 4, part.Length - split - 6);
                var name = Regex.Match(headers, "name=\"?([^\";\r]+)").Groups[1].Value;
                if (name == "file")
                {
                    fileName = Regex.Match(headers, "filename=\"?([^\";\r]+)").Groups[1].Value;
                    content = latin1.GetBytes(value);
                }
                else if (name == "metadata")
                {
                    metadata = JObject.Parse(Encoding.UTF8.GetString(latin1.GetBytes(value)));
                }
            }

            if (content == null)
            {
                throw new ServerException(400, "Skyline.File.NoFile", "The upload holds no part named file.");
            }

            var id = StoreFile(fileName, content, metadata);
            return (new JObject { ["uri"] = "/nifile/v1/service-groups/Default/files/" + id }, "stored file " + id + " " + fileName + " (" + content.Length + " bytes) for " + (metadata["minionId"] ?? "the caller"));
        }

        private string StoreFile(string name, byte[] content, JObject properties)
        {
            var id = Guid.NewGuid().ToString("N");
            properties["Name"] = name;
            _files[id] = new JObject { ["id"] = id, ["size"] = content.Length, ["properties"] = properties };
            _fileContents[id] = content;
            return id;
        }

        private (JToken, string) Notification(string route, JObject body)
        {
            switch (route)
            {
                case "message-templates":
                case "address-groups":
                case "notification-strategies":
                    var listName = Regex.Replace(route, "-(.)", m => m.Groups[1].Value.ToUpperInvariant());
                    var list = _data[listName] ?? new JArray();
                    return (new JObject { [listName] = list }, "answered " + list.Count() + " " + listName);
                case "apply-dynamic-strategy":
                    return SendEmail(body);
                case "sent-emails":
                    return (new JObject { ["emails"] = new JArray(_emails) }, "answered " + _emails.Count + " emails");
                default:
                    throw new ServerException(404, "Skyline.NotFound", "No notification route " + route + ".");
            }
        }

        /// <summary>
        /// Records the email: its recipients (given ones and the address group's), and the
        /// template's subject and body with each {{field}} replaced.
        /// </summary>
        private (JToken, string) SendEmail(JObject body)
        {
            var fields = body["messageTemplateSubstitutionFields"] as JObject ?? new JObject();
            var template = _data["messageTemplates"]?.FirstOrDefault(t => (string)t["id"] == (string)body["messageTemplateId"]);
            var group = _data["addressGroups"]?.FirstOrDefault(g => (string)g["id"] == (string)body["addressGroupId"]);
            string Render(string text) => Regex.Replace(text ?? string.Empty, "{{(\\w+)}}", m => (string)fields[m.Groups[1].Value] ?? string.Empty);
            var email = new JObject
            {
                ["to"] = new JArray((body["toAddresses"]?.Values<string>() ?? new string[0]).Concat(group?["fields"]?["toAddresses"]?.Values<string>() ?? new string[0]).Where(a => !string.IsNullOrEmpty(a))),
                ["messageTemplateId"] = body["messageTemplateId"],
                ["addressGroupId"] = body["addressGroupId"],
                ["notificationStrategyId"] = body["notificationStrategyId"],
                ["subject"] = Render((string)template?["fields"]?["subjectTemplate"]),
                ["body"] = Render((string)template?["fields"]?["bodyTemplate"]),
                ["fields"] = fields,
            };
            _emails.Add(email);
            return (new JObject(), "sent email to " + string.Join(", ", email["to"]) + ": " + email["subject"]);
        }

        private JObject FindSystem(JObject body)
        {
            var systemId = (string)body["systemId"];
            return _data["systems"]?[systemId ?? string.Empty] as JObject
                ?? throw new ServerException(404, "Skyline.Systems.NotFound", "System " + systemId + " is not managed by this server.");
        }

        /// <summary>
        /// Writes the system's software list (name,version per line) into the file store.
        /// </summary>
        private (JToken, string) SoftwareReport(JObject body)
        {
            var software = FindSystem(body)["software"] ?? new JArray();
            var csv = "Name,Version\n" + string.Concat(software.Select(s => s["name"] + "," + s["version"] + "\n"));
            var id = StoreFile("SoftwareReport-" + body["systemId"] + ".csv", Encoding.UTF8.GetBytes(csv), new JObject { ["minionId"] = body["systemId"] });
            return (new JObject { ["fileId"] = id }, "wrote software report " + id + " of " + body["systemId"] + " (" + software.Count() + " packages)");
        }

        /// <summary>
        /// Writes the system's assets as CSV, one column per field any asset has, into the file store.
        /// </summary>
        private (JToken, string) AssetReport(JObject body)
        {
            var assets = (FindSystem(body)["assets"] ?? new JArray()).Cast<JObject>().ToList();
            var columns = assets.SelectMany(a => a.Properties().Select(p => p.Name)).Distinct().ToList();
            var csv = string.Join(",", columns) + "\n" + string.Concat(assets.Select(a => string.Join(",", columns.Select(c => (string)a[c])) + "\n"));
            var id = StoreFile("AssetReport-" + body["systemId"] + ".csv", Encoding.UTF8.GetBytes(csv), new JObject { ["minionId"] = body["systemId"] });
            return (new JObject { ["fileId"] = id }, "wrote asset report " + id + " of " + body["systemId"] + " (" + assets.Count + " assets)");
        }

        private (JToken, string) StartUtilization(JObject body)
        {
            var id = (string)body["utilizationIdentifier"];
            _utilizations[id] = body;
            return (new JObject(), "started utilization " + id + " of " + body["minionId"] + " by " + body["userName"] + " for " + body["taskName"]);
        }

        private (JToken, string) EndUtilization(JObject body)
        {
            foreach (var id in body["utilizationIdentifiers"].Values<string>())
            {
                if (!_utilizations.TryGetValue(id, out var utilization))
                {
                    throw new ServerException(404, "Skyline.Assets.UtilizationNotFound", "Utilization " + id + " was never started.");
                }

                utilization["endTimestamp"] = body["utilizationTimestamp"];
            }

            return (new JObject(), "ended utilization " + string.Join(", ", body["utilizationIdentifiers"]));
        }
    }
}
