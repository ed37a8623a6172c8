/*
 * Builds checksummed XML requests for a fixed set of web service endpoints, sends each through
 * dataTransmission.sendData with an endpoint path, and fills count or label fields on some of the
 * returned mwsResponse objects. Each public call stores its inputs in instance fields through the
 * set methods and writes the caller's token into the ValtedorUtility singleton. It then calls a
 * builder that reads those fields. Every builder serializes the request once, cuts out the Request
 * element text, computes a checksum over that text, and serializes again with the checksum
 * attached. Every step appends a line to FalconWebAPILog.txt, a relative path resolved against the
 * process's current directory.
 */
using System;
using System.Linq;
using System.Text;
using Falcon;
using FalconWebApiRequest;
using FalconWebApiResponse;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;

namespace FalconWebApi
{
    /// <summary>
    /// Stateful client object: the fields below carry data from a public call into the builder it
    /// invokes, so each call on one instance overwrites what the previous call left there.
    /// </summary>
    public class FalconApiCalls
    {
        /// <summary>
        /// Request object being assembled; every builder replaces it with a fresh instance, so
        /// nothing carries over from a previous request except the shared user, client, device and
        /// managed-user fields.
        /// </summary>
        mwsRequest mwsRequest;
        /// <summary>
        /// Holds the most recent login response; only doLogin writes it, and the other calls return
        /// a local response instead.
        /// </summary>
        mwsResponse response;
        /// <summary>
        /// The user, client, device and managed-user fields are written only by the set methods,
        /// and the builders read whatever was stored last, even if it came from an earlier call.
        /// </summary>
        mwsRequestStringRequestUser user;
        mwsRequestStringRequestClient client;
        mwsRequestStringRequestSession session;
        mwsRequestStringRequestDevice device;
        mwsRequestStringRequestManagedUser managedUser;
        mwsRequestStringRequestManagedUser1[] managedUserArray;
        /// <summary>
        /// Serializer helper; each builder creates a new one for both its first and its final
        /// serialization.
        /// </summary>
        XmlSerialization xml;
        /// <summary>
        /// Reference to the ValtedorUtility singleton. getLoginReq reads it without assigning it,
        /// so it depends on doLogin assigning getInstance first; the other builders fetch the
        /// instance themselves.
        /// </summary>
        ValtedorUtility valtedorUtility;
        /// <summary>
        /// Created anew before each send; sendData takes an endpoint path relative to whatever base
        /// it uses and returns the parsed mwsResponse.
        /// </summary>
        dataTransmission dataTransfer;

        /// <summary>
        /// These hold the last serialized request for each endpoint, overwritten on every call of
        /// the matching public method.
        /// </summary>
        private string loginReq;
        private string listAllManagedUsersReq;
        private string getMdmProfileForHashReq;
        private string getDeviceInfoReq;
        private string registerDeviceReq;
        private string superviseUpdateReq;
        private string getFilterTokenReq;
        private string updateActiveUserReq;
        private string exemptedNetworksListReq;
        private string filterSummariesReq;


        /// <summary>
        /// Returns the text before the first occurrence of pos, or "" when pos is absent;
        /// before("ab&lt;Request&gt;cd", "&lt;Request&gt;") gives "ab". An empty pos matches at
        /// index 0 and also yields "".
        /// </summary>
        public string before(string input, string pos)
        {
            int i = input.IndexOf(pos);
            if (i == -1) return "";
            return input.Substring(0, i);
        }
        /// <summary>
        /// Returns the text after the first occurrence of pos, skipping pos itself;
        /// after("ab&lt;Request&gt;cd", "&lt;Request&gt;") gives "cd", and an absent pos gives "".
        /// The builders rely on this to drop everything ahead of the Request element.
        /// </summary>
        public string after(string input, string pos)
        {
            int i = input.IndexOf(pos);
            if (i == -1) return "";
            return input.Substring(i + pos.Length);
        }
        /// <summary>
        /// Each set method logs the value's ToString output with a timestamp before storing it, so
        /// a null argument throws here and the field keeps its old value.
        /// </summary>
        private void setUser(mwsRequestStringRequestUser u)
        {
            System.IO.File.AppendAllText("FalconWebAPILog.txt", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " setUser()" + Environment.NewLine + u.ToString() + Environment.NewLine);
            user = u;
        }

        private void setClient(mwsRequestStringRequestClient c)
        {
            System.IO.File.AppendAllText("FalconWebAPILog.txt", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " setClient()" + Environment.NewLine + c.ToString() + Environment.NewLine);
            client = c;
        }
       
        private void setDevice(mwsRequestStringRequestDevice d)
        {
            System.IO.File.AppendAllText("FalconWebAPILog.txt", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " setDevice()" + Environment.NewLine + d.ToString() + Environment.NewLine);
            device = d;
        }

        private void setManagedUser(mwsRequestStringRequestManagedUser muser)
        {
            System.IO.File.AppendAllText("FalconWebAPILog.txt", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " setManagedUser()" + Environment.NewLine + muser.ToString() + Environment.NewLine);
            managedUser = muser;
        }

