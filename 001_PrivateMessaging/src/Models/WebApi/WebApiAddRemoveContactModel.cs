/*
 * Request body naming a user and one contact.
 */
namespace PrivateMessaging.Models.WebApi
{
    public class WebApiAddRemoveContactModel
    {
        public int userId { get; set; }
        public int contactUserId { get; set; }
    }
}
