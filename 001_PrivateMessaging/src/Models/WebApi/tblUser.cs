/*
 * Web API user record with a username, a numeric pin, a public key and the time of the last life
 * tick.
 */
using System;

namespace PrivateMessaging.Models.WebApi
{
    public class tblUser
    {
        public int Id { get; set; }
        public string Username { get; set; }
        public int Pin { get; set; }
        public string PublicKey { get; set; }
        public DateTimeOffset LastLifeTick { get; set; }
    }
}
