// Stand-in for the QuickBooks Online API (not Intuit's code): HTTP listener, routing, bearer check, OAuth token endpoint, JSON/XML answers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Formatting = Newtonsoft.Json.Formatting;

namespace QboServer
{
    public class QboStandIn : IDisposable
    {
        private const string TokenPath = "/oauth2/v1/tokens/bearer";
        private const string XmlNs = "http://schema.intuit.com/finance/v3";
        private static readonly HashSet<string> XmlAttributes = new HashSet<string> { "time", "startPosition", "maxResults", "type", "code" };
        private static readonly RandomNumberGenerator Rng = RandomNumberGenerator.Create();
        private readonly Dictionary<string, Company> _companies = new Dictionary<string, Company>();
        private HttpListener _listener;
        private Thread _thread;
        private volatile bool _running;

        public QboStandIn(int port)
        {
            BaseUrl = "http://127.0.0.1:" + port;
        }

        public string BaseUrl { get; }

        public string TokenUrl => BaseUrl + TokenPath;

        public void Start()
        {
            _listener = new HttpListener();
            _listener.Prefixes.Add(BaseUrl + "/");
            _listener.Start();
            _running = true;
            _thread = new Thread(Loop) { IsBackground = true, Name = "QboStandIn" };
            _thread.Start();
        }

        public Company AddCompany(string realmId, string clientId, string clientSecret, string accessToken, string refreshToken)
        {
            var c = new Company { RealmId = realmId, ClientId = clientId, ClientSecret = clientSecret, AccessToken = accessToken, RefreshToken = refreshToken };
            lock (_companies)
            {
                _companies[realmId] = c;
            }
            return c;
        }

        public Company GetCompany(string realmId)
        {
            lock (_companies)
            {
                Company c;
                return _companies.TryGetValue(realmId ?? "", out c) ? c : null;
            }
        }

        public void Dispose()
        {
            _running = false;
            if (_listener != null)
            {
                try { _listener.Close(); } catch (ObjectDisposedException) { }
            }
            _thread?.Join(2000);
        }

