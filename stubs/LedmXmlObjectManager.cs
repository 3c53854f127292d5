// Stand-in for the presenter's object manager (DeviceInformation.LEDM.LedmXmlObjectManager) and its
// DeviceResponse: plain HTTP to the printer's address, Basic authorization once a password is set,
// redirects handed back rather than followed; 904 when the printer does not answer.
using System;
using System.IO;
using System.Net;
using System.Text;
using Com.HP.App.HPToolkit;
using Com.HP.App.HPToolkit.HPDevice;

namespace DeviceInformation
{
    public class DeviceResponse
    {
        /// <summary>What answers when the printer does not.</summary>
        public const int RequestTimeout = 904;

        public DeviceResponse(byte[] responseBuffer, string location, int responseCode)
        {
            ResponseBuffer = responseBuffer;
            Location = location;
            ResponseCode = responseCode;
        }

        /// <summary>The body when the request succeeded (status below 400), else null.</summary>
        public byte[] ResponseBuffer { get; private set; }
        public string Location { get; private set; }
        public int ResponseCode { get; private set; }
    }
}

namespace DeviceInformation.LEDM
{
    public class LedmXmlObjectManager
    {
        private readonly ClientDevice _device;

        public LedmXmlObjectManager(ClientDevice device, string devGuid, IHPLaserJetService hsc, bool isConnected)
        {
            _device = device;
        }

        public string Password { private get; set; }

        public DeviceResponse RawHttpGetRequest(string uri)
        {
            return Send("GET", uri, null);
        }

        public DeviceResponse RawHttpPostRequest(string uri, string data)
        {
            return Send("POST", uri, Encoding.ASCII.GetBytes(data));
        }

        private DeviceResponse Send(string method, string uri, byte[] body)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://" + _device.Authority + uri);
            request.Method = method;
            request.AllowAutoRedirect = false;
            if (!string.IsNullOrEmpty(Password))
            {
                request.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(":" + Password));
            }

            HttpWebResponse response;
            try
            {
                if (body != null)
                {
                    request.ContentType = "application/x-www-form-urlencoded";
                    using (Stream stream = request.GetRequestStream())
                    {
                        stream.Write(body, 0, body.Length);
                    }
                }
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e)
            {
                response = e.Response as HttpWebResponse;
                if (response == null)
                {
                    return new DeviceResponse(null, null, DeviceResponse.RequestTimeout);
                }
            }

            using (response)
            using (MemoryStream buffer = new MemoryStream())
            {
                response.GetResponseStream().CopyTo(buffer);
                int code = (int)response.StatusCode;
                return new DeviceResponse(code < 400 ? buffer.ToArray() : null, response.Headers[HttpResponseHeader.Location], code);
            }
        }
    }
}
