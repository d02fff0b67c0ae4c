using System.Collections.Generic;

namespace PrivateMessaging.Models.WebApi
{
    /// <summary>
    /// UserId is 0 when registration or authentication failed; Contacts holds user ids.
    /// </summary>
    public class WebApiAuthRegisterResponseModel
    {
        public int UserId { get; set; }
        public List<tblUser> Users { get; set; }
        public List<int> Contacts { get; set; }
        public List<tblMessage> Messages { get; set; }
    }
}
