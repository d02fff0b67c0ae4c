/*
 * Action codes sent with each hub request, spaced by hundreds; LifeTick replies skip decryption.
 */
namespace PrivateMessaging.Models.Enums
{
    public enum EActionType
    {
        Registration = 100,
        Authentication = 200,
        AddContact = 300,
        RemoveContact = 400,
        SendMessage = 500,
        CheckMessages = 600,
        RemoveMessage = 700,
        LifeTick = 800
    }
}
