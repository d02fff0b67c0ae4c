namespace PrivateMessaging.Models.ListViews
{
    /// <summary>
    /// Row shown in the contacts list; Image holds a drawable resource id.
    /// </summary>
    public class ContactsListItem
    {
        public string ContactName { get; set; }
        public string LastSeen { get; set; }
        public int Image { get; set; }
    }
}
