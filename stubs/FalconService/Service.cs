// Stand-in for the service that FalconWebApi.FalconApiCalls and 002's Api call, which can't be had
// here. It keeps accounts, managed users, sessions and devices in memory, loaded from
// ServiceData.xml, verifies every request's checksum and answers with <mwsResponse> documents, or
// in JSON to the JSON calls of 002's Api.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FalconService
{
    public class Service
    {
        public const string SESSIONLESS_TOKEN = "NO-TOKEN";
        public const string CLIENT_KEY = "YOUR_CLIENT_KEY";

        class ManagedUser { public string Uuid, Name; public List<string> Networks; public bool Categories, Videos, SocialMedia; }
        class Device { public string Identifier, ManagedUser, MdmStatus; public List<string> ActiveUsers = new List<string>(); public bool Supervised; }

        readonly Dictionary<string, string> accounts = new Dictionary<string, string>();
        readonly List<ManagedUser> managedUsers = new List<ManagedUser>();
        readonly Dictionary<string, string> sessions = new Dictionary<string, string>();
        readonly Dictionary<string, Device> devices = new Dictionary<string, Device>();
        readonly HttpListener listener = new HttpListener();
        readonly string address, basePath;

        /// <param name="address">The service's address, such as http://127.0.0.1:8085/api/.</param>
        public Service(string address, string dataFile)
        {
            Uri uri = new Uri(address);
            this.address = address;
            basePath = uri.AbsolutePath.EndsWith("/") ? uri.AbsolutePath : uri.AbsolutePath + "/";
            listener.Prefixes.Add(uri.GetLeftPart(UriPartial.Authority) + "/");
            XElement data = XElement.Load(dataFile);
            foreach (XElement a in data.Elements("Account"))
                accounts[(string)a.Attribute("email")] = (string)a.Attribute("password");
            foreach (XElement m in data.Elements("ManagedUser"))
            {
                XElement filter = m.Element("Filter");
                managedUsers.Add(new ManagedUser
                {
                    Uuid = (string)m.Attribute("uuid"),
                    Name = (string)m.Attribute("name"),
                    Networks = m.Elements("Network").Select(n => n.Value).ToList(),
                    Categories = (bool?)filter?.Attribute("categories") ?? false,
                    Videos = (bool?)filter?.Attribute("videos") ?? false,
                    SocialMedia = (bool?)filter?.Attribute("social_media") ?? false
                });
            }
        }

        public void Start()
        {
            listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Stop() => listener.Close();

        void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                string path = context.Request.Url.AbsolutePath;
                string api = path.StartsWith(basePath) ? path.Substring(basePath.Length) : path;
                string reply;
                bool json = body.TrimStart().StartsWith("{");
                lock (this)
                    reply = json ? HandleJson(api, body) : Handle(api, body);
                if (reply == null)
                {
                    context.Response.StatusCode = 404;
                    context.Response.ContentType = "text/plain";
                    reply = "Not found: " + path;
                }
                else
                    context.Response.ContentType = json ? "application/json" : "application/xml";
                byte[] bytes = Encoding.UTF8.GetBytes(reply);
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        string Handle(string api, string body)
        {
            XElement request;
            try { request = XElement.Parse(body).Element("String")?.Element("Request"); }
            catch (Exception) { request = null; }
            XElement checksumElement = request?.Parent.Parent.Element("Checksum");
            if (request == null || checksumElement == null)
                return IsApi(api) ? Reply("001", "The request is not an mwsRequest document") : null;
            string signed = RequestText(body), checksum = checksumElement.Value;
            string token = (string)request.Element("Session")?.Element("token");

            switch (api)
            {
                case "session/login":
                    if (checksum != CheckSum(signed, SESSIONLESS_TOKEN, CLIENT_KEY))
                        return Reply("004", "Session token is not valid");
                    string email = (string)request.Element("User")?.Element("email");
                    string password;
                    if (email == null || !accounts.TryGetValue(email, out password) || password != (string)request.Element("User").Element("password"))
                        return Reply("002", "Invalid email or password");
                    string newToken = Guid.NewGuid().ToString("N");
                    sessions[newToken] = email;
                    return Reply("000", "Success",
                        new XElement("Session", new XElement("token", newToken)),
                        new XElement("Organization", new XElement("User", new XElement("ManagedUsers",
                            managedUsers.Select(m => new XElement("ManagedUser", new XElement("uuid", m.Uuid), new XElement("name", m.Name)))))));
                case "organization/device/supervise/update":
                    return SuperviseUpdate(request, signed, checksum);
            }
            if (!IsApi(api))
                return null;
            if (token == null || !sessions.ContainsKey(token))
                return Reply("004", "Session token is not valid");
            if (checksum != CheckSum(signed, token, CLIENT_KEY))
                return Reply("003", "Checksum mismatch");

            string identifier = (string)request.Element("Device")?.Element("device_identifier");
            Device device = identifier != null && devices.ContainsKey(identifier) ? devices[identifier] : null;
            switch (api)
            {
                case "organization/device/register":
                    string uuid = (string)request.Element("ManagedUser")?.Element("uuid");
                    if (identifier == null || !managedUsers.Any(m => m.Uuid == uuid))
                        return Reply("006", "Unknown device or managed user");
                    if (device == null)
                        devices[identifier] = device = new Device { Identifier = identifier };
                    device.ManagedUser = uuid;
                    return Reply("000", "Success", DeviceElement(device));
                case "/managed_user/filter/networks/list":
                    return Reply("000", "Success", new XElement("ManagedUsers", managedUsers.Select(m =>
                        new XElement("ManagedUser", new XElement("uuid", m.Uuid),
                            new XElement("Networks", m.Networks.Select(n => new XElement("Network", new XElement("ssid", n))))))));
                case "/managed_user/filter/summary":
                    return Reply("000", "Success", new XElement("FilterSummaries", managedUsers.Select(m =>
                        new XElement("FilterSummary", new XElement("uuid", m.Uuid),
                            new XElement("categories_present", m.Categories ? "true" : "false"),
                            new XElement("videos_present", m.Videos ? "true" : "false"),
                            new XElement("social_media_present", m.SocialMedia ? "true" : "false")))));
            }
            if (device == null)
                return Reply("007", "Device is not registered");
            switch (api)
            {
                case "organization/device/update_active_user":
                    List<string> uuids = request.Element("ManagedUsers")?.Elements("ManagedUser").Select(m => (string)m.Element("uuid")).ToList() ?? new List<string>();
                    if (uuids.Count == 0 || uuids.Any(u => !managedUsers.Any(m => m.Uuid == u)))
                        return Reply("006", "Unknown managed user");
                    device.ActiveUsers = uuids;
                    return Reply("000", "Success", DeviceElement(device));
                case "organization/device/filter_token":
                    return Reply("000", "Success", new XElement("FilterTokens",
                        new[] { device.ManagedUser }.Concat(device.ActiveUsers).Distinct().Select(u =>
                            new XElement("FilterToken", new XElement("uuid", u), new XElement("token", MD5(identifier + ":" + u))))));
                case "organization/device/mdm_profile":
                    return Reply("000", "Success", new XElement("Device",
                        new XElement("device_identifier", identifier),
                        new XElement("mdm_profile_url", address + "mdm_profile/" + MD5(identifier) + ".mobileconfig")));
                default:
                    return Reply("000", "Success", DeviceElement(device));
            }
        }

        /// <summary>
        /// The supervise update carries no session: its token is the MD5 of the account's email +
        /// "SessionTokenAdmin" + the timestamp, and it is signed with that token and the client key.
        /// </summary>
        string SuperviseUpdate(XElement request, string signed, string checksum)
        {
            XElement session = request.Element("Session");
            string email = (string)session?.Element("User")?.Element("email");
            string token = (string)session?.Element("token");
            if (email == null || !accounts.ContainsKey(email) || token != MD5(email + "SessionTokenAdmin" + (string)session.Element("timestamp")))
                return Reply("004", "Session token is not valid");
            if (checksum != CheckSum(signed, token, CLIENT_KEY))
                return Reply("003", "Checksum mismatch");
            string identifier = (string)request.Element("Device")?.Element("device_identifier");
            if (identifier == null)
                return Reply("007", "No device given");
            Device device;
            if (!devices.TryGetValue(identifier, out device))
                devices[identifier] = device = new Device { Identifier = identifier };
            device.Supervised = true;
            return Reply("000", "Success", DeviceElement(device));
        }

        /// <summary>
        /// 002's Api sends {"mwsRequest":{"String":…,"Checksum":…}}, signed over the String text.
        /// </summary>
        string HandleJson(string api, string body)
        {
            const string prefix = "{\"mwsRequest\":{\"String\":";
            int end = body.LastIndexOf(",\"Checksum\":");
            JObject request;
            try { request = JObject.Parse(body); }
            catch (JsonException) { request = null; }
            if (!body.StartsWith(prefix) || end < prefix.Length || request == null)
                return api == "session/login" || api == "organization/device/supervise/update" ? JsonReply("001", "The request is not an mwsRequest document") : null;
            string signed = body.Substring(prefix.Length, end - prefix.Length);
            string checksum = (string)request["mwsRequest"]["Checksum"];
            JToken fields = request["mwsRequest"]["String"]["Request"];
            switch (api)
            {
                case "session/login":
                    if (checksum != CheckSum(signed, SESSIONLESS_TOKEN, CLIENT_KEY))
                        return JsonReply("003", "Checksum mismatch");
                    string email = (string)fields?["User"]?["email"];
                    string password;
                    if (email == null || !accounts.TryGetValue(email, out password) || MD5(password, Encoding.UTF8) != (string)fields["User"]["password"])
                        return JsonReply("002", "Invalid email or password");
                    string token = Guid.NewGuid().ToString("N");
                    sessions[token] = email;
                    return JsonReply("000", "Success", new JProperty("Session", new JObject(
                        new JProperty("token", token), new JProperty("server_time", DateTimeOffset.UtcNow.ToUnixTimeSeconds()))));
                case "organization/device/supervise/update":
                    string session = (string)fields?["Session"]?["token"];
                    if (session == null || !sessions.ContainsKey(session))
                        return JsonReply("004", "Session token is not valid");
                    if (checksum != CheckSum(signed, session, CLIENT_KEY))
                        return JsonReply("003", "Checksum mismatch");
                    string identifier = (string)fields["Device"]?["device_identifier"];
                    if (identifier == null)
                        return JsonReply("007", "No device given");
                    Device device;
                    if (!devices.TryGetValue(identifier, out device))
                        devices[identifier] = device = new Device { Identifier = identifier };
                    device.MdmStatus = (string)fields["Device"]["mdm_status"];
                    return JsonReply("000", "Success");
            }
            return null;
        }

        static string JsonReply(string code, string message, params JProperty[] content) =>
            new JObject(new JProperty("mwsResponse", new JObject(new JProperty("Status", new JObject(
                new JProperty("code", code), new JProperty("message", message))), content))).ToString(Formatting.None);

        static readonly string[] apis = { "session/login", "organization/device/mdm_profile", "organization/device/register",
            "organization/device/supervise/update", "organization/device/filter_token", "organization/device",
            "organization/device/update_active_user", "/managed_user/filter/networks/list", "/managed_user/filter/summary" };

        static bool IsApi(string api) => apis.Contains(api);

        static XElement DeviceElement(Device device) => new XElement("Device",
            new XElement("device_identifier", device.Identifier),
            new XElement("managed_user", device.ManagedUser),
            new XElement("active_managed_users", string.Join(":", device.ActiveUsers)),
            new XElement("supervised", device.Supervised ? "true" : "false"),
            new XElement("mdm_status", device.MdmStatus));

        static string Reply(string code, string message, params XElement[] content)
        {
            XDocument doc = new XDocument(new XDeclaration("1.0", "utf-8", null),
                new XElement("mwsResponse", new XElement("Status", new XElement("code", code), new XElement("message", message)), content));
            return doc.Declaration + Environment.NewLine + doc.ToString();
        }

        /// <summary>The &lt;Request&gt;…&lt;/Request&gt; text as the client signed it.</summary>
        static string RequestText(string body)
        {
            int start = body.IndexOf("<Request>"), end = body.IndexOf("</Request>");
            return start < 0 || end < start ? "" : body.Substring(start, end - start) + "</Request>";
        }

        public static string CheckSum(string data, string token, string key)
        {
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(token)))
                return BitConverter.ToString(hmac.ComputeHash(Encoding.UTF8.GetBytes(token + data + key))).Replace("-", "").ToLower();
        }

        static string MD5(string text, Encoding encoding = null)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
                return BitConverter.ToString(md5.ComputeHash((encoding ?? Encoding.ASCII).GetBytes(text))).Replace("-", "").ToLower();
        }
    }
}
