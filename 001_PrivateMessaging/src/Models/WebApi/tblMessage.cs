/*
 * Web API message record with the text, integer sender and recipient ids, and sent, received and
 * seen timestamps with offsets.
 */
using System;

namespace PrivateMessaging.Models.WebApi
{
    public class tblMessage
    {
        public int Id { get; set; }
        public string Message { get; set; }
        public int From { get; set; }
        public int To { get; set; }
        public DateTimeOffset Sent { get; set; }
        public DateTimeOffset Received { get; set; }
        public DateTimeOffset Seen { get; set; }
    }
}
