using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using Newtonsoft.Json.Linq;

namespace MyLibrary.Utility.Tests
{
    /// <summary>What a request sent back: status, headers and the body's bytes as written.</summary>
    [Serializable]
    public class SiteReply
    {
        public int Status;
        public Dictionary<string, string> Headers = new Dictionary<string, string>();
        public byte[] Body = new byte[0];

        public string Html { get { return System.Text.Encoding.UTF8.GetString(Body); } }

        /// <summary>The JSON a job page wrote into its lblOut label.</summary>
        public JObject Output
        {
            get { return JObject.Parse(Regex.Match(Html, "<span id=\"lblOut\">(.*?)</span>", RegexOptions.Singleline).Groups[1].Value); }
        }
    }

    /// <summary>
    /// The test site (Site/ in the output folder, its bin/ filled by the build) hosted in process by System.Web:
    /// each Get runs one GET request through HttpRuntime, as a web server would.
    /// </summary>
    public class TestSite : IDisposable
    {
        private readonly SiteHost _host = (SiteHost)ApplicationHost.CreateApplicationHost(
            typeof(SiteHost), "/", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Site"));

        public SiteReply Get(string pPage, string pQuery)
        {
            return _host.Get(pPage, pQuery);
        }

        public void Dispose()
        {
            _host.Unload();
        }
    }

    /// <summary>Lives in the site's application domain.</summary>
    public class SiteHost : MarshalByRefObject
    {
        public SiteReply Get(string pPage, string pQuery)
        {
            WorkerRequest request = new WorkerRequest(pPage, pQuery);
            HttpRuntime.ProcessRequest(request);
            request.Done.WaitOne(TimeSpan.FromMinutes(1));
            return request.Reply;
        }

        public void Unload()
        {
            HttpRuntime.UnloadAppDomain();
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }

    /// <summary>A SimpleWorkerRequest that keeps the status, the headers and the body's bytes whole (downloads).</summary>
    public class WorkerRequest : SimpleWorkerRequest
    {
        private readonly MemoryStream _body = new MemoryStream();
        public readonly SiteReply Reply = new SiteReply();
        public readonly ManualResetEvent Done = new ManualResetEvent(false);

        public WorkerRequest(string pPage, string pQuery) : base(pPage, pQuery, TextWriter.Null)
        {
        }

        public override void SendStatus(int statusCode, string statusDescription)
        {
            Reply.Status = statusCode;
        }

        public override void SendKnownResponseHeader(int index, string value)
        {
            Reply.Headers[GetKnownResponseHeaderName(index)] = value;
        }

        public override void SendUnknownResponseHeader(string name, string value)
        {
            Reply.Headers[name] = value;
        }

        public override void SendResponseFromMemory(byte[] data, int length)
        {
            _body.Write(data, 0, length);
        }

        public override void EndOfRequest()
        {
            Reply.Body = _body.ToArray();
            Done.Set();
        }
    }
}
