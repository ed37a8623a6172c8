using FalconWebApiResponse;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Falcon
{
    class dataTransmission
    {
        Network conn;
        public string responseString;
        ValtedorUtility valtedorUtility;
        public mwsResponse sendData(string apiName,string apiRequest)
        {
            try
            {
                // Codes returned here: 10001 for any exception, including an AggregateException
                // wrapping a network failure; 10002 for missing input; 10003 for a non-XML reply.
                valtedorUtility = ValtedorUtility.getInstance;
                // With ||, the request proceeds when only one argument is null; 10002 is returned
                // only when both are.
                if (apiName != null || apiRequest != null)
                {
                    conn = new Network();

                    // StartNew with a lambda returning a Task yields a nested Task<Task<string>>;
                    // both Result reads below block the caller until the network call finishes.
                    Task<Task<string>> parentTask =
                    Task.Factory.StartNew(() =>
                    {
                        // Start the child task.
                        return conn.sendData(apiName,apiRequest);
                    });
                    Task<string> t = parentTask.Result;
                    responseString = t.Result;
                    // Any reply without an XML declaration is treated as a service error and
                    // returned as code 10003 with the raw reply as its message.
                    if (!t.Result.Contains("?xml"))
                    {
                        mwsResponse err = new mwsResponse();
                        err = new mwsResponse();
                        err.Status = new mwsResponseStatus();
                        err.Status.code = "10003";
                        err.Status.message = t.Result;
						// The log path is relative, so it resolves against the process working
						// directory; hh is the 12-hour clock with no AM/PM marker.
						File.AppendAllText("FalconWebAPILog.txt", System.DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " 10003:" + Environment.NewLine + err.Status.message.ToString() + Environment.NewLine);
						return err;
                    }
                    File.AppendAllText("FalconWebAPILog.txt", System.DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " Response:" + Environment.NewLine + t.Result + Environment.NewLine);
                    XmlSerialization x = new XmlSerialization();
                    mwsResponse res = x.deserializeResponse(t.Result);
                    return res;
                }
                else
                {
                    mwsResponse err = new mwsResponse();
                    err = new mwsResponse();
                    err.Status = new mwsResponseStatus();
                    err.Status.code = "10002";
                    err.Status.message = "request cannot be null. assign request parameters";
                    return err;
                }
            }
            catch (Exception e)
            {
                mwsResponse err = new mwsResponse();
                err = new mwsResponse();
                err.Status = new mwsResponseStatus();
                err.Status.code = "10001";
                err.Status.message = e.Message;
				File.AppendAllText("FalconWebAPILog.txt", System.DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " 10001:" + Environment.NewLine + e.Message.ToString() + Environment.NewLine);
				return err;
            }
            
        }
    }
}
