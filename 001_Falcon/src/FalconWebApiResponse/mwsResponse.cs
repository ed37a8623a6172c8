using System.Xml.Serialization;

namespace FalconWebApiResponse
{
    /// <summary>
    /// The &lt;mwsResponse&gt; document of every call. noOfFilterTokens and
    /// networkExemptionStatus are filled in by FalconApiCalls from the reply.
    /// </summary>
    public class mwsResponse
    {
        public mwsResponseStatus Status;
        public mwsResponseSession Session;
        public mwsResponseOrganization Organization;
        public mwsResponseDevice Device;
        public mwsResponseFilterTokens FilterTokens;
        public mwsResponseManagedUsers ManagedUsers;
        public mwsResponseFilterSummaries FilterSummaries;
        public string noOfFilterTokens;
        public string networkExemptionStatus;
    }

    public class mwsResponseStatus
    {
        public string code;
        public string message;
    }

    public class mwsResponseSession
    {
        public string token;
    }

    public class mwsResponseOrganization
    {
        public mwsResponseOrganizationUser User;
    }

    public class mwsResponseOrganizationUser
    {
        public mwsResponseOrganizationUserManagedUsers ManagedUsers;
    }

    public class mwsResponseOrganizationUserManagedUsers
    {
        [XmlElement("ManagedUser")]
        public mwsResponseOrganizationUserManagedUsersManagedUser[] ManagedUser;
        public string length;
    }

    public class mwsResponseOrganizationUserManagedUsersManagedUser
    {
        public string uuid;
        public string name;
    }

    public class mwsResponseDevice
    {
        public string device_identifier;
        public string managed_user;
        public string active_managed_users;
        public bool supervised;
        public string mdm_status;
        public string mdm_profile_url;
    }

    public class mwsResponseFilterTokens
    {
        [XmlElement("FilterToken")]
        public mwsResponseFilterTokensFilterToken[] FilterToken;
    }

    public class mwsResponseFilterTokensFilterToken
    {
        public string uuid;
        public string token;
    }

    public class mwsResponseManagedUsers
    {
        [XmlElement("ManagedUser")]
        public mwsResponseManagedUsersManagedUser[] ManagedUser;
        public string noOfManagedUsers;
    }

    public class mwsResponseManagedUsersManagedUser
    {
        public string uuid;
        public mwsResponseManagedUsersManagedUserNetworks Networks;
        public string noOfNetworkExemption;
    }

    public class mwsResponseManagedUsersManagedUserNetworks
    {
        [XmlElement("Network")]
        public mwsResponseManagedUsersManagedUserNetworksNetwork[] Network;
    }

    public class mwsResponseManagedUsersManagedUserNetworksNetwork
    {
        public string ssid;
    }

    public class mwsResponseFilterSummaries
    {
        [XmlElement("FilterSummary")]
        public mwsResponseFilterSummariesFilterSummary[] FilterSummary;
        public string noOfFilterSummaries;
    }

    public class mwsResponseFilterSummariesFilterSummary
    {
        public string uuid;
        public bool categories_present;
        public bool videos_present;
        public bool social_media_present;
        public string filterLevel;
    }
}
