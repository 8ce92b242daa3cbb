// Stand-in for the SystemLink client libraries NationalInstruments.SystemLink.Clients.Tag and
// .Tag.Values: tag metadata, queries and buffered current-value writes on the configured server.
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.SystemLink.Clients.Core;
using NationalInstruments.SystemLink.Clients.Tag.Values;

namespace NationalInstruments.SystemLink.Clients.Tag
{
    public enum DataType
    {
        /// <summary>
        /// This stub has only String; the SystemLink tag service also has numeric, Boolean and
        /// date-time types.
        /// </summary>
        String,
    }

    public enum RetentionType
    {
        /// <summary>
        /// The tag service also offers count-based and duration-based retention, which this stub
        /// leaves out.
        /// </summary>
        None,
        Permanent,
    }

    public class TagData
    {
        public TagData(string path, DataType dataType, IEnumerable<string> keywords, IDictionary<string, string> properties)
        {
            Path = path;
            DataType = dataType;
            Keywords = keywords?.ToList();
            Properties = properties == null ? null : new Dictionary<string, string>(properties);
        }

        public string Path { get; }

        public DataType DataType { get; }

        public List<string> Keywords { get; }

        public Dictionary<string, string> Properties { get; }

        public bool CollectAggregates { get; set; }

        public RetentionType RetentionType { get; set; }
    }

    public interface IBufferedTagWriter : IDisposable
    {
        void SendBufferedWrites();
    }

    internal class BufferedTagWriter : IBufferedTagWriter
    {
        private readonly HttpConfiguration _configuration;
        private readonly int _bufferSize;
        private readonly List<object> _values = new List<object>();

        public BufferedTagWriter(HttpConfiguration configuration, int bufferSize)
        {
            _configuration = configuration;
            _bufferSize = bufferSize;
        }

        /// <summary>
        /// Holds the value until SendBufferedWrites, or until the buffer is full.
        /// </summary>
        internal void Buffer(string path, DataType dataType, string value)
        {
            _values.Add(new { path, dataType, value });
            if (_values.Count >= _bufferSize)
            {
                SendBufferedWrites();
            }
        }

        public void SendBufferedWrites()
        {
            if (_values.Count == 0)
            {
                return;
            }

            var values = _values.ToList();
            _values.Clear();
            JsonHttp.Post(_configuration, "nitag/v2/update-current-values", new { values });
        }

        public void Dispose()
        {
        }
    }

    public class TagManager : IDisposable
    {
        private readonly HttpConfiguration _configuration = new HttpConfigurationManager().GetConfiguration();

        public IBufferedTagWriter CreateWriter(int bufferSize)
        {
            return new BufferedTagWriter(_configuration, bufferSize);
        }

        /// <summary>
        /// Tags whose path matches (with * wildcards) and that carry every keyword and property
        /// given; a null filter matches all. Answers one page.
        /// </summary>
        public IEnumerable<IList<TagData>> Query(string path, IEnumerable<string> keywords, IDictionary<string, string> properties)
        {
            var answer = JsonHttp.Post(_configuration, "nitag/v2/query-tags", new { path, keywords, properties });
            yield return answer["tags"].ToObject<List<TagData>>(JsonHttp.Serializer);
        }

        public void Update(IEnumerable<TagData> tags)
        {
            JsonHttp.Post(_configuration, "nitag/v2/update-tags", new { tags = tags.ToList() });
        }

        public void Dispose()
        {
        }
    }
}

namespace NationalInstruments.SystemLink.Clients.Tag.Values
{
    public class StringTagValueWriter
    {
        private readonly BufferedTagWriter _writer;
        private readonly string _path;

        public StringTagValueWriter(IBufferedTagWriter writer, TagData tag) : this(writer, tag.Path)
        {
        }

        public StringTagValueWriter(IBufferedTagWriter writer, string path)
        {
            _writer = (BufferedTagWriter)writer;
            _path = path;
        }

        public void Write(string value)
        {
            _writer.Buffer(_path, DataType.String, value);
        }
    }
}
