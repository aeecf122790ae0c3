// Stand-in for the host SDK (VideoOS.Platform.Messaging): messages to the VMS servers.
namespace VideoOS.Platform.Messaging
{
    public class Message
    {
        public Message(string messageId, object data = null)
        {
            MessageId = messageId;
            Data = data;
        }

        public string MessageId { get; set; }
        public object Data { get; set; }
    }

    public static class MessageId
    {
        public static class Server
        {
            public const string NewEventCommand = "Server.NewEventCommand";
        }
    }

    /// <summary>
    /// Messaging with the servers; in this stand-in messages are handled in the process, so there is
    /// nothing to start.
    /// </summary>
    public static class MessageCommunicationManager
    {
        public static void Start(ServerId serverId)
        {
        }
    }
}
