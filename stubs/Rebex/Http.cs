// Stand-in for the Rebex HTTP library (Rebex.Net.HttpRequestCreator, HttpRequest, HttpResponse,
// Proxy, TlsParameters and Rebex.LogWriterBase), with only the members the cloud connection, the web
// update and the network screens call. Each request is handed on to System.Net's HttpWebRequest;
// errors come back as the WebException messages the callers test for: "<code> <reason>" for an
// HTTP error status and "Connection attempt timed out." for a timeout.
using System;
using System.IO;
using System.Net;
using System.Net.Security;

namespace Rebex
{
    /// <summary>Receives the log lines of the requests (method, address and status; never headers or bodies).</summary>
    public abstract class LogWriterBase
    {
        protected virtual void WriteMessage(string message)
        {
        }

        internal void Write(string message)
        {
            WriteMessage(message);
        }
    }
}

namespace Rebex.Net
{
    public enum ProxyType
    {
        HttpConnect
    }

    public class Proxy
    {
        public Proxy(ProxyType proxyType, string host, int port)
        {
            ProxyType = proxyType;
            Host = host;
            Port = port;
        }

        public ProxyType ProxyType { get; private set; }
        public string Host { get; private set; }
        public int Port { get; private set; }

        internal IWebProxy ToWebProxy()
        {
            return new WebProxy(Host, Port);
        }
    }

    [Flags]
    public enum TlsVersion
    {
        None = 0,
        TLS10 = 1,
        TLS11 = 2,
        TLS12 = 4,
        TLS13 = 8
    }

    public class TlsParameters
    {
        public TlsParameters()
        {
            SslAllowedVersions = TlsVersion.TLS10 | TlsVersion.TLS11 | TlsVersion.TLS12;
        }

        public TlsVersion SslAllowedVersions { get; set; }
        public bool SslAcceptAllCertificates { get; set; }

        internal void Apply(HttpWebRequest request)
        {
            SecurityProtocolType protocols = 0;
            if ((SslAllowedVersions & TlsVersion.TLS10) != 0) protocols |= SecurityProtocolType.Tls;
            if ((SslAllowedVersions & TlsVersion.TLS11) != 0) protocols |= SecurityProtocolType.Tls11;
            if ((SslAllowedVersions & TlsVersion.TLS12) != 0) protocols |= SecurityProtocolType.Tls12;
            if ((SslAllowedVersions & TlsVersion.TLS13) != 0) protocols |= SecurityProtocolType.Tls13;
            try
            {
                ServicePointManager.SecurityProtocol = protocols;
            }
            catch (NotSupportedException)
            {
                ServicePointManager.SecurityProtocol = protocols & ~SecurityProtocolType.Tls13;
            }
            if (SslAcceptAllCertificates)
                request.ServerCertificateValidationCallback = delegate { return true; };
        }
    }

    public class HttpRequestCreator : IWebRequestCreate
    {
        private static readonly object registerLock = new object();
        private static bool registered;
        private static HttpRequestCreator current;

        public HttpRequestCreator()
        {
            Settings = new TlsParameters();
        }

        public LogWriterBase LogWriter { get; set; }
        public Proxy Proxy { get; set; }
        public TlsParameters Settings { get; set; }

        /// <summary>
        /// Makes WebRequest.Create of http and https addresses use this creator (the one registered
        /// last), with its settings at the time each request is sent.
        /// </summary>
        public void Register()
        {
            lock (registerLock)
            {
                current = this;
                if (!registered)
                {
                    IWebRequestCreate dispatcher = new Dispatcher();
                    WebRequest.RegisterPrefix("http://", dispatcher);
                    WebRequest.RegisterPrefix("https://", dispatcher);
                    registered = true;
                }
            }
        }

        public HttpRequest Create(string uri)
        {
            return new HttpRequest(this, new Uri(uri));
        }

        WebRequest IWebRequestCreate.Create(Uri uri)
        {
            return new HttpRequest(this, uri);
        }

        internal void Log(string message)
        {
            if (LogWriter != null) LogWriter.Write(message);
        }

        private class Dispatcher : IWebRequestCreate
        {
            public WebRequest Create(Uri uri)
            {
                HttpRequestCreator creator;
                lock (registerLock)
                {
                    creator = current;
                }
                return new HttpRequest(creator, uri);
            }
        }
    }

    public class HttpRequest : WebRequest
    {
        private readonly HttpRequestCreator creator;
        private readonly Uri uri;
        private readonly WebHeaderCollection headers = new WebHeaderCollection();
        private HttpWebRequest inner;
        private Func<WebResponse> pending;