        /// <summary>
        /// Stores the array built by UpdateActiveUser for getUpdateActiveUserReq to attach. The log
        /// line contains the array's ToString output rather than the individual uuids.
        /// </summary>
        private void setManagedUserArray(mwsRequestStringRequestManagedUser1 [] muser)
        {
            System.IO.File.AppendAllText("FalconWebAPILog.txt", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " setManagedUser()" + Environment.NewLine + muser.ToString() + Environment.NewLine);
            managedUserArray = muser;
        }
        /// <summary>
        /// Order matters: removing CRLF followed by six spaces first strips the indentation
        /// together with the line break. Removing plain CRLF first would leave the six spaces
        /// behind. Example: "&lt;a&gt;\r\n      &lt;b&gt;\r\n" becomes "&lt;a&gt;&lt;b&gt;\r\n" and
        /// then "&lt;a&gt;&lt;b&gt;".
        /// </summary>
        private string removeTabAndNewLine(string data)
        {
            data = data.Replace("\r\n      ", "");
            data = data.Replace("\r\n", "");
            return data;
        }
        /// <summary>
        /// Login request: carries only the user and client stored by doLogin, and no session,
        /// because a token does not yet exist at this point.
        /// </summary>
        private string getLoginReq()
        {
            System.IO.File.AppendAllText("FalconWebAPILog.txt", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " getLoginReq()" + Environment.NewLine);
            // The nested String and Request objects must exist before the user and client are
            // attached, or the assignments below would throw.
            mwsRequest = new mwsRequest();
            mwsRequest.String = new mwsRequestString();
            mwsRequest.String.Request = new mwsRequestStringRequest();
            mwsRequest.String.Request.User = user;
            mwsRequest.String.Request.Client = client;
            
            xml = new XmlSerialization();
            // First serialization, without a checksum, used only to get the exact Request element
            // text that the checksum covers.
            string req = xml.serializeRequest(mwsRequest);
            
            // These four steps keep text from the first "<Request>" through the first
            // "</Request>". Example: "<x><Request><U/></Request></x>" becomes
            // "<U/></Request></x>", then "<Request><U/></Request></x>", then "<Request><U/>", then
            // "<Request><U/></Request>". If no Request tag appears, the result is just
            // "</Request>".
            req = after(req, "<Request>");
            req = "<Request>" + req;
            req = before(req, "</Request>");
            req += "</Request>";
            // The checksum is computed over the Request element alone and then stored outside it,
            // so the final serialization does not change the text that was hashed.
            mwsRequest.Checksum = valtedorUtility.getCheckSum(req);
            System.IO.File.AppendAllText("FalconWebAPILog.txt", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " Data:" + Environment.NewLine + ValtedorUtility.hideSecrets(req) + Environment.NewLine);
            xml = new XmlSerialization();
            // Second serialization with Checksum filled in; this string is what gets sent.
            return xml.serializeRequest(mwsRequest);
        }
        /// <summary>
        /// Session-only request: the token comes from the singleton, so a caller must have stored a
        /// token with setToken first. The structure and checksum steps match getLoginReq.
        /// </summary>
        private string listAllManagedUsersmwsRequest()
        {
            mwsRequest = new mwsRequest();
            mwsRequest.String = new mwsRequestString();
            mwsRequest.String.Request = new mwsRequestStringRequest();
            // Here and in the later builders the singleton is fetched fresh rather than relying on
            // an earlier assignment to the field.
            valtedorUtility = ValtedorUtility.getInstance;
            session = new mwsRequestStringRequestSession();
            session.token = valtedorUtility.getToken();
            mwsRequest.String.Request.Session = session;
            xml = new XmlSerialization();
            string req = xml.serializeRequest(mwsRequest);

            req = after(req, "<Request>");
            req = "<Request>" + req;
            req = before(req, "</Request>");
            req += "</Request>";
            mwsRequest.Checksum = valtedorUtility.getCheckSum(req);
            System.IO.File.AppendAllText("FalconWebAPILog.txt", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " Data:" + Environment.NewLine + ValtedorUtility.hideSecrets(req) + Environment.NewLine);
            xml = new XmlSerialization();
            return xml.serializeRequest(mwsRequest);
        }
        /// <summary>
        /// Session plus the device stored by GetMdmProfileForHash. The token itself is not logged,
        /// only a placeholder line marking that it was set.
        /// </summary>
        private string getMdmProfileForHashmwsRequest()
        {
            System.IO.File.AppendAllText("FalconWebAPILog.txt", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " getMdmProfileForHashmwsRequest:" + Environment.NewLine);
            mwsRequest = new mwsRequest();
            mwsRequest.String = new mwsRequestString();
            mwsRequest.String.Request = new mwsRequestStringRequest();
            valtedorUtility = ValtedorUtility.getInstance;
            session = new mwsRequestStringRequestSession();
            session.token = valtedorUtility.getToken();
            System.IO.File.AppendAllText("FalconWebAPILog.txt", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " getMdmProfileForHashmwsRequest: Token" + Environment.NewLine + "[hidden]" + Environment.NewLine);
            mwsRequest.String.Request.Session = session;
            // The device comes from the shared field, so this request carries whatever setDevice
            // stored last.
            mwsRequest.String.Request.Device = device;
            xml = new XmlSerialization();
            string req = xml.serializeRequest(mwsRequest);

            req = after(req, "<Request>");
            req = "<Request>" + req;
            req = before(req, "</Request>");
            req += "</Request>";
            mwsRequest.Checksum = valtedorUtility.getCheckSum(req);
            System.IO.File.AppendAllText("FalconWebAPILog.txt", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " Data:" + Environment.NewLine + ValtedorUtility.hideSecrets(req) + Environment.NewLine);
            xml = new XmlSerialization();
            return xml.serializeRequest(mwsRequest);
        }