        private void Loop()
        {
            while (_running)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = _listener.GetContext();
                }
                catch (Exception)
                {
                    if (!_running) return;
                    continue;
                }
                try
                {
                    Handle(ctx);
                }
                catch (Exception ex)
                {
                    try { Send(ctx, 500, "text/plain", ex.ToString()); } catch (Exception) { }
                }
            }
        }

        private void Handle(HttpListenerContext ctx)
        {
            HttpListenerRequest req = ctx.Request;
            string raw = req.RawUrl;
            int qi = raw.IndexOf('?');
            string path = qi < 0 ? raw : raw.Substring(0, qi);
            // Only the query and operation parameters are read from this. The minorversion
            // parameter, which QuickBooks Online uses to pick the response schema, has no effect
            // here.
            Dictionary<string, string> args = ParseForm(qi < 0 ? "" : raw.Substring(qi + 1));
            string body;
            using (var r = new StreamReader(req.InputStream, Encoding.UTF8))
            {
                body = r.ReadToEnd();
            }
            if (req.HttpMethod == "POST" && path == TokenPath)
            {
                RefreshTokens(ctx, req.Headers["Authorization"], ParseForm(body));
                return;
            }
            string[] parts = path.Trim('/').Split('/');
            // Only the query and entity-post routes exist. A GET of one entity by Id, which
            // QuickBooks Online serves at /v3/company/{realm}/{entity}/{id}, has five path parts
            // and gets a 404 here.
            if (parts.Length != 4 || parts[0] != "v3" || parts[1] != "company")
            {
                Send(ctx, 404, "text/plain", "Not found");
                return;
            }
            // JSON is the default unless Accept mentions xml, whereas QuickBooks Online answers in
            // XML unless JSON is requested.
            bool xml = (req.Headers["Accept"] ?? "").IndexOf("xml", StringComparison.OrdinalIgnoreCase) >= 0;
            Company c = GetCompany(parts[2]);
            int status = 200;
            JObject answer;
            try
            {
                if (c == null)
                {
                    throw QboFault.Authentication();
                }
                lock (c)
                {
                    if (req.Headers["Authorization"] != "Bearer " + c.AccessToken)
                    {
                        throw QboFault.Authentication();
                    }
                    string arg;
                    if (parts[3] == "query" && req.HttpMethod == "GET")
                    {
                        answer = c.Query(args.TryGetValue("query", out arg) ? arg : "");
                    }
                    else if (parts[3] != "query" && req.HttpMethod == "POST")
                    {
                        answer = c.Post(parts[3], ParseObject(body), args.TryGetValue("operation", out arg) ? arg : null);
                    }
                    else
                    {
                        Send(ctx, 404, "text/plain", "Not found");
                        return;
                    }
                }
            }
            catch (QboFault f)
            {
                status = f.Status;
                answer = f.ToJson();
            }
            catch (JsonException ex)
            {
                status = 400;
                answer = new QboFault(400, "Request has invalid or unsupported property", ex.Message, "2010").ToJson();
            }
            answer["time"] = DateTimeOffset.Now.ToString("yyyy-MM-dd'T'HH:mm:ss.fffzzz", CultureInfo.InvariantCulture);
            if (xml)
            {
                Send(ctx, status, "application/xml", ToXml(answer));
            }
            else
            {
                Send(ctx, status, "application/json", answer.ToString(Formatting.None));
            }
        }

        private void RefreshTokens(HttpListenerContext ctx, string authorization, Dictionary<string, string> form)
        {
            string idSecret = null;
            if (authorization != null && authorization.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                try { idSecret = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6).Trim())); } catch (FormatException) { }
            }
            string grant, refresh;
            form.TryGetValue("grant_type", out grant);
            form.TryGetValue("refresh_token", out refresh);
            List<Company> all;
            lock (_companies)
            {
                all = _companies.Values.ToList();
            }
            foreach (Company c in all)
            {
                lock (c)
                {
                    // Only the refresh_token grant is handled. The authorization_code grant, which
                    // the Intuit token endpoint also accepts, falls through to invalid_grant here.
                    if (grant == "refresh_token" && idSecret == c.ClientId + ":" + c.ClientSecret && refresh != null && refresh == c.RefreshToken)
                    {
                        c.AccessToken = NewToken(48);
                        // A new refresh token is issued on every refresh here, whereas QuickBooks
                        // Online may return the same refresh token again.
                        c.RefreshToken = NewToken(24);
                        var ok = new JObject
                        {
                            ["token_type"] = "bearer",
                            ["access_token"] = c.AccessToken,
                            ["refresh_token"] = c.RefreshToken,
                            ["expires_in"] = "3600",
                            ["x_refresh_token_expires_in"] = "8726400"
                        };
                        Send(ctx, 200, "application/json", ok.ToString(Formatting.None));
                        return;
                    }
                }
            }
            Send(ctx, 400, "application/json", "{\"error\":\"invalid_grant\"}");
        }

        private static string NewToken(int bytes)
        {
            var b = new byte[bytes];
            lock (Rng)
            {
                Rng.GetBytes(b);
            }
            return BitConverter.ToString(b).Replace("-", "");
        }

        private static Dictionary<string, string> ParseForm(string text)
        {
            var d = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string pair in text.Split('&'))
            {
                if (pair.Length == 0) continue;
                int eq = pair.IndexOf('=');
                string k = eq < 0 ? pair : pair.Substring(0, eq);
                string v = eq < 0 ? "" : pair.Substring(eq + 1);
                d[Uri.UnescapeDataString(k.Replace('+', ' '))] = Uri.UnescapeDataString(v.Replace('+', ' '));
            }
            return d;
        }

        private static JObject ParseObject(string text)
        {
            using (var r = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Decimal })
            {
                return JObject.Load(r);
            }
        }

        private static void Send(HttpListenerContext ctx, int status, string contentType, string text)
        {
            byte[] data = Encoding.UTF8.GetBytes(text);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = contentType + "; charset=UTF-8";
            ctx.Response.ContentLength64 = data.Length;
            ctx.Response.OutputStream.Write(data, 0, data.Length);
            ctx.Response.OutputStream.Close();
        }

        private static string ToXml(JObject answer)
        {
            using (var ms = new MemoryStream())
            {
                using (XmlWriter w = XmlWriter.Create(ms, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
                {
                    w.WriteStartElement("IntuitResponse", XmlNs);
                    WriteMembers(w, answer);
                    w.WriteEndElement();
                }
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }

        private static void WriteMembers(XmlWriter w, JObject o)
        {
            foreach (JProperty p in o.Properties().Where(p => XmlAttributes.Contains(p.Name) && p.Value is JValue))
            {
                w.WriteAttributeString(p.Name, XmlText(p.Value));
            }
            foreach (JProperty p in o.Properties().Where(p => !(XmlAttributes.Contains(p.Name) && p.Value is JValue)))
            {
                WriteElement(w, p.Name, p.Value);
            }
        }

        private static void WriteElement(XmlWriter w, string name, JToken token)
        {
            if (token is JArray a)
            {
                foreach (JToken t in a)
                {
                    WriteElement(w, name, t);
                }
                return;
            }
            w.WriteStartElement(name, XmlNs);
            if (token is JObject o)
            {
                WriteMembers(w, o);
            }
            else
            {
                w.WriteString(XmlText(token));
            }
            w.WriteEndElement();
        }

        private static string XmlText(JToken t)
        {
            var v = t as JValue;
            if (v == null || v.Value == null) return "";
            if (v.Type == JTokenType.Boolean) return (bool)v.Value ? "true" : "false";
            return Convert.ToString(v.Value, CultureInfo.InvariantCulture);
        }
    }
}
