/*
 * Requests table row pairing a content string with an endpoint string, keyed by an
 * auto-incremented _id column.
 */
using SQLite;

namespace PrivateMessaging.Models.Database
{
    [Table("Requests")]
    public class Request
    {
        [PrimaryKey, AutoIncrement, Column("_id")]
        public int Id { get; set; }

        public string content { get; set; }

        public string endPoint { get; set; }
    }
}