        /// <summary>
        /// Session, device and managed user, all taken from fields that RegisterDevice sets
        /// immediately before calling this.
        /// </summary>
        public string registerDevicemwsRequest()
        {
            System.IO.File.AppendAllText("FalconWebAPILog.txt", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " registerDevicemwsRequest:" + Environment.NewLine);
            mwsRequest = new mwsRequest();
            mwsRequest.String = new mwsRequestString();
            mwsRequest.String.Request = new mwsRequestStringRequest();
            valtedorUtility = ValtedorUtility.getInstance;
            session = new mwsRequestStringRequestSession();
            session.token = valtedorUtility.getToken();
            System.IO.File.AppendAllText("FalconWebAPILog.txt", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " registerDevicemwsRequest: Token" + Environment.NewLine + "[hidden]" + Environment.NewLine);
            mwsRequest.String.Request.Session = session;
            mwsRequest.String.Request.Device = device;
            // Attaches the single managed user stored by setManagedUser, separate from the
            // ManagedUsers array used by getUpdateActiveUserReq.
            mwsRequest.String.Request.ManagedUser = managedUser;
            xml = new XmlSerialization();
            string req = xml.serializeRequest(mwsRequest);

            req = after(req, "<Request>");
            req = "<Request>" + req;
            req = before(req, "</Request>");
            req += "</Request>";
            mwsRequest.Checksum = valtedorUtility.getCheckSum(req);
            System.IO.File.AppendAllText("FalconWebAPILog.txt", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " Data:" + Environment.NewLine + ValtedorUtility.hideSecrets(req) + Environment.NewLine);
            xml = new XmlSerialization();
            return xml.serializeRequest(mwsRequest);
        }

