/*
 * Makes plain HTTP calls. GetData fetches a URL's body as text, using the older Begin/End request
 * pattern wrapped in a Task. Post sends a form-encoded string body and returns the response text.
 */
using PrivateMessaging.Models;
using PrivateMessaging.Models.Enums;
using PrivateMessaging.RSA.Models;
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace PrivateMessaging.Controllers
{
    public class WebController
    {
        public Task<string> GetData(string url)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            // The callback runs when the response arrives and reads the whole body; a request
            // error shows up as a faulted task.
            return Task<string>.Factory.FromAsync(request.BeginGetResponse, asyncResult =>
            {
                using (var response = request.EndGetResponse(asyncResult))
                using (var stream = response.GetResponseStream())
                using (var reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }, null);
        }

        public async Task<String> Post(String content, String url)
        {
            try
            {
                // Every post waits five seconds before it is sent.
                await Task.Delay(5000);
                Uri uri = new Uri(url);

                using var httpClient = new HttpClient();
                var httpContent = new StringContent(content, Encoding.UTF8, "application/x-www-form-urlencoded");
                HttpResponseMessage result = await httpClient.PostAsync(uri, httpContent);

                if (result.IsSuccessStatusCode)
                {
                    return await result.Content.ReadAsStringAsync();
                }
                else
                {
                    // Non-success status codes and any other exception all end in the catch block,
                    // so callers get null instead of an exception.
                    throw new Exception("Failed to post to uri.");
                }
            }
            catch (Exception ex)
            {
                return null;
            }
        }
    }
}
