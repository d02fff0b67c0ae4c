namespace PrivateMessaging.Models.WebApi
{
    /// <summary>
    /// Reply to an action that returns no data.
    /// </summary>
    public class WebApiResponseModel
    {
    }
}