        /// <summary>
        /// Hashes the ASCII bytes of input with MD5 and returns 32 uppercase hex characters.
        /// Characters outside ASCII are encoded as '?' by Encoding.ASCII, so strings differing only
        /// in those characters hash the same.
        /// </summary>
        public static string GetMD5(string input)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] data = System.Text.Encoding.ASCII.GetBytes(input);
                byte[] hash = md5.ComputeHash(data);
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < hash.Length; i++)
                {
                    // "X2" pads each byte to two hex digits, so a byte of 10 becomes "0A" rather
                    // than "A".
                    sb.Append(hash[i].ToString("X2"));
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Supervise request: unlike the other builders it ignores the singleton token and derives
        /// its own session token from the user email and the current time. It also copies client
        /// identity and version into the session and needs user, client and device all set by
        /// SuperviseUpdate.
        /// </summary>
        public string getSuperviseUpdatemwsRequest()
        {
            System.IO.File.AppendAllText("FalconWebAPILog.txt", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " getSuperviseUpdatemwsRequest()" + Environment.NewLine);
            mwsRequest = new mwsRequest();
            mwsRequest.String = new mwsRequestString();
            mwsRequest.String.Request = new mwsRequestStringRequest();
            // Seconds since 1970-01-01 in UTC, truncated to int; the same value is used for the
            // session token, the session timestamp and the device timestamp.
            TimeSpan span = (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0));
            int unixTimestamp = (int)span.TotalSeconds;
            valtedorUtility = ValtedorUtility.getInstance;
            session = new mwsRequestStringRequestSession();
            // Token input is the email, then the literal "SessionTokenAdmin", then the timestamp.
            // For email e and timestamp 1700000000 the string is "eSessionTokenAdmin1700000000",
            // and its MD5 hex is lowercased below.
            string str = user.email.ToString() + "SessionTokenAdmin" + unixTimestamp.ToString();
            string checkSum = GetMD5(str);
            session.token = checkSum.ToLower();
            // The timestamp travels with the token so the receiver can form the same hash input
            // from the email and timestamp.
            session.timestamp = unixTimestamp.ToString();
            session.User = new mwsRequestStringRequestSessionUser();
            session.User.email = user.email;
            session.Client = new mwsRequestStringRequestSessionClient();
            session.Client.identity = client.identity;
            session.Client.version = client.version;
            System.IO.File.AppendAllText("FalconWebAPILog.txt", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " getSuperviseUpdatemwsRequest: Token" + Environment.NewLine + "[hidden]" + Environment.NewLine);
            mwsRequest.String.Request.Session = session;
            // Writes the timestamp onto the stored device object, so it is part of the Request
            // text hashed below.
            device.timestamp = unixTimestamp.ToString();
            mwsRequest.String.Request.Device = device;
            xml = new XmlSerialization();
            string req = xml.serializeRequest(mwsRequest);

            req = after(req, "<Request>");
            req = "<Request>" + req;
            req = before(req, "</Request>");
            req += "</Request>";
            // Uses the supervise checksum, which also takes the lowercased session token and the
            // client key, instead of the plain getCheckSum used by the other builders.
            mwsRequest.Checksum = valtedorUtility.getSuperviseCheckSum(req, checkSum.ToLower(),client.key);
            System.IO.File.AppendAllText("FalconWebAPILog.txt", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " Data:" + Environment.NewLine + ValtedorUtility.hideSecrets(req) + Environment.NewLine);
            xml = new XmlSerialization();
            return xml.serializeRequest(mwsRequest);
        }

        /// <summary>
        /// Session plus the stored device, built for GetFilterToken; the structure and checksum
        /// steps match getMdmProfileForHashmwsRequest.
        /// </summary>
        public string getFilterTokenmwsRequest()
        {
            System.IO.File.AppendAllText("FalconWebAPILog.txt", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " getFilterTokenmwsRequest:" + Environment.NewLine);
            mwsRequest = new mwsRequest();
            mwsRequest.String = new mwsRequestString();
            mwsRequest.String.Request = new mwsRequestStringRequest();
            valtedorUtility = ValtedorUtility.getInstance;
            session = new mwsRequestStringRequestSession();
            session.token = valtedorUtility.getToken();
            System.IO.File.AppendAllText("FalconWebAPILog.txt", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " getFilterTokenmwsRequest: Token" + Environment.NewLine + "[hidden]" + Environment.NewLine);
            mwsRequest.String.Request.Session = session;
            mwsRequest.String.Request.Device = device;
            xml = new XmlSerialization();
            string req = xml.serializeRequest(mwsRequest);

            req = after(req, "<Request>");
            req = "<Request>" + req;
            req = before(req, "</Request>");
            req += "</Request>";
            mwsRequest.Checksum = valtedorUtility.getCheckSum(req);
            System.IO.File.AppendAllText("FalconWebAPILog.txt", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " Data:" + Environment.NewLine + ValtedorUtility.hideSecrets(req) + Environment.NewLine);
            xml = new XmlSerialization();
            return xml.serializeRequest(mwsRequest);
        }

        /// <summary>
        /// Session, device and the managedUserArray field, which UpdateActiveUser fills just before
        /// calling this. Its log lines reuse the filter-token labels.
        /// </summary>
        public string getUpdateActiveUserReq(int size)
        {
            System.IO.File.AppendAllText("FalconWebAPILog.txt", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " getFilterTokenmwsRequest:" + Environment.NewLine);
            mwsRequest = new mwsRequest();
            mwsRequest.String = new mwsRequestString();
            mwsRequest.String.Request = new mwsRequestStringRequest();
            valtedorUtility = ValtedorUtility.getInstance;
            session = new mwsRequestStringRequestSession();
            session.token = valtedorUtility.getToken();
            System.IO.File.AppendAllText("FalconWebAPILog.txt", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " getFilterTokenmwsRequest: Token" + Environment.NewLine + "[hidden]" + Environment.NewLine);
            mwsRequest.String.Request.Session = session; 
            mwsRequest.String.Request.Device = device;
            mwsRequest.String.Request.ManagedUsers = new mwsRequestStringRequestManagedUser1[size];
            // ManagedUsers ends up as the array stored by setManagedUserArray, one entry per uuid.
            mwsRequest.String.Request.ManagedUsers = managedUserArray;
            xml = new XmlSerialization();
            string req = xml.serializeRequest(mwsRequest);

            req = after(req, "<Request>");
            req = "<Request>" + req;
            req = before(req, "</Request>");
            req += "</Request>";
            mwsRequest.Checksum = valtedorUtility.getCheckSum(req);
            System.IO.File.AppendAllText("FalconWebAPILog.txt", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " Data:" + Environment.NewLine + ValtedorUtility.hideSecrets(req) + Environment.NewLine);
            xml = new XmlSerialization();
            return xml.serializeRequest(mwsRequest);
        }

        /// <summary>
        /// Session-only request for GetExemptedNetworksList; the token must already be in the
        /// singleton.
        /// </summary>
        public string getExemptedNetworksListReq()
        {
            System.IO.File.AppendAllText("FalconWebAPILog.txt", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " getExemptedNetworksListReq:" + Environment.NewLine);
            mwsRequest = new mwsRequest();
            mwsRequest.String = new mwsRequestString();
            mwsRequest.String.Request = new mwsRequestStringRequest();
            valtedorUtility = ValtedorUtility.getInstance;
            session = new mwsRequestStringRequestSession();
            session.token = valtedorUtility.getToken();
            System.IO.File.AppendAllText("FalconWebAPILog.txt", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " getExemptedNetworksListReq: Token" + Environment.NewLine + "[hidden]" + Environment.NewLine);
            mwsRequest.String.Request.Session = session;
            xml = new XmlSerialization();
            string req = xml.serializeRequest(mwsRequest);

            req = after(req, "<Request>");
            req = "<Request>" + req;
            req = before(req, "</Request>");
            req += "</Request>";
            mwsRequest.Checksum = valtedorUtility.getCheckSum(req);
            System.IO.File.AppendAllText("FalconWebAPILog.txt", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " Data:" + Environment.NewLine + ValtedorUtility.hideSecrets(req) + Environment.NewLine);
            xml = new XmlSerialization();
            return xml.serializeRequest(mwsRequest);
        }

         /// <summary>
         /// Session-only request for GetFilterSummaries, built the same way as
         /// getExemptedNetworksListReq.
         /// </summary>
         public string getFilterSummariesReq()
        {
            System.IO.File.AppendAllText("FalconWebAPILog.txt", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " getFilterSummariesReq:" + Environment.NewLine);
            mwsRequest = new mwsRequest();
            mwsRequest.String = new mwsRequestString();
            mwsRequest.String.Request = new mwsRequestStringRequest();
            valtedorUtility = ValtedorUtility.getInstance;
            session = new mwsRequestStringRequestSession();
            session.token = valtedorUtility.getToken();
            System.IO.File.AppendAllText("FalconWebAPILog.txt", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " getFilterSummariesReq: Token" + Environment.NewLine + "[hidden]" + Environment.NewLine);
            mwsRequest.String.Request.Session = session;
            xml = new XmlSerialization();
            string req = xml.serializeRequest(mwsRequest);

            req = after(req, "<Request>");
            req = "<Request>" + req;
            req = before(req, "</Request>");
            req += "</Request>";
            mwsRequest.Checksum = valtedorUtility.getCheckSum(req);
            System.IO.File.AppendAllText("FalconWebAPILog.txt", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " Data:" + Environment.NewLine + ValtedorUtility.hideSecrets(req) + Environment.NewLine);
            xml = new XmlSerialization();
            return xml.serializeRequest(mwsRequest);
        }

        /// <summary>
        /// Session plus the stored device, built for GetDeviceInfo.
        /// </summary>
        public string getDeviceInfomwsRequest()
        {
            System.IO.File.AppendAllText("FalconWebAPILog.txt", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " getDeviceInfomwsRequest:" + Environment.NewLine);
            mwsRequest = new mwsRequest();
            mwsRequest.String = new mwsRequestString();
            mwsRequest.String.Request = new mwsRequestStringRequest();
            valtedorUtility = ValtedorUtility.getInstance;
            session = new mwsRequestStringRequestSession();
            session.token = valtedorUtility.getToken();
            System.IO.File.AppendAllText("FalconWebAPILog.txt", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " getDeviceInfomwsRequest: Token" + Environment.NewLine + "[hidden]" + Environment.NewLine);
            mwsRequest.String.Request.Session = session;
            mwsRequest.String.Request.Device = device;
            xml = new XmlSerialization();
            string req = xml.serializeRequest(mwsRequest);

            req = after(req, "<Request>");
            req = "<Request>" + req;
            req = before(req, "</Request>");
            req += "</Request>";
            mwsRequest.Checksum = valtedorUtility.getCheckSum(req);
            System.IO.File.AppendAllText("FalconWebAPILog.txt", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " Data:" + Environment.NewLine + ValtedorUtility.hideSecrets(req) + Environment.NewLine);
            xml = new XmlSerialization();
            return xml.serializeRequest(mwsRequest);
        }

        /// <summary>
        /// Logs in with the given user and client. A status code of "000" stores the returned
        /// session token in the singleton, and "004" stores ValtedorUtility.SESSIONLESS_TOKEN. Any
        /// other code, or a null code, leaves the singleton token unchanged. The response is
        /// returned in every case.
        /// </summary>
        public mwsResponse doLogin(mwsRequestStringRequestUser user, mwsRequestStringRequestClient c)
        {
            setUser(user);
            setClient(c);
            // Must run before getLoginReq, which reads the valtedorUtility field without fetching
            // it.
            valtedorUtility = ValtedorUtility.getInstance;
            loginReq = getLoginReq();
            System.IO.File.AppendAllText("FalconWebAPILog.txt", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " LoginRequest:" + Environment.NewLine + ValtedorUtility.hideSecrets(loginReq) + Environment.NewLine);
            dataTransfer = new dataTransmission();
            response = dataTransfer.sendData("session/login", loginReq);
            // The count and token handling below runs only when a status code came back.
            if (response.Status.code != null)
            {
                if (response.Status.code.Equals("000"))
                {
                    // Later calls receive their token as a parameter, but this stores the login
                    // token so the builders can read it through getToken.
                    valtedorUtility.setToken(response.Session.token);
                    // The managed-user count is written back as a string into length, for example
                    // "3" for three entries, and "0" when the list is null.
                    if (response.Organization.User.ManagedUsers.ManagedUser != null)
                        response.Organization.User.ManagedUsers.length = response.Organization.User.ManagedUsers.ManagedUser.Count().ToString();
                    else
                        response.Organization.User.ManagedUsers.length = "0";
                    System.IO.File.AppendAllText("FalconWebAPILog.txt", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " ManagedUsersCount:" + Environment.NewLine + response.Organization.User.ManagedUsers.length + Environment.NewLine);

                }
                else if (response.Status.code.Equals("004"))
                {
                    // Code "004" replaces the token with the sessionless constant rather than
                    // leaving a previous session's token in place.
                    valtedorUtility.setToken(ValtedorUtility.SESSIONLESS_TOKEN);
                }
            }
            return response;
        }


        /// <summary>
        /// Requests the MDM profile for a device; the token argument overwrites the singleton
        /// token, which then persists for later builders on any instance that read it.
        /// </summary>
        public mwsResponse GetMdmProfileForHash(mwsRequestStringRequestDevice dev, string token)
        {
            setDevice(dev);
            valtedorUtility = ValtedorUtility.getInstance;
            // setToken must precede the builder call, because the builder reads the token back
            // through getToken.
            valtedorUtility.setToken(token);
            getMdmProfileForHashReq = getMdmProfileForHashmwsRequest();
            System.IO.File.AppendAllText("FalconWebAPILog.txt", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " MDMProfileRequest:" + Environment.NewLine + ValtedorUtility.hideSecrets(getMdmProfileForHashReq) + Environment.NewLine);
            dataTransfer = new dataTransmission();
            mwsResponse res = dataTransfer.sendData("organization/device/mdm_profile", getMdmProfileForHashReq);
            // The null-conditional operator logs an empty URL instead of throwing when the
            // response has no Device element.
            System.IO.File.AppendAllText("FalconWebAPILog.txt", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " MDMProfileURL:" + Environment.NewLine + res.Device?.mdm_profile_url + Environment.NewLine);
            return res;
        }

        /// <summary>
        /// Registers a device for a managed user; same token handling as GetMdmProfileForHash, and
        /// the request itself is not logged here.
        /// </summary>
        public mwsResponse RegisterDevice(mwsRequestStringRequestDevice dev, mwsRequestStringRequestManagedUser mUser, string token)
        {
            setDevice(dev);
            setManagedUser(mUser);
            valtedorUtility = ValtedorUtility.getInstance;
            valtedorUtility.setToken(token);
            registerDeviceReq = registerDevicemwsRequest();
            dataTransfer = new dataTransmission();
            mwsResponse res = dataTransfer.sendData("organization/device/register", registerDeviceReq);
            return res;
        }

        /// <summary>
        /// Takes no token: the supervise builder computes its own from the user email and the
        /// current time, so the singleton token is neither read nor changed.
        /// </summary>
        public mwsResponse SuperviseUpdate(mwsRequestStringRequestUser user, mwsRequestStringRequestClient c, mwsRequestStringRequestDevice d)
        {
            setUser(user);
            setClient(c);
            setDevice(d);
            superviseUpdateReq = getSuperviseUpdatemwsRequest();
            dataTransfer = new dataTransmission();
            mwsResponse res = dataTransfer.sendData("organization/device/supervise/update", superviseUpdateReq);
            return res;
        }

        /// <summary>
        /// Fetches filter tokens for a device. On status "000" it stores the number of FilterToken
        /// entries as a string in noOfFilterTokens. That is "0" when either the container or the
        /// list is null. Other codes leave the field as deserialized.
        /// </summary>
        public mwsResponse GetFilterToken(mwsRequestStringRequestDevice dev, string token)
        {
            setDevice(dev);
            valtedorUtility = ValtedorUtility.getInstance;
            valtedorUtility.setToken(token);
            getFilterTokenReq = getFilterTokenmwsRequest();
            System.IO.File.AppendAllText("FalconWebAPILog.txt", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " GetFilterTokenRequest:" + Environment.NewLine + ValtedorUtility.hideSecrets(getFilterTokenReq) + Environment.NewLine);
            dataTransfer = new dataTransmission();
            mwsResponse res = dataTransfer.sendData("organization/device/filter_token", getFilterTokenReq);
            // A null status code skips the counting and returns the response as received.
            if (res.Status.code != null)
            {
                if (res.Status.code.Equals("000"))
                {
                    // The container and the list inside it are checked separately, since either
                    // may be absent from the response.
                    if (res.FilterTokens != null)
                    {
                        if (res.FilterTokens.FilterToken != null)
                            res.noOfFilterTokens = res.FilterTokens.FilterToken.Count().ToString();
                        else
                            res.noOfFilterTokens = "0";
                    }
                    else
                        res.noOfFilterTokens = "0";
                    System.IO.File.AppendAllText("FalconWebAPILog.txt", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " ManagedUsersCount:" + Environment.NewLine + res.noOfFilterTokens + Environment.NewLine);

                }
  
            }
            return res;
        }

        /// <summary>
        /// Fetches device information with the same token handling as GetFilterToken; the response
        /// is returned without post-processing.
        /// </summary>
        public mwsResponse GetDeviceInfo(mwsRequestStringRequestDevice dev, string token)
        {
            setDevice(dev);
            valtedorUtility = ValtedorUtility.getInstance;
            valtedorUtility.setToken(token);
            getDeviceInfoReq = getDeviceInfomwsRequest();
            System.IO.File.AppendAllText("FalconWebAPILog.txt", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " GetDeviceInfoRequest:" + Environment.NewLine + ValtedorUtility.hideSecrets(getDeviceInfoReq) + Environment.NewLine);
            dataTransfer = new dataTransmission();
            mwsResponse res = dataTransfer.sendData("organization/device", getDeviceInfoReq);
            return res;
        }

        /// <summary>
        /// Sets the active managed users for a device from a colon-separated uuid string. Each part
        /// becomes one ManagedUser entry, then the request is built and sent.
        /// </summary>
        public mwsResponse UpdateActiveUser(mwsRequestStringRequestDevice dev, string uuid, string token)
        {
            setDevice(dev);
            valtedorUtility = ValtedorUtility.getInstance;
            valtedorUtility.setToken(token);
            System.IO.File.AppendAllText("FalconWebAPILog.txt", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " UpdateActiveUser: UUIDS" + Environment.NewLine + uuid + Environment.NewLine);
            // "a:b:c" gives three uuids. An empty string gives one entry with an empty uuid, and
            // "a::b" gives three entries with an empty middle one.
            string[] uuids = uuid.Split(':');
            // One new element per uuid. The loop below creates each object before setting its
            // uuid, because the array starts with null slots.
            mwsRequestStringRequestManagedUser1[] manageduser = new mwsRequestStringRequestManagedUser1[uuids.Count<string>()];
            for (int i = 0; i < uuids.Count<string>(); i++)
            {
                manageduser[i] = new mwsRequestStringRequestManagedUser1();
                manageduser.ElementAt(i).uuid = uuids.ElementAt(i);
            }
            // The array reaches the builder only through this field, so it must be set before
            // getUpdateActiveUserReq runs.
            setManagedUserArray(manageduser);
            updateActiveUserReq = getUpdateActiveUserReq(manageduser.Count<mwsRequestStringRequestManagedUser1>());
            System.IO.File.AppendAllText("FalconWebAPILog.txt", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " UpdateActiveUser:" + Environment.NewLine + ValtedorUtility.hideSecrets(updateActiveUserReq) + Environment.NewLine);
            dataTransfer = new dataTransmission();
            mwsResponse res = dataTransfer.sendData("organization/device/update_active_user", updateActiveUserReq);
            return res;
        }

        /// <summary>
        /// Lists exempted networks per managed user. It sets noOfManagedUsers, a per-user
        /// noOfNetworkExemption, and networkExemptionStatus, which is "1" when at least one user
        /// has a non-null Network list.
        /// </summary>
        public mwsResponse GetExemptedNetworksList(string token)
        {
            valtedorUtility = ValtedorUtility.getInstance;
            valtedorUtility.setToken(token);
            exemptedNetworksListReq = getExemptedNetworksListReq();
            System.IO.File.AppendAllText("FalconWebAPILog.txt", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " GetExemptedNetworksList:" + Environment.NewLine + ValtedorUtility.hideSecrets(exemptedNetworksListReq) + Environment.NewLine);
            dataTransfer = new dataTransmission();
            mwsResponse res = dataTransfer.sendData("/managed_user/filter/networks/list", exemptedNetworksListReq);
            // Defaults the flag so it reads "0" whenever the checks below find no user with a
            // Network list.
            res.networkExemptionStatus = "0";
            // Only the presence of a status code is checked, not its value, so the counting also
            // runs on error responses that include ManagedUsers.
            if (res.Status.code != null)
            { 
                    System.IO.File.AppendAllText("FalconWebAPILog.txt", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " Status not null" + Environment.NewLine);
                    if (res.ManagedUsers != null)
                    {
                        System.IO.File.AppendAllText("FalconWebAPILog.txt", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " Managed Users not null" + Environment.NewLine);
                        if (res.ManagedUsers.ManagedUser != null)
                        {
                            res.ManagedUsers.noOfManagedUsers = res.ManagedUsers.ManagedUser.Count().ToString();
                            int managedUsersCount = res.ManagedUsers.ManagedUser.Count();
                            System.IO.File.AppendAllText("FalconWebAPILog.txt", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " managed users count " + managedUsersCount.ToString() + Environment.NewLine);
                            for (int j = 0; j < managedUsersCount; j++)
                            {
                                System.IO.File.AppendAllText("FalconWebAPILog.txt", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " inside managed user loop index " + j.ToString() + Environment.NewLine);
                                // A user whose Networks element is missing gets "0" and does not
                                // affect the overall flag.
                                if (res.ManagedUsers.ManagedUser.ElementAt(j).Networks != null)
                                {
                                    System.IO.File.AppendAllText("FalconWebAPILog.txt", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " networks not null"  + Environment.NewLine);
                                    // A non-null Network list sets the flag to "1" even if it is
                                    // empty. Example: two users, the first without Networks and
                                    // the second with two networks, gives "0" and "2", and the
                                    // flag becomes "1".
                                    if (res.ManagedUsers.ManagedUser.ElementAt(j).Networks.Network != null)
                                    {
                                        res.ManagedUsers.ManagedUser.ElementAt(j).noOfNetworkExemption = res.ManagedUsers.ManagedUser.ElementAt(j).Networks.Network.Count().ToString();
                                        res.networkExemptionStatus = "1";
                                    }
                                    else
                                    {
                                        res.ManagedUsers.ManagedUser.ElementAt(j).noOfNetworkExemption = "0";
                                    }
                                }
                                else
                                {
                                    System.IO.File.AppendAllText("FalconWebAPILog.txt", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " networks null" + Environment.NewLine);
                                    res.ManagedUsers.ManagedUser.ElementAt(j).noOfNetworkExemption = "0";
                                }
                                    
 
                            }
                            System.IO.File.AppendAllText("FalconWebAPILog.txt", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " end of loop" + Environment.NewLine);
                        }
                        else
                            res.ManagedUsers.noOfManagedUsers = "0";
                    }
                    else
                        res.networkExemptionStatus = "0";
            }
            return res;
        }

        /// <summary>
        /// Fetches filter summaries and labels each one with filterLevel "Custom" or "Default".
        /// Empty or missing parts are only logged.
        /// </summary>
        public mwsResponse GetFilterSummaries(string token)
        {
            valtedorUtility = ValtedorUtility.getInstance;
            valtedorUtility.setToken(token);
            filterSummariesReq = getFilterSummariesReq();
            System.IO.File.AppendAllText("FalconWebAPILog.txt", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " GetFilterSummaries:" + Environment.NewLine + ValtedorUtility.hideSecrets(filterSummariesReq) + Environment.NewLine);
            dataTransfer = new dataTransmission();
            mwsResponse res = dataTransfer.sendData("/managed_user/filter/summary", filterSummariesReq);
            // Also resets networkExemptionStatus to "0" on this response; nothing later in this
            // method changes it.
            res.networkExemptionStatus = "0";
            if (res.Status.code != null)
            {
                System.IO.File.AppendAllText("FalconWebAPILog.txt", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " Status not null" + Environment.NewLine);
                if (res.FilterSummaries != null)
                {
                    System.IO.File.AppendAllText("FalconWebAPILog.txt", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " FilterSummaries not null" + Environment.NewLine);
                    if (res.FilterSummaries.FilterSummary != null)
                    {
                        // The count is stored as a string; the loop below uses the same count to
                        // visit each summary once.
                        res.FilterSummaries.noOfFilterSummaries = res.FilterSummaries.FilterSummary.Count().ToString();
                        int filterSummariesCount = res.FilterSummaries.FilterSummary.Count();
                        System.IO.File.AppendAllText("FalconWebAPILog.txt", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " FilterSummaries count " + filterSummariesCount.ToString() + Environment.NewLine);
                        for (int j = 0; j < filterSummariesCount; j++)
                        {
                            System.IO.File.AppendAllText("FalconWebAPILog.txt", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " inside FilterSummaries loop index " + j.ToString() + Environment.NewLine);
                            // The double negation reduces to: any of categories_present,
                            // videos_present or social_media_present equals true. Example:
                            // categories false, videos true, social media false gives "Custom",
                            // and all three false gives "Default".
                            if (!(!res.FilterSummaries.FilterSummary.ElementAt(j).categories_present.Equals(true) && !res.FilterSummaries.FilterSummary.ElementAt(j).videos_present.Equals(true) && !res.FilterSummaries.FilterSummary.ElementAt(j).social_media_present.Equals(true)))
                            {
                                System.IO.File.AppendAllText("FalconWebAPILog.txt", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " Custom filter settings" + Environment.NewLine);
                                res.FilterSummaries.FilterSummary.ElementAt(j).filterLevel = "Custom";
                            }
                            else
                            {
                                System.IO.File.AppendAllText("FalconWebAPILog.txt", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " Default filter settings" + Environment.NewLine);
                                res.FilterSummaries.FilterSummary.ElementAt(j).filterLevel = "Default";
                            }
                        }
                        System.IO.File.AppendAllText("FalconWebAPILog.txt", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " end of loop" + Environment.NewLine);
                    }
                    else
                        System.IO.File.AppendAllText("FalconWebAPILog.txt", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " Filter Summary null" + Environment.NewLine);
                }
                else
                    System.IO.File.AppendAllText("FalconWebAPILog.txt", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " Filter Summaries null" + Environment.NewLine);
            }
            return res;
        }

    }
}
