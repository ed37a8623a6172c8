using System.Xml.Serialization;

namespace FalconWebApiRequest
{
    /// <summary>
    /// The &lt;mwsRequest&gt; document: the request under String, and the Checksum that signs its
    /// &lt;Request&gt; text.
    /// </summary>
    public class mwsRequest
    {
        public mwsRequestString String;
        public string Checksum;
    }

    public class mwsRequestString
    {
        public mwsRequestStringRequest Request;
    }

    public class mwsRequestStringRequest
    {
        public mwsRequestStringRequestUser User;
        public mwsRequestStringRequestClient Client;
        public mwsRequestStringRequestSession Session;
        public mwsRequestStringRequestDevice Device;
        public mwsRequestStringRequestManagedUser ManagedUser;
        [XmlArrayItem("ManagedUser")]
        public mwsRequestStringRequestManagedUser1[] ManagedUsers;
    }

    public class mwsRequestStringRequestUser
    {
        public string email;
        public string password;
    }

    public class mwsRequestStringRequestClient
    {
        public string identity;
        public string version;
        /// <summary>The key that signs requests; it is never sent.</summary>
        [XmlIgnore]
        public string key;
    }

    public class mwsRequestStringRequestSession
    {
        public string token;
        public string timestamp;
        public mwsRequestStringRequestSessionUser User;
        public mwsRequestStringRequestSessionClient Client;
    }

    public class mwsRequestStringRequestSessionUser
    {
        public string email;
    }

    public class mwsRequestStringRequestSessionClient
    {
        public string identity;
        public string version;
    }

    public class mwsRequestStringRequestDevice
    {
        public string timestamp;
        public string device_identifier;
    }

    public class mwsRequestStringRequestManagedUser
    {
        public string uuid;
    }

    public class mwsRequestStringRequestManagedUser1
    {
        public string uuid;
    }
}
