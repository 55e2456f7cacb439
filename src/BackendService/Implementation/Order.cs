/*
 * Defines the message envelope exchanged over the socket, holding service, command, correlation ID
 * and payload, serialized to JSON under the short keys svc, cmd, id and d.
 */
using SimpleJsonLibrary;

namespace BackendService.Implementation
{
    [DataContract]
    public class Order
    {
        public Order()
        {
        }
        [DataMember("svc")]
        public Service Service;
        [DataMember("cmd")]
        public Command Command;
        [DataMember("id")]
        public string ID;
        [DataMember("d")]
        public object Data;

        public static Order CreateNew(Service service, Command command, object data = null)
        {
            return new Order
            {
                Service = service,
                Command = command,
                ID = Utils.RandomString(8),
                Data = data
            };
        }
        /// <summary>
        /// A reply reuses the original's service, command and ID, so a callback registered under
        /// that ID can match it.
        /// </summary>
        public static Order CreateReply(Order replyTo, object data)
        {
            return new Order
            {
                Service = replyTo.Service,
                Command = replyTo.Command,
                ID = replyTo.ID,
                Data = data
            };
        }

        public string ToJson()
        {
            return SimpleJson.SerializeObject(this);
        }
    }
}
