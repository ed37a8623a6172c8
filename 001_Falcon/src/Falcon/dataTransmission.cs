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
                // Codes returned here: 10001 for any exception, with the message of its innermost
                // cause (a network failure comes wrapped in an AggregateException); 10002 for
                // missing input; 10003 for a non-XML reply.
                valtedorUtility = ValtedorUtility.getInstance;
                // Both arguments are needed; 10002 is returned when either is null.
                if (apiName != null && apiRequest != null)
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
                        err.Status = new mwsResponseStatus();
                        err.Status.code = "10003";
                        err.Status.message = t.Result;
						// The log path is relative, so it resolves against the process working
						// directory; HH is the 24-hour clock.
						File.AppendAllText("FalconWebAPILog.txt", System.DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " 10003:" + Environment.NewLine + err.Status.message.ToString() + Environment.NewLine);
						return err;
                    }
                    File.AppendAllText("FalconWebAPILog.txt", System.DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " Response:" + Environment.NewLine + ValtedorUtility.hideSecrets(t.Result) + Environment.NewLine);
                    XmlSerialization x = new XmlSerialization();
                    mwsResponse res = x.deserializeResponse(t.Result);
                    return res;
                }
                else
                {
                    mwsResponse err = new mwsResponse();
                    err.Status = new mwsResponseStatus();
                    err.Status.code = "10002";
                    err.Status.message = "request cannot be null. assign request parameters";
                    return err;
                }
            }
            catch (Exception e)
            {
                mwsResponse err = new mwsResponse();
                err.Status = new mwsResponseStatus();
                err.Status.code = "10001";
                err.Status.message = e.GetBaseException().Message;
				File.AppendAllText("FalconWebAPILog.txt", System.DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " 10001:" + Environment.NewLine + err.Status.message + Environment.NewLine);
				return err;
            }
            
        }
    }
}
