/*
 * Describes a file fetched over HTTP as a text source. OpenText downloads the whole body into a
 * string on each call and returns a reader over it. ReadTable parses that text with
 * DataProfileHelper using the descriptor's DataProfile.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using DataApp.Shared.Engine.Exchange.Source.Instance.Profile;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.FormatList;
using DataApp.Shared.Engine.FormatList.Helper;
using WelmeLio.Core.TextTable.Implementation.TableRecord;

namespace DataStream.Engine.Descriptor.Source
{
    /// <summary>
    /// A file fetched with an HTTP GET; Name is the last part of its path.
    /// </summary>
    public class SourceDescriptorHTTP : ISourceDescriptorText
    {
        private readonly Uri _uri;

        public SourceDescriptorHTTP(Uri uri, DataProfile profile)
        {
            _uri = uri;
            Profile = profile;
        }

        public string Name => Path.GetFileName(_uri.AbsolutePath);

        public string Location => new Uri(_uri, ".").ToString();

        public ISourceInstanceDescriptor Instance => new SourceInstanceProfile(Profile);

        public DataProfile Profile { get; }

        public Encoding Encoding { get; set; } = Encoding.UTF8;

        public TextReader OpenText()
        {
            using (WebClient webClient = new WebClient { Encoding = Encoding })
            {
                // The body is fully downloaded before the WebClient is disposed, so the returned
                // StringReader stays readable afterwards.
                return new StringReader(webClient.DownloadString(_uri));
            }
        }

        public RecordTable ReadTable()
        {
            return DataProfileHelper.ReadTable(Profile, OpenText());
        }
    }
}
