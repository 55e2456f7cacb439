/*
 * Maps each PlayerStatus member to the FetchMessages flag of its ChatStatusAttribute, or to false
 * when a member has none. The map is built by reflection on the first lookup and then kept in a
 * static sorted dictionary.
 */
using BackendService.Implementation;
using System.Collections.Generic;

namespace BackendService.Chat
{
    public class ChatStatusAttribute : System.ComponentModel.DescriptionAttribute
    {
        public ChatStatusAttribute(string description, bool fetchMessages = false) : base(description) { FetchMessages = fetchMessages;  }

        public bool FetchMessages { get; set; }

        static SortedDictionary<PlayerStatus, bool> forwardDictionary = null;

        public static bool GetFetchMessages(PlayerStatus value)
        {
            if (forwardDictionary == null)
                CreateDictionary();

            // Throws KeyNotFoundException for a value that is not a declared member, such as an
            // arbitrary cast integer.
            return forwardDictionary[value];
        }

        private static void CreateDictionary()
        {
            var enumType = typeof(PlayerStatus);
            forwardDictionary = new SortedDictionary<PlayerStatus, bool>();
            foreach (var field in enumType.GetFields())
            {
                // value__ is the enum's instance field holding the underlying value, not a member,
                // and GetValue(null) cannot read it.
                if (field.Name == "value__")
                    continue;
                var atts = (ChatStatusAttribute[])field.GetCustomAttributes(typeof(ChatStatusAttribute), false);
                var val = (PlayerStatus)field.GetValue(null);
                if (atts != null && atts.Length > 0)
                    forwardDictionary.Add(val, atts[0].FetchMessages);
                else
                    forwardDictionary.Add(val, false);
            }
        }
    }
}
