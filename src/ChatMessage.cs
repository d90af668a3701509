/*
 * Holds one chat message and fills it from a positional ItemArgs record: text, HTML, an optional
 * sender with an optional target, and a send time. The constructor stamps all three times with
 * local now, and FromArgs then shifts ServerTime by the gap between MyApp.GetServerNow() and the
 * local clock.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Web;
using System.Drawing;
using System.Drawing.Imaging;


namespace LiveSupport
{
    public class ChatMessage
    {
        public ChatMessage()
        {
            ClientRecieveTime = DateTime.Now;
            ClientTime = DateTime.Now;
            Font = new ChatFont();
            ServerTime = DateTime.Now;
        }

        public DateTime ClientRecieveTime;
        public DateTime ClientTime;
        public ChatFont Font;
        public string Html;
        public ChatUser Sender;
        public DateTime ServerTime;
        public ChatUser Target;
        public string Text;
        public string Type;
        public bool Whisper;

        public void FromArgs(ItemArgs args)
        {
            ClientTime = DateTime.Now;
            Text = args[3];
            Html = args[4];

            // Target and Whisper are read only when a sender id is present, so with no sender both
            // stay unset.
            if (!string.IsNullOrEmpty(args[1])) //sender
            {
                Sender = new ChatUser();
                Sender.Guid = args[0];
                Sender.UserId = args[1];
                Sender.UserName = args[2];
                Sender.DisplayName = args[2];

                if (!string.IsNullOrEmpty(args[5])) //target
                {
                    Target = new ChatUser();
                    Target.UserId = args[5];
                    Target.DisplayName = args[6];
                    Whisper = args[7] == "1";
                }
            }

            if (!string.IsNullOrEmpty(args[8])) //time
            {
                // The value is parsed as ticks of Unspecified kind, so ToLocalTime treats it as
                // UTC.
                ClientTime = new DateTime(long.Parse(args[8])).ToLocalTime();
            }

            // For example, if the server clock runs 5 seconds ahead of the local one, ServerTime
            // is ClientTime plus 5 seconds.
            ServerTime = ClientTime + (MyApp.GetServerNow() - DateTime.Now);
        }
    }
}
