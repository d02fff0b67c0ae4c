/*
 * Carries a username and a numeric PIN.
 */
namespace PrivateMessaging.Models.WebApi
{
    public class WebApiAuthRegisterModel
    {
        public string Username { get; set; }
        public int Pin { get; set; }
    }
}
