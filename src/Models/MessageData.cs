/*
 * Persisted shape of the message file, read and written as JSON by the message storage.
 */
using System;
using System.Collections.Generic;

namespace MessageCenterUI.Models
{
    class MessageData
    {
        public DateTimeOffset? LastCheckTime { get; set; }
        public string UserIdentityHash { get; set; } = "";
        public List<StoredMessage> Messages { get; set; } = [];
        public List<int> ReceivedIds { get; set; } = [];
    }
}
