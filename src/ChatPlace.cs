/*
 * Copies six positional ItemArgs values, at indexes 0 to 5, into a chat place's fields; both flags
 * are true only for the exact, case-sensitive text "True".
 */
using System;

namespace LiveSupport
{
    public class ChatPlace
    {
        public bool AllowAnonymous;
        public string Guid;
        public string Location;
        public bool Locked;
        public string Name;
        public string Title;

        public void FromArgs(ItemArgs args)
        {
            Guid = args[0];
            Name = args[1];
            Title = args[2];
            Location = args[3];
            Locked = args[4] == "True";
            AllowAnonymous = args[5] == "True";
        }
    }
}
