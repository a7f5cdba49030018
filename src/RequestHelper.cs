/*
 * Sends one synchronous HTTP request and returns the response body decoded as UTF-8.
 */
using System.IO;
using System.Net;
using System.Text;

namespace midevel
{
    /// <summary>
    /// HTTP 请求；异常交给调用方
    /// </summary>
    public class RequestHelper
    {
        public string SendDataByPost(string url, string data, string method, string contentType, string accept)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method.ToUpper();
            request.ContentType = contentType;
            request.Accept = accept;
            // Only POST sends a body; for any other method the data argument is ignored.
            if (request.Method == "POST")
            {
                // Null data is sent as an empty body with ContentLength 0.
                byte[] body = Encoding.UTF8.GetBytes(data ?? "");
                request.ContentLength = body.Length;
                using (Stream stream = request.GetRequestStream())
                    stream.Write(body, 0, body.Length);
            }
            // GetResponse throws a WebException for error status codes, and that exception reaches
            // the caller.
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                return reader.ReadToEnd();
        }
    }
}
