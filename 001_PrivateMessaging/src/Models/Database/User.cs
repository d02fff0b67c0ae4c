/*
 * Users table row linking a username of up to 200 characters to the id the server assigned.
 */
using SQLite;

namespace PrivateMessaging.Models.Database
{
    [Table("Users")]
    public class User
    {
        [PrimaryKey, AutoIncrement, Column("_id")]
        public int Id { get; set; }

        [MaxLength(200)]
        public string Username { get; set; }

        public int ServerId { get; set; }
    }
}
