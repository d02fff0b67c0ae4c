/*
 * Keys table row holding a private key, a public key and a server public key, each a string of up
 * to 500 characters.
 */
using SQLite;

namespace PrivateMessaging.Models.Database
{
    [Table("Keys")]
    public class Key
    {
        [PrimaryKey, AutoIncrement, Column("_id")]
        public int Id { get; set; }

        [MaxLength(500)]
        public string PrivateKey { get; set; }

        [MaxLength(500)]
        public string PublicKey { get; set; }

        [MaxLength(500)]
        public string ServerPublicKey { get; set; }
    }
}
