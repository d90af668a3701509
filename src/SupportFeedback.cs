/*
 * Holds one feedback record and fills it from an ItemArgs list. The items must arrive in exactly
 * the order FromArgs reads them, with the id and time first.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace LiveSupport
{
    public class SupportFeedback
    {
        public int FeedbackId;
        public DateTime FbTime;
        public string CustomerId;
        public string DisplayName;
        public string Name;
        public string Email;
        public string Title;
        public string Content;
        public string Comment;
        public string CommentBy;
        public void FromArgs(ItemArgs args)
        {
            int i = 0;
            // int.Parse throws if the first item is not an integer, and the later fields are then
            // left unset.
            FeedbackId = int.Parse(args[i++]);
            // The second item is a tick count. DateTime treats it as unspecified kind, so
            // ToLocalTime converts it as if it were UTC.
            FbTime = new DateTime(long.Parse(args[i++])).ToLocalTime();
            CustomerId = args[i++];
            DisplayName = args[i++];
            Name = args[i++];
            Email = args[i++];
            Title = args[i++];
            Content = args[i++];
            Comment = args[i++];
            CommentBy = args[i++];
        }
    }
}
