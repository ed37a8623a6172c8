using FalconWebApiRequest;
using FalconWebApiResponse;
using System.IO;
using System.Xml.Serialization;

namespace Falcon
{
    class XmlSerialization
    {
        public string serializeRequest(mwsRequest request)
        {
            StringWriter writer = new StringWriter();
            new XmlSerializer(typeof(mwsRequest)).Serialize(writer, request);
            return writer.ToString();
        }

        public mwsResponse deserializeResponse(string response)
        {
            return (mwsResponse)new XmlSerializer(typeof(mwsResponse)).Deserialize(new StringReader(response));
        }
    }
}
