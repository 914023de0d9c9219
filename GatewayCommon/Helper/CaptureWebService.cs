/*
 * Wraps the unregister-client call of the web-service API. CaptureRequestUnregister builds and
 * sends the request, and CaptureResponseUnregister turns the reply into a Result.
 * OBSage100CException carries a plain error message. The constructor creates the underlying
 * HttpWebRequest, so an instance must exist before GetCaptureResponse is called.
 */
using OpenBeeApi.Common.Request;
using OpenBeeApi.Common.Response;
using System;
using System.IO;
using System.Net;

namespace GatewayCommon.Helper
{
    public class CaptureRequestUnregister : ObWsDeleteRequest
    {
        private const string WsUnRegister = "/ws/general/unRegisterClient";

        public CaptureRequestUnregister(ObWsRequest obWsRequest)
        {
            string strUrl = obWsRequest.Url + WsUnRegister;

            // The URL is passed by ref, so this call may rewrite it. It has to run before
            // WebRequest.Create fixes the address.
            OpenBeeApi.Common.Utility.AffectGPSInfosParamsToGetRequest(obWsRequest, ref strUrl);
            WebRequest = System.Net.WebRequest.Create(strUrl) as HttpWebRequest;
            AffectParams(obWsRequest);
        }

        internal HttpWebResponse GetCaptureResponse()
        {
            try
            {
                return GetResponse();
            }
            catch (WebException wex)
            {
                // If ParseError returns instead of throwing, control falls through to the final
                // line and the caller gets null.
                OpenBeeApi.Common.Utility.ParseError(wex);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return null;
        }
    }

    public class CaptureResponseUnregister : ObResponse, IDisposable
    {
        public void Parse(HttpWebResponse response)
        {
            Result = OpenBeeApi.Common.Utility.GetResult(response);
        }
    }

    public class OBSage100CException : Exception
    {
        public OBSage100CException(string errorMessage) : base(errorMessage) { }
    }
}
