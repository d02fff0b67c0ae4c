/*
 * Request body naming one message by its id.
 */
namespace PrivateMessaging.Models.WebApi
{
    public class WebApiAddRemoveMessageModel
    {
        public int messageId { get; set; }
    }
}
