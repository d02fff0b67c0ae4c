/*
 * Display data for one messages list row: sender, age text and an integer image value.
 */
namespace PrivateMessaging.Models.ListViews
{
    public class MessagesListItem
    {
        public string From { get; set; }
        public string MessageAge { get; set; }
        public int Image { get; set; }
    }
}
