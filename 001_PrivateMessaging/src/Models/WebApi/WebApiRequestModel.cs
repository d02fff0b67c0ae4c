using PrivateMessaging.Models.Enums;
using PrivateMessaging.RSA.Models;

namespace PrivateMessaging.Models.WebApi
{
    /// <summary>
    /// One request to the server: the action, its encrypted content and the key to encrypt the
    /// reply for.
    /// </summary>
    public class WebApiRequestModel
    {
        public string ClientPublicKey { get; set; }
        public EActionType Action { get; set; }
        public MessageResult Content { get; set; }
    }
}
