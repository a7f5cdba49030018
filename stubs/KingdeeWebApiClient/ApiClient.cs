// Stand-in for the Kingdee cloud Web API client library (Kingdee.BOS.WebApi.Client), which no
// registry serves: only the members the program calls. Each call posts
// {"parameters":[...]} to <server url>/<service name>.common.kdsvc and returns the reply text;
// the login's session cookie is kept for the calls after it.
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace Kingdee.BOS.WebApi.Client
{
    public class ApiClient
    {
        private readonly string serverUrl;
        private readonly CookieContainer cookies = new CookieContainer();

        public ApiClient(string serverUrl)
        {
            this.serverUrl = serverUrl.TrimEnd('/') + "/";
        }

        public T Execute<T>(string serviceName, object[] args)
        {
            string reply = Post(serviceName, args);
            if (typeof(T) == typeof(string))
                return (T)(object)reply;
            return JsonConvert.DeserializeObject<T>(reply);
        }

        protected string Post(string serviceName, object[] args)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(serverUrl + serviceName + ".common.kdsvc");
            request.Method = "POST";
            request.ContentType = "application/json";
            request.CookieContainer = cookies;
            byte[] body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { parameters = args }));
            request.ContentLength = body.Length;
            using (Stream stream = request.GetRequestStream())
                stream.Write(body, 0, body.Length);
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                return reader.ReadToEnd();
        }
    }

    public class K3CloudApiClient : ApiClient
    {
        public K3CloudApiClient(string serverUrl) : base(serverUrl) { }

        public string ValidateLogin(string dbId, string userName, string password, int lcid)
        {
            return Post("Kingdee.BOS.WebApi.ServicesStub.AuthService.ValidateUser", new object[] { dbId, userName, password, lcid });
        }

        public string BatchSave(string formId, string data)
        {
            return Post("Kingdee.BOS.WebApi.ServicesStub.DynamicFormService.BatchSave", new object[] { formId, data });
        }
    }
}
