using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using DataApp.Shared.Engine.FormatList;
using DataApp.Shared.Engine.FormatList.Helper;
using DataStream.Engine.Job;
using DataStream.Engine.Job.Interface;
using DataStream.Engine.Job.Rules.SourceContainer.Containers;
using DataStream.Engine.Job.Rules.SourceProfile.Profiles;
using Xunit;
using static WelmeLio.Core.Text.TextFile.TextFileEncoding;

public class Issue33Tests
{
    private class TestEnvironment : IJobEnvironment
    {
        public Func<string, DataProfile> ResolveProfile => ext => DataProfileHelper.FindFromExtension(DataProfileHelper.CreateDefaults(), ext);
    }

    [Fact]
    public void HTTPSourceIsReadInTheProfilesEncoding()
    {
        TcpListener free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        using (HttpListener listener = new HttpListener())
        {
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Task serve = Task.Run(() =>
            {
                HttpListenerContext context = listener.GetContext();
                // UTF-16 without a byte order mark or charset: only the profile's encoding reads it.
                byte[] body = new UnicodeEncoding(false, false).GetBytes("Name,City\r\nZo\u00eb,K\u00f6ln\r\n");
                context.Response.ContentType = "text/csv";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            });
            JobRules jobRules = new JobRules();
            RuleSource_HTTPRequest source = new RuleSource_HTTPRequest { Url = $"http://127.0.0.1:{port}/people.csv" };
            jobRules.SourceContainers.Add(source);
            RuleProfile_CSV profile = new RuleProfile_CSV { ContainerID = source.ID };
            profile.TextFile.Encoding = EncodingSupported.UTF16_LE;
            jobRules.SourceProfiles.Add(profile);

            var table = jobRules.CreateExecutor(new TestEnvironment()).FindSources(profile).Single().ReadTable();

            Assert.True(serve.Wait(10000));
            Assert.Equal("K\u00f6ln", table[0, 1]);
        }
    }
}
