/*
 * Sends an object to the SignalR hub as an encrypted request and turns the encrypted reply back
 * into a typed object. The input is serialized to JSON and encrypted with the server's public key.
 * It is then wrapped with the client's public key and the action type, and sent through the
 * SignalR controller's generic hub call. Except for life ticks, the reply is parsed as a
 * MessageResult, decrypted and deserialized into the requested type.
 */
using Newtonsoft.Json;
using PrivateMessaging.Models;
using PrivateMessaging.Models.Enums;
using PrivateMessaging.Models.WebApi;
using PrivateMessaging.RSA.Models;
using System;
using System.Threading.Tasks;

namespace PrivateMessaging.Controllers.Extensions
{
    public static class SecurityExtensions
    {
        public static async Task<resultObject> postObject<resultObject>(this object input, EActionType action, String endPoint)
        {
            WebApiRequestModel requestModel = new WebApiRequestModel()
            {
                ClientPublicKey = SharedContentModel.serviceBinder.getPrivateMessagingService().Controllers.keys.PublicKey,
                Action = action
            };

            String content = JsonConvert.SerializeObject(input);
            // Quote characters are stripped from the stored server key before it is used for
            // encryption.
            requestModel.Content = SharedContentModel.serviceBinder.getPrivateMessagingService().Controllers.secController.EncryptMessage(content, SharedContentModel.serviceBinder.getPrivateMessagingService().Controllers.keys.ServerPublicKey.Replace("\"", ""));
            String requestString = JsonConvert.SerializeObject(requestModel);

            string resultJson = await SharedContentModel.serviceBinder.getPrivateMessagingService().Controllers.signalR.invokeAction<string>(new object[] { action, requestString });

            // Life-tick replies are never decrypted, and the caller gets default(resultObject),
            // for example null for a reference type.
            if (action != EActionType.LifeTick)
            {
                MessageResult resultMessage = JsonConvert.DeserializeObject<MessageResult>(resultJson);
                String decryptedJson = SharedContentModel.serviceBinder.getPrivateMessagingService().Controllers.secController.DecryptMessage(resultMessage);
                return JsonConvert.DeserializeObject<resultObject>(decryptedJson);
            }

            return default(resultObject);
        }
    }
}
