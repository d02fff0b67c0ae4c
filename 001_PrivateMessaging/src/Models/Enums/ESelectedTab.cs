/*
 * Identifies which tab is reported to the shared tab-selection callback.
 */
namespace PrivateMessaging.Models.Enums
{
    public enum ESelectedTab
    {
        Messages = 100,
        Contacts = 200
    }
}