        internal HttpRequest(HttpRequestCreator creator, Uri uri)
        {
            this.creator = creator;
            this.uri = uri;
            Method = "GET";
            Timeout = 100000;
            ContentLength = -1;
            AllowAutoRedirect = true;
        }

        public override Uri RequestUri { get { return uri; } }
        public override string Method { get; set; }
        public override int Timeout { get; set; }
        public override long ContentLength { get; set; }
        public override ICredentials Credentials { get; set; }
        public override WebHeaderCollection Headers { get { return headers; } set { throw new NotSupportedException(); } }
        public bool AllowAutoRedirect { get; set; }

        public override string ContentType
        {
            get { return headers["Content-Type"]; }
            set { headers["Content-Type"] = value; }
        }

        /// <summary>The System.Net request, made once with the settings and headers given so far.</summary>
        private HttpWebRequest Inner()
        {
            if (inner != null) return inner;
            HttpWebRequest r = (HttpWebRequest)WebRequest.CreateDefault(uri);
            r.Method = Method;
            r.Timeout = Timeout;
            r.ReadWriteTimeout = Timeout;
            r.AllowAutoRedirect = AllowAutoRedirect;
            r.Credentials = Credentials;
            r.Proxy = creator.Proxy != null ? creator.Proxy.ToWebProxy() : null;
            if (ContentLength >= 0) r.ContentLength = ContentLength;
            // Callers that only look at a response's status leave it open; Rebex has no per-host
            // limit of open connections that would then hold up every later request.
            r.ServicePoint.ConnectionLimit = int.MaxValue;
            foreach (string name in headers.AllKeys)
            {
                string value = headers[name];
                switch (name.ToLowerInvariant())
                {
                    case "user-agent": r.UserAgent = value; break;
                    case "content-type": r.ContentType = value; break;
                    case "accept": r.Accept = value; break;
                    case "referer": r.Referer = value; break;
                    case "content-length": r.ContentLength = long.Parse(value); break;
                    default: r.Headers[name] = value; break;
                }
            }
            creator.Settings.Apply(r);
            creator.Log("HTTP: " + Method + " " + uri.GetLeftPart(UriPartial.Path));
            inner = r;
            return r;
        }

        public override Stream GetRequestStream()
        {
            try
            {
                return Inner().GetRequestStream();
            }
            catch (WebException ex)
            {
                throw Translate(ex);
            }
        }

        public override WebResponse GetResponse()
        {
            try
            {
                HttpResponse response = new HttpResponse((HttpWebResponse)Inner().GetResponse());
                creator.Log("HTTP: " + (int)response.StatusCode + " " + uri.GetLeftPart(UriPartial.Path));
                return response;
            }
            catch (WebException ex)
            {
                throw Translate(ex);
            }
        }

        public override IAsyncResult BeginGetResponse(AsyncCallback callback, object state)
        {
            pending = GetResponse;
            return pending.BeginInvoke(callback, state);
        }

        public override WebResponse EndGetResponse(IAsyncResult asyncResult)
        {
            return pending.EndInvoke(asyncResult);
        }

        private WebException Translate(WebException ex)
        {
            HttpWebResponse failed = ex.Response as HttpWebResponse;
            WebException result;
            if (failed != null)
                result = new WebException((int)failed.StatusCode + " " + failed.StatusDescription, null,
                    WebExceptionStatus.ProtocolError, new HttpResponse(failed));
            else if (ex.Status == WebExceptionStatus.Timeout)
                result = new WebException("Connection attempt timed out.", null, WebExceptionStatus.Timeout, null);
            else
                result = new WebException(ex.Message, ex.InnerException, ex.Status, null);
            creator.Log("HTTP: " + result.Message + " " + uri.GetLeftPart(UriPartial.Path));
            return result;
        }
    }

    public class HttpResponse : WebResponse
    {
        private readonly HttpWebResponse inner;

        internal HttpResponse(HttpWebResponse inner)
        {
            this.inner = inner;
        }

        public HttpStatusCode StatusCode { get { return inner.StatusCode; } }
        public override long ContentLength { get { return inner.ContentLength; } set { throw new NotSupportedException(); } }
        public override string ContentType { get { return inner.ContentType; } set { throw new NotSupportedException(); } }
        public override WebHeaderCollection Headers { get { return inner.Headers; } }
        public override Uri ResponseUri { get { return inner.ResponseUri; } }

        public override Stream GetResponseStream()
        {
            return inner.GetResponseStream();
        }

        public override void Close()
        {
            inner.Close();
        }
    }
}
