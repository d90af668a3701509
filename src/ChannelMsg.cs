/*
 * Provides a chat channel view in which an embedded HTML page shows the conversation and an HTML
 * editor box composes outgoing messages. LoadChannel must run first: it writes an empty page,
 * stores the ChatClient in climain and routes the client's events to OnChatEvent. OnChatEvent
 * turns connection, message, notice and user events into markup through FormatMessageHtml and
 * MsgCardHtml, then appends it with AppendHtml. Outgoing text leaves through the send button or
 * the Enter key, is wrapped in the chosen font styles and passes through the public SendMessage,
 * which fills placeholders before handing it to the client. Formatting choices are kept in
 * chatFont and in the editor body's style, and the menu handlers keep the two in step.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using mshtml;
using CSharpWin;
using System.Text.RegularExpressions;
namespace LiveSupport
{
    /// <summary>
    /// Most handlers here dereference climain, so they expect LoadChannel to have been called; a
    /// drop-down lists the users present and a label shows who is typing.
    /// </summary>
    public class ChannelMsg : UserControl
    {

        /// <summary>
        /// Holds one entry per typing event received, and may hold several for the same user;
        /// UserStatusCheck drops entries older than four seconds.
        /// </summary>
        private List<TypingEntry> lastMessageList = new List<TypingEntry>();

        /// <summary>
        /// The chat font state starts empty, so no bold, italic, underline, name, size or colour is
        /// applied until a menu sets one.
        /// </summary>
        public ChannelMsg()
        {
            InitializeComponent();
            chatFont = new ChatFont();
            Localizer.Instance.Register(this);
        }



        /// <summary>
        /// Raised through NotifyNewEvent for received messages, notices and other users joining,
        /// but not for users leaving or for connection changes.
        /// </summary>
        [Category("Chat")]
        public event EventHandler NewEvent;

        /// <summary>
        /// Forwards the item to the editor box's own toolbar; this control keeps no reference to
        /// it.
        /// </summary>
        public void AddButton(ToolStripItem item)
        {
            htmlBox.AddButton(item);
        }
        /// <summary>
        /// Docks the panel on the right with a splitter, both beside the conversation view.
        /// </summary>
        public void AddRightPanel(Control panel)
        {
            panel.Dock = DockStyle.Right;
            Controls.Add(panel);
            // Index 1 keeps the fill panel at index 0. Docking is laid out from the highest index
            // down, so the fill panel is placed last and takes whatever space remains.
            Controls.SetChildIndex(panel, 1);
            Splitter splitter = new Splitter { Dock = DockStyle.Right };
            Controls.Add(splitter);
            // Inserting the splitter at index 1 pushes the panel to index 2. The panel is
            // therefore docked first and the splitter lands on its left edge, where dragging
            // resizes it.
            Controls.SetChildIndex(splitter, 1);
        }

        /// <summary>
        /// Each call adds a fresh entry stamped with the current time; existing entries for the
        /// same user are not updated.
        /// </summary>
        private void SetUserTyping(ChatUser user)
        {
            TypingEntry msg = new TypingEntry() { User = user };
            lastMessageList.Add(msg);
        }

        /// <summary>
        /// Skips the local user, who is added only by UpdateUserList, where it goes to the top of
        /// the list.
        /// </summary>
        private void AddUser(ChatUser user)
        {
            if (!ChatClient.UserEquals(user, climain.MyInfo))
                AddListViewItem(user);
        }

        /// <summary>
        /// Sets the local user's status to online through the client.
        /// </summary>
        private void mnuOnline_Click(object sender, EventArgs e)
        {
            climain.SetOnlineStatus(OnlineStatus.Online);
        }
        /// <summary>
        /// <para>
        /// Append Html.
        /// </para>
        /// </summary>
        public void AppendHtml(string html, string className)
        {
            // An empty or null class falls back to "normal", so every appended block carries a
            // class the stylesheet can style.
            if (className == null || className == "")
            {
                className = "normal";
            }
            ((DispHTMLDocument)Chat.Document).body.insertAdjacentHTML("beforeEnd", "<div class='" + className + "'>" + html + "</div>");
            // Setting scrollTop to scrollHeight minus clientHeight scrolls to the very bottom, so
            // the newest block is always in view; for example, content 900 px tall in a 200 px
            // view gives scrollTop 700.
            IHTMLElement2 body = (IHTMLElement2)((DispHTMLDocument)Chat.Document).body;
            body.scrollTop = body.scrollHeight - body.clientHeight;
        }

        private void mnuClear_Click(object sender, EventArgs e)
        {
            chatFont.FontSize = null;
            ((DispHTMLDocument)htmlBox.Document).body.style.fontSize = "";
        }

        private void mnuAway_Click(object sender, EventArgs e)
        {
            climain.SetOnlineStatus(OnlineStatus.Away);
        }

        /// <summary>
        /// Wired to CheckedChanged, not Click, so it also runs when mnuFont_Click sets the Checked
        /// state from the font dialog.
        /// </summary>
        private void mnuBold_Click(object sender, EventArgs e)
        {
            chatFont.Bold = mnuBold.Checked;
            ((DispHTMLDocument)htmlBox.Document).body.style.fontWeight = chatFont.Bold ? "Bold" : "";
        }

        private void mnuBusy_Click(object sender, EventArgs e)
        {
            climain.SetOnlineStatus(OnlineStatus.Busy);
        }

        /// <summary>
        /// Counts a connection still being set up as connected, asks for confirmation and calls
        /// Disconnect(false); otherwise it starts a connection.
        /// </summary>
        private void mnuConnectDisconnect_Click(object sender, EventArgs e)
        {
            if (climain.IsConnected() || climain.IsConnecting())
            {
                if (MyApp.Confirm(this, DisconnectMessage, DisconnectTitle))
                {
                    climain.Disconnect(false);
                }
            }
            else
            {
                climain.Connect();
            }
        }

        /// <summary>
        /// Handles both the send button and the Enter key in the editor. When the client is not
        /// connected it starts a connection and returns without sending, so the typed text stays in
        /// the box.
        /// </summary>
        private void SendMessage(object sender, EventArgs e)
        {
            if (MyApp.AppClient.MyInfo != null)
            {
                // The spell check only runs when the local user's private "type" property is
                // "Anonymous".
                if ("Anonymous".Equals(MyApp.AppClient.MyInfo.PrivateProperties["type"]))
                {
                    if (!htmlBox.ShowSpellCheck(false))
                    {
                        // Button3 (Cancel) is the default. Yes falls through and sends anyway, No
                        // shows the spell check interactively and stops, and Cancel stops without
                        // sending.
                        switch (MessageBox.Show(this, SpellErrorMessage, SpellErrorTitle, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button3))
                        {
                            case DialogResult.Cancel:
                                return;
                            case DialogResult.No:
                                htmlBox.ShowSpellCheck(true);
                                return;
                        }
                    }
                }
                if (climain != null)
                {
                    if (!climain.IsConnected())
                    {
                        climain.Connect();
                    }
                    else
                    {
                        // Wraps the editor content in four nested font tags: one for the checked
                        // bold, italic and underline toggles, then one each for family, size and
                        // colour read from the editor body's style. An unset value leaves an empty
                        // property such as "font-size:".
                        StringBuilder html = new StringBuilder();
                        html.Append("<font style='");
                        if (mnuBold.Checked)
                        {
                            html.Append("font-weight:Bold;");
                        }
                        if (mnuItalic.Checked)
                        {
                            html.Append("font-style:Italic;");
                        }
                        if (mnuUnderline.Checked)
                        {
                            html.Append("text-decoration:Underline;");
                        }
                        html.Append("'>");
                        html.Append("<font style='font-family:").Append(((DispHTMLDocument)htmlBox.Document).body.style.fontFamily).Append("'>");
                        html.Append("<font style='font-size:").Append(((DispHTMLDocument)htmlBox.Document).body.style.fontSize).Append("'>");
                        html.Append("<font style='color:").Append(((DispHTMLDocument)htmlBox.Document).body.style.color).Append("'>");
                        // The four closing tags match the four opening ones added above.
                        html.Append(htmlBox.HTMLContent).Append("</font></font></font></font>");
                        // The editor is cleared only when the send is accepted, so rejected or
                        // empty input stays for editing.
                        if (SendMessage(htmlBox.TextContent, html.ToString()))
                        {
                            htmlBox.HTMLContent = "";
                        }
                        // Focus returns to the editor whether or not the message went out.
                        htmlBox.Focus();
                    }
                }
            }
        }

        /// <summary>
        /// In the designer, none of the runtime rewiring below is done.
        /// </summary>
        private void ChannelMsg_Load(object sender, EventArgs e)
        {
            if (MyUtility.IsDesignMode(this)) return;
            // The position is taken to screen coordinates and back so the smiley panel keeps the
            // same spot after it moves from panel1 to this control. panel1 sits at this control's
            // origin.
            Point p = PointToScreen(SmileyPanel.Location);
            // Re-parenting to this control and bringing the panel to the front lets it float over
            // both the conversation and the input area.
            Controls.Add(SmileyPanel);
            SmileyPanel.BringToFront();
            SmileyPanel.Location = PointToClient(p);
            SmileyPanel.Visible = false;
            // The menu entry is hidden and replaced by a toolbar button on the editor that toggles
            // the same panel.
            mnuSmiley.Visible = false;
            ToolStripButton emotion = new ToolStripButton();
            emotion.Text = mnuSmiley.Text;
            emotion.Image = mnuSmiley.Image;
            emotion.DisplayStyle = ToolStripItemDisplayStyle.Image;
            htmlBox.ToolBar.Items.Add(emotion);
            emotion.Click += delegate
            {
                SmileyPanel.Visible = !SmileyPanel.Visible;
            };
            // Keeps the button's checked look in step with the panel, including when
            // smile_ImageSelected hides the panel after a pick.
            SmileyPanel.VisibleChanged += delegate
            {
                emotion.Checked = SmileyPanel.Visible;
            };

            ToolStripButton sendfile = new ToolStripButton();
            sendfile.DisplayStyle = ToolStripItemDisplayStyle.Image;
            sendfile.Text = mnuSendFile.Text;
            sendfile.Image = mnuSendFile.Image;
            // The send-file and nudge toolbar buttons just click the matching menu items, so each
            // action's logic lives only in its menu handler.
            sendfile.Click += delegate
            {
                mnuSendFile.PerformClick();
            };

            htmlBox.TopToolStrip.Items.Add(sendfile);
            ToolStripButton nudge = new ToolStripButton();
            nudge.DisplayStyle = ToolStripItemDisplayStyle.Image;
            nudge.Text = mnuNudge.Text;
            nudge.Image = mnuNudge.Image;

            nudge.Click += delegate
            {
                mnuNudge.PerformClick();
            };
            htmlBox.TopToolStrip.Items.Add(nudge);
        }

        /// <summary>
        /// Shared paint handler for the bold, italic and underline items.
        /// </summary>
        private void FormatMenuItem_Paint(object sender, PaintEventArgs e)
        {
            ToolStripMenuItem item = (ToolStripMenuItem)sender;
            if (item.Checked)
            {
                Rectangle rectangle = e.ClipRectangle;
                // Draws a gray frame 2 px inside the item's bounds while the item is checked; for
                // example, a 152×22 clip gives a 148×18 frame.
                rectangle.Inflate(-2, -2);
                e.Graphics.DrawRectangle(Pens.Gray, rectangle);
            }
        }

        private void mnuFontColor_Click(object sender, EventArgs e)
        {
            // A stored colour is parsed back from its HTML string; no stored colour opens the
            // dialog with Color.Empty.
            colorDialog.Color = String.IsNullOrEmpty(chatFont.FontColor) ? Color.Empty : ColorTranslator.FromHtml(chatFont.FontColor);
            if (DialogResult.OK == colorDialog.ShowDialog(this))
            {
                // An empty colour clears the stored value, and the body colour is then set to an
                // empty string so the stylesheet's colour applies again.
                if (colorDialog.Color.IsEmpty)
                {
                    chatFont.FontColor = null;
                }
                else
                {
                    chatFont.FontColor = ColorTranslator.ToHtml(colorDialog.Color);
                }
                ((DispHTMLDocument)htmlBox.Document).body.style.color = chatFont.FontColor ?? "";
            }
        }

        /// <summary>
        /// Toggles the connection without confirmation, calling Disconnect(true) when connected and
        /// Connect otherwise. Its item is hidden when LoadChannel is told not to dispose the
        /// client.
        /// </summary>
        private void mnuConnect_Click(object sender, EventArgs e)
        {
            if (climain.IsConnected())
            {
                climain.Disconnect(true);
            }
            else
            {
                climain.Connect();
            }
        }

        /// <summary>
        /// Only the designer's component container is disposed here; the client is released by the
        /// Disposed handler added in LoadChannel.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void smile_ImageSelected(object sender, EventArgs e)
        {
            // Appends the chosen picture's URL as an img tag with spaces on both sides, then hides
            // the panel. The img tag also lets a message with no text pass the emptiness check in
            // SendMessage.
            htmlBox.HTMLContent += " <img src='" + SmileyPanel.SelectedUrl + "'> ";
            SmileyPanel.Visible = false;
        }

        private void mnuSmiley_Click(object sender, EventArgs e)
        {
            SmileyPanel.Visible = !SmileyPanel.Visible;
        }

        /// <summary>
        /// Raises NewEvent with empty arguments if anyone has subscribed.
        /// </summary>
        private void NotifyNewEvent()
        {
            if (NewEvent != null)
            {
                NewEvent(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Opens the font dialog preset from chatFont and applies the choice to the editor body.
        /// </summary>
        private void mnuFont_Click(object sender, EventArgs e)
        {
            // The bold, italic and underline bits are set or cleared to match chatFont, so the
            // dialog opens showing the current toggles rather than its previous font.
            FontStyle style = fontDialog.Font.Style;
            if (chatFont.Bold)
            {
                style |= FontStyle.Bold;
            }
            else
            {
                style &= ~FontStyle.Bold;
            }
            if (chatFont.Italic)
            {
                style |= FontStyle.Italic;
            }
            else
            {
                style &= ~FontStyle.Italic;
            }
            if (chatFont.Underline)
            {
                style |= FontStyle.Underline;
            }
            else
            {
                style &= ~FontStyle.Underline;
            }
            fontDialog.Font = new Font(fontDialog.Font, style);
            fontDialog.Color = String.IsNullOrEmpty(chatFont.FontColor) ? Color.Empty : ColorTranslator.FromHtml(chatFont.FontColor);
            // Sizes offered in the dialog are limited to 12 through 32 points.
            fontDialog.MinSize = 12;
            fontDialog.MaxSize = 32;
            if (DialogResult.OK == fontDialog.ShowDialog(this))
            {
                // Setting Checked raises CheckedChanged, which runs mnuBold_Click, mnuItalic_Click
                // and mnuUnderline_Click; those update chatFont and the body style for the three
                // toggles.
                mnuBold.Checked = fontDialog.Font.Bold;
                mnuItalic.Checked = fontDialog.Font.Italic;
                mnuUnderline.Checked = fontDialog.Font.Underline;
                chatFont.FontName = fontDialog.Font.Name;
                ((DispHTMLDocument)htmlBox.Document).body.style.fontFamily = chatFont.FontName ?? "";
                // The size is stored and applied as the bare number string, for example "14" for a
                // 14-point font.
                chatFont.FontSize = fontDialog.Font.Size.ToString();
                ((DispHTMLDocument)htmlBox.Document).body.style.fontSize = fontDialog.Font.Size.ToString();
            }
        }

        /// <summary>
        /// Produces the markup for one message: it builds the body text first, then wraps it
        /// according to message.Type.
        /// </summary>
        private string FormatMessageHtml(ChatMessage message)
        {
            string text = message.Html;
            // Messages without HTML use their plain text, treating null as empty.
            if (String.IsNullOrEmpty(text))
            {
                String txt = message.Text;
                if (txt == null)
                {
                    txt = "";
                }
                // Collapses each run of line breaks and the spaces or tabs around it into a single
                // newline; "a  \r\n\n  b" becomes "a\nb". The text is encoded after that.
                txt = _findLine.Replace(txt, "\n");
                text = HtmlEncode(txt);
            }
            else
            {
                // The sender's HTML keeps its formatting and pictures, without scripts or event handlers.
                text = ((IHTMLWindow6)Chat.Window).toStaticHTML(text);
            }
            // The [[b]] and [[i]] markers run after encoding, so they apply to both paths. The
            // match is non-greedy, so "[[b]]x[[b]] and [[b]]y[[b]]" becomes two separate bold
            // runs.
            text = _findBold.Replace(text, "<b>$1</b>");
            text = _findItalics.Replace(text, "<i>$1</i>");
            StringBuilder html = new StringBuilder();
            // "whisper" gives the full chat layout, "notice" an info block, "alert" a sender card
            // with text, and anything else a line prefixed with the type name.
            switch (message.Type)
            {
                case "whisper":
                    {

                        html.Append("<div class='whisper'>");
                        // The Whisper flag chooses the SndMsg or RcvMsg class, and messages from
                        // the local user get an extra MyMsg wrapper.
                        if (message.Whisper)
                        {
                            html.Append("<div class='SndMsg'>");
                        }
                        else
                        {
                            html.Append("<div class='RcvMsg'>");
                        }
                        if (ChatClient.UserEquals(message.Sender, climain.MyInfo))
                        {
                            html.Append("<div class='MyMsg'>");
                        }
                        html.Append("<div class='sender'>");
                        html.Append(MsgCardHtml(message.Sender));
                        // When there is a target, its card follows the sender's, with a WhisperTip
                        // wrapper only for whispered messages.
                        if (message.Target != null)
                        {
                            if (message.Whisper)
                            {
                                html.Append("<div class='WhisperTip'>");
                            }
                            html.Append("<div class='OlineTip'>");
                            html.Append(MsgCardHtml(message.Target));
                        }
                        html.Append("<div class='comment'>");
                        // A font tag is opened only for each property the sender set; font name,
                        // size and colour are HTML-encoded before going into the style attribute.
                        if (message.Font != null)
                        {
                            if (message.Font.Bold)
                            {
                                html.Append("<font style='font-weight:Bold'>");
                            }
                            if (message.Font.Italic)
                            {
                                html.Append("<font style='font-style:Italic'>");
                            }
                            if (message.Font.Underline)
                            {
                                html.Append("<font style='text-decoration:Underline'>");
                            }
                            if (!String.IsNullOrEmpty(message.Font.FontName))
                            {
                                html.Append("<font style='font-family:" + HtmlEncode(message.Font.FontName) + "'>");
                            }
                            if (!String.IsNullOrEmpty(message.Font.FontSize))
                            {
                                html.Append("<font style='font-size:" + HtmlEncode(message.Font.FontSize) + "'>");
                            }
                            if (!String.IsNullOrEmpty(message.Font.FontColor))
                            {
                                html.Append("<font style='color:" + HtmlEncode(message.Font.FontColor) + "'>");
                            }
                        }
                        html.Append("<div class='text'>");
                        html.Append(text);
                        // The time is the message's client time formatted with ToLongTimeString,
                        // in a fixed light gray 12 px style.
                        html.Append("</div><div class='dateTime|TipEx1  msg_custom'><b><font color='#C8C6C4' style='font-size: 12px;'>");
                        html.Append(message.ClientTime.ToLongTimeString());
                        html.Append("</font></b></div>");
                        html.Append("</div></div><div class='clear'></div>");
                        break;
                    }
                case "notice":
                    {

                        html.Append("<div class='info'>");
                        html.Append(text);
                        html.Append("</div>");
                        break;
                    }
                case "alert":
                    {
                        html.Append("<div class='SndMsg'>");
                        if (ChatClient.UserEquals(message.Sender, climain.MyInfo))
                        {
                            html.Append("<div class='MyMsg'>");
                        }
                        html.Append("<div class='sender'>");
                        html.Append(MsgCardHtml(message.Sender));
                        html.Append("<div class='comment'>");
                        html.Append(text);
                        html.Append("</div>");
                        break;
                    }
                default:
                    {
                        if (message.Sender != null)
                        {
                            html.Append(MsgCardHtml(message.Sender));
                            html.Append("</br>");
                        }
                        html.Append("<div class='info'>");
                        // Unknown types show as "type:text"; for example, type "file" with text
                        // "a.txt" shows "file:a.txt".
                        html.Append(message.Type + ":" + text);
                        html.Append("</br>");
                        break;
                    }
            }
            return html.ToString();
        }

        /// <summary>
        /// Builds a user's card: a portrait, the display name and a status tag.
        /// </summary>
        private string MsgCardHtml(ChatUser user)
        {
            StringBuilder html = new StringBuilder();
            html.Append("<div class='friend_info'>");
            // The portrait comes from the "ws.customerPortrait" public property and is embedded as
            // a base64 JPEG data URL. A missing property uses the placeholder picture, and an
            // onerror handler falls back to it if the data does not load.
            string image = user.PublicProperties["ws.customerPortrait"];
            string portrait;
            if (image == null)
            {
                portrait = "<img src='img/unload.bmp'>";
            }
            else
            {
                // The checks run in order and later ones override earlier ones, so the admin class
                // wins over agent, and agent over anonymous.
                string back_class = "<div class='friend_icon'>";
                if (user.IsAnonymous) back_class = "<div class='friend_icon2'>";
                if (user.IsAgent) back_class = "<div class='friend_icon3'>";
                if (user.IsAdmin) back_class = "<div class='friend_icon4'>";
                portrait = "<img src='data:image/jpeg;base64," + HtmlEncode(image) + "' onerror=\"this.src='img/unload.bmp'\">" + back_class;
            }
            // Agents always get the fixed agency picture, replacing any portrait chosen above.
            if (user.IsAgent) portrait = "<img src='img/agency.png'></div>";
            html.Append("<div class='customer_portrait'>");
            html.Append(portrait);
            html.Append("</div>");
            html.Append("<div class='customer_info'>");
            if (ChatClient.UserEquals(user, climain.MyInfo))
                html.Append("<div class='customer_me'>");
            else
                html.Append("<div class='customer_name'>");
            html.Append(" ");
            html.Append(HtmlEncode(user.DisplayName));
            // The status is shown only when it is set and is neither "Offline" nor "Away"; for
            // example, "Busy" is shown and "Away" is not.
            if (user.OnlineStatus != null && user.OnlineStatus != "" && user.OnlineStatus != "Offline" && user.OnlineStatus != "Away")
            {
                html.Append("<span class='customer_status'>  ");
                html.Append(HtmlEncode(user.OnlineStatus));
                html.Append(" </span>");
            }
            html.Append("</div>");
            html.Append("</div>");
            html.Append("</div>");
            return html.ToString();
        }

        /// <summary>
        /// The single entry point for client events: type selects the category, name the event, and
        /// arg1 carries the message, notice text or user.
        /// </summary>
        private void OnChatEvent(string type, string name, object arg1, object arg2, object arg3)
        {
            if (type == "Connection")
            {
                string text;
                switch (name)
                {
                    case "Idexists":
                        text = ConnectionIdexists;
                        break;
                    case "Connecting":
                        text = ConnectionConnecting;
                        break;
                    case "Connected":
                        text = ConnectionConnected;
                        break;
                    case "Cancelled":
                        text = ConnectionCancelled;
                        break;
                    case "NotEnable":
                        text = ConnectionNotEnable;
                        break;
                    case "NotLogin":
                        text = ConnectionNotLogin;
                        break;
                    case "NeedName":
                        text = ConnectionNeedName;
                        break;
                    case "Locked":
                        text = ConnectionLocked;
                        break;
                    case "ReachMax":
                        text = ConnectionReachMax;
                        break;
                    case "NeedPassword":
                        text = ConnectionNeedPassword;
                        break;
                    case "Disconnect":
                        text = ConnectionDisconnect;
                        break;
                    // An unknown connection event is shown as its name with an ellipsis; for
                    // example, "Retrying" shows "Retrying...".
                    default:
                        text = name + "...";
                        break;
                }
                // A localized text that was never set is null, and then nothing is appended.
                if (text != null)
                {
                    AppendHtml(text, "connection");
                }
            }
            if (type == "Message" && name != null)
            {
                if (name == "Load")
                {
                    // "Load" replays the client's whole message list into the view without raising
                    // NewEvent.
                    foreach (ChatMessage message in climain.Messages)
                    {
                        AppendHtml(FormatMessageHtml(message), "message");
                    }
                }
                else if (name == "Receive")
                {
                    ChatMessage message = (ChatMessage)arg1;
                    // A balloon is shown and a sound played only when the sender is someone else
                    // and this view is not in the active, visible form. The message is appended in
                    // every case.
                    if (message.Sender != null && !ChatClient.UserEquals(message.Sender, climain.MyInfo) && !IsActive)
                    {
                        MyApp.ShowBalloonInfo(string.Format(UserSay, message.Sender.DisplayName), message.Text, new System.EventHandler(ShowChat));
                    }
                    if (message.Sender != null && !MyApp.AppClient.IsMyInfo(message.Sender.UserId) && !IsActive)
                    {
                        MyApp.PlaySound("message");
                    }
                    AppendHtml(FormatMessageHtml(message), "message");
                    NotifyNewEvent();
                }
            }
            // Only the Notice, System and Broadcast names are shown. They become a "notice"
            // message, with arg1 as plain text and arg2 as HTML, so FormatMessageHtml prefers the
            // HTML when it is present.
            if (type == "Notice" && (name == "Notice" || name == "System" || name == "Broadcast"))
            {
                ChatMessage notice = new ChatMessage();
                notice.Type = "notice";
                notice.Text = (string)arg1;
                notice.Html = (string)arg2;
                AppendHtml(FormatMessageHtml(notice), "notice");
                NotifyNewEvent();
            }
            if (type == "User")
            {
                ChatUser user = arg1 as ChatUser;
                switch (name)
                {
                    case "Join":
                        AddUser(user);
                        if (!climain.IsMyInfo(user))
                        {
                            // The location shown is from IPInfo.Latest, not from the joining
                            // user's own record.
                            string location = string.Concat(IPInfo.Latest.Country, " ", IPInfo.Latest.City);
                            MyApp.ShowBalloonInfo(user.DisplayName, string.Format(UserEnterRoom, string.Concat(user.DisplayName, "(", location, ")")), new System.EventHandler(ShowChat));
                            // The room text receives the user's card markup in the page, while the
                            // balloon gets the name with the location in parentheses.
                            AppendHtml(string.Format(UserEnterRoom, MsgCardHtml(user)), "info");
                            NotifyNewEvent();
                        }
                        break;
                    case "Update":
                        UpdateListViewItem(user);
                        break;
                    case "Leave":
                        RemoveUser(user);
                        if (!climain.IsMyInfo(user))
                        {
                            MyApp.ShowBalloonInfo(user.DisplayName, string.Format(UserLeaveRoom, user.DisplayName), new System.EventHandler(ShowChat));
                            AppendHtml(string.Format(UserLeaveRoom, MsgCardHtml(user)), "info");
                        }
                        break;
                    case "List":
                        UpdateUserList();
                        break;
                    // An immediate check shows the label at once, and the second check, five
                    // seconds later, runs after the entry has passed its four-second age and hides
                    // the label unless newer typing arrived.
                    case "Typing":
                        SetUserTyping(user);
                        if (!MyApp.AppClient.IsMyInfo(user))
                        {
                            UserStatusCheck();
                            AsyncManager.SetTimeout(TimeSpan.FromSeconds(5), new Callback(UserStatusCheck));
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Enter in the editor sends as the button does.
        /// </summary>
        private void htmlBox_HTMLEnterKeyPress(object sender, EventArgs e)
        {
            SendMessage(this, e);
        }

        /// <summary>
        /// Each key press in the editor tells the client the local user is typing.
        /// </summary>
        private void htmlBox_HTMLKeyPress(object sender, EventArgs e)
        {
            climain.SetIsTyping();
        }

        /// <summary>
        /// Maps null to an empty string before encoding, so callers can pass missing names or
        /// values.
        /// </summary>
        private string HtmlEncode(string str)
        {
            if (str == null)
            {
                return "";
            }
            else
                return MyUtility.HtmlEncode(str);
        }


        /// <summary>
        /// Builds the layout: the conversation view fills the top, with the typing label and smiley
        /// panel inside it. The input area is docked at the bottom with the editor on the left and,
        /// on the right, the user list, the options menu and the send button.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.typing = new System.Windows.Forms.Label();
            this.SmileyPanel = new LiveSupport.EmotionPanel();
            this.Chat = new LiveSupport.HtmlControl();
            this.panel2 = new System.Windows.Forms.Panel();
            this.chatMenuStrip = new System.Windows.Forms.ToolStrip();
            this.mnuChat = new System.Windows.Forms.ToolStripDropDownButton();
            this.mnuStatus = new System.Windows.Forms.ToolStripMenuItem();
            this.mnumsbq = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuBusy = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuAway = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuOnline = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuSmiley = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuBold = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuItalic = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuUnderline = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFont = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFontColor = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuSave = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuSendFile = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuNudge = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuConnect = new System.Windows.Forms.ToolStripMenuItem();
            this.listView = new System.Windows.Forms.ToolStrip();
            this.mnuListView = new System.Windows.Forms.ToolStripDropDownButton();
            this.btnSend = new CSharpWin.ButtonEx();
            this.htmlHost = new System.Windows.Forms.Panel();
            this.htmlBox = new LiveSupport.HtmlBox();
            this.colorDialog = new System.Windows.Forms.ColorDialog();
            this.fontDialog = new System.Windows.Forms.FontDialog();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.chatMenuStrip.SuspendLayout();
            this.listView.SuspendLayout();
            this.htmlHost.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.typing);
            this.panel1.Controls.Add(this.SmileyPanel);
            this.panel1.Controls.Add(this.Chat);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Padding = new System.Windows.Forms.Padding(2);
            this.panel1.Size = new System.Drawing.Size(567, 204);
            this.panel1.TabIndex = 6;
            // 
            // typing
            // 
            this.typing.AutoSize = true;
            this.typing.BackColor = System.Drawing.Color.Transparent;
            this.typing.Font = new System.Drawing.Font("微软雅黑", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.typing.ForeColor = System.Drawing.Color.SteelBlue;
            this.typing.Location = new System.Drawing.Point(35, 4);
            this.typing.Name = "typing";
            this.typing.Padding = new System.Windows.Forms.Padding(3);
            this.typing.Size = new System.Drawing.Size(126, 22);
            this.typing.TabIndex = 2;
            this.typing.Text = "访客正在输入，请耐心等待....";
            this.typing.Visible = false;
            // 
            // SmileyPanel
            // 
            this.SmileyPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.SmileyPanel.BackColor = System.Drawing.Color.White;
            this.SmileyPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.SmileyPanel.Location = new System.Drawing.Point(154, 72);
            this.SmileyPanel.Name = "SmileyPanel";
            this.SmileyPanel.Size = new System.Drawing.Size(212, 128);
            this.SmileyPanel.TabIndex = 1;
            // Hidden until asked for, so its pictures are only fetched then.
            this.SmileyPanel.Visible = false;
            this.SmileyPanel.ImageSelected += new System.EventHandler(this.smile_ImageSelected);
            // 
            // Chat
            // 
            this.Chat.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Chat.Location = new System.Drawing.Point(2, 2);
            this.Chat.Name = "Chat";
            this.Chat.Size = new System.Drawing.Size(563, 200);
            this.Chat.TabIndex = 0;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.chatMenuStrip);
            this.panel2.Controls.Add(this.listView);
            this.panel2.Controls.Add(this.btnSend);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel2.Location = new System.Drawing.Point(457, 0);
            this.panel2.Margin = new System.Windows.Forms.Padding(0);
            this.panel2.Name = "panel2";
            this.panel2.Padding = new System.Windows.Forms.Padding(0, 2, 0, 0);
            this.panel2.Size = new System.Drawing.Size(110, 102);
            this.panel2.TabIndex = 3;
            // 
            // chatMenuStrip
            // 
            this.chatMenuStrip.BackColor = System.Drawing.SystemColors.MenuBar;
            this.chatMenuStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.chatMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuChat});
            this.chatMenuStrip.Location = new System.Drawing.Point(0, 27);
            this.chatMenuStrip.Name = "chatMenuStrip";
            this.chatMenuStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.chatMenuStrip.Size = new System.Drawing.Size(110, 25);
            this.chatMenuStrip.TabIndex = 6;
            this.chatMenuStrip.Text = "toolStrip1";
            // 
            // mnuChat
            // 
            this.mnuChat.BackColor = System.Drawing.SystemColors.MenuBar;
            this.mnuChat.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuStatus,
            this.mnuSmiley,
            this.mnuBold,
            this.mnuItalic,
            this.mnuUnderline,
            this.mnuFont,
            this.mnuFontColor,
            this.mnuSave,
            this.mnuSendFile,
            this.mnuNudge,
            this.mnuConnect});
            this.mnuChat.ForeColor = System.Drawing.SystemColors.ControlText;
            this.mnuChat.Image = global::LiveSupport.Properties.Resources.option;
            this.mnuChat.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.mnuChat.Name = "mnuChat";
            this.mnuChat.Size = new System.Drawing.Size(61, 22);
            this.mnuChat.Text = "选项";
            this.mnuChat.DropDownOpening += new System.EventHandler(this.mnuChat_DropDownOpening);
            // 
            // mnuStatus
            // 
            this.mnuStatus.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnumsbq,
            this.mnuBusy,
            this.mnuAway,
            this.mnuOnline});
            this.mnuStatus.Name = "mnuStatus";
            this.mnuStatus.Size = new System.Drawing.Size(152, 22);
            this.mnuStatus.Text = "在线状态";
            this.mnuStatus.DropDownOpening += new System.EventHandler(this.mnuStatus_DropDownOpening);
            // 
            // mnumsbq
            // 
            this.mnumsbq.Name = "mnumsbq";
            this.mnumsbq.Size = new System.Drawing.Size(161, 22);
            this.mnumsbq.Text = "忙碌";
            this.mnumsbq.Click += new System.EventHandler(this.mnumsbq_Click);
            // 
            // mnuBusy
            // 
            this.mnuBusy.Name = "mnuBusy";
            this.mnuBusy.Size = new System.Drawing.Size(161, 22);
            this.mnuBusy.Text = "Busy";
            this.mnuBusy.Click += new System.EventHandler(this.mnuBusy_Click);
            // 
            // mnuAway
            // 
            this.mnuAway.Name = "mnuAway";
            this.mnuAway.Size = new System.Drawing.Size(152, 22);
            this.mnuAway.Text = "离开";
            this.mnuAway.Click += new System.EventHandler(this.mnuAway_Click);
            // 
            // mnuOnline
            // 
            this.mnuOnline.Name = "mnuOnline";
            this.mnuOnline.Size = new System.Drawing.Size(152, 22);
            this.mnuOnline.Text = "在线";
            this.mnuOnline.Click += new System.EventHandler(this.mnuOnline_Click);
            // 
            // mnuSmiley
            // 
            this.mnuSmiley.Image = global::LiveSupport.Properties.Resources.emotion;
            this.mnuSmiley.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.mnuSmiley.Name = "mnuSmiley";
            this.mnuSmiley.Size = new System.Drawing.Size(152, 22);
            this.mnuSmiley.Text = "表情";
            this.mnuSmiley.ToolTipText = "插入QQ表情图形";
            this.mnuSmiley.Click += new System.EventHandler(this.mnuSmiley_Click);
            // 
            // mnuBold
            // 
            this.mnuBold.CheckOnClick = true;
            this.mnuBold.Image = global::LiveSupport.Properties.Resources.bold;
            this.mnuBold.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.mnuBold.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.mnuBold.Name = "mnuBold";
            this.mnuBold.Size = new System.Drawing.Size(152, 22);
            this.mnuBold.Text = "粗体";
            this.mnuBold.CheckedChanged += new System.EventHandler(this.mnuBold_Click);
            this.mnuBold.Paint += new System.Windows.Forms.PaintEventHandler(this.FormatMenuItem_Paint);
            // 
            // mnuItalic
            // 
            this.mnuItalic.CheckOnClick = true;
            this.mnuItalic.Image = global::LiveSupport.Properties.Resources.italic;
            this.mnuItalic.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.mnuItalic.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.mnuItalic.Name = "mnuItalic";
            this.mnuItalic.Size = new System.Drawing.Size(152, 22);
            this.mnuItalic.Text = "斜体";
            this.mnuItalic.CheckedChanged += new System.EventHandler(this.mnuItalic_Click);
            this.mnuItalic.Paint += new System.Windows.Forms.PaintEventHandler(this.FormatMenuItem_Paint);
            // 
            // mnuUnderline
            // 
            this.mnuUnderline.CheckOnClick = true;
            this.mnuUnderline.Image = global::LiveSupport.Properties.Resources.underline;
            this.mnuUnderline.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.mnuUnderline.Name = "mnuUnderline";
            this.mnuUnderline.Size = new System.Drawing.Size(152, 22);
            this.mnuUnderline.Text = "下划线";
            this.mnuUnderline.CheckedChanged += new System.EventHandler(this.mnuUnderline_Click);
            this.mnuUnderline.Paint += new System.Windows.Forms.PaintEventHandler(this.FormatMenuItem_Paint);
            // 
            // mnuFont
            // 
            this.mnuFont.Image = global::LiveSupport.Properties.Resources.font;
            this.mnuFont.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.mnuFont.Name = "mnuFont";
            this.mnuFont.Size = new System.Drawing.Size(152, 22);
            this.mnuFont.Text = "字体";
            this.mnuFont.Click += new System.EventHandler(this.mnuFont_Click);
            // 
            // mnuFontColor
            // 
            this.mnuFontColor.Image = global::LiveSupport.Properties.Resources.fontcolor;
            this.mnuFontColor.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.mnuFontColor.Name = "mnuFontColor";
            this.mnuFontColor.Size = new System.Drawing.Size(152, 22);
            this.mnuFontColor.Text = "字体颜色";
            this.mnuFontColor.Click += new System.EventHandler(this.mnuFontColor_Click);
            // 
            // mnuSave
            // 
            this.mnuSave.Image = global::LiveSupport.Properties.Resources.save;
            this.mnuSave.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.mnuSave.Name = "mnuSave";
            this.mnuSave.Size = new System.Drawing.Size(152, 22);
            this.mnuSave.Text = "保存屏幕信息";
            this.mnuSave.Click += new System.EventHandler(this.mnuSave_Click);
            // 
            // mnuSendFile
            // 
            this.mnuSendFile.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.mnuSendFile.Image = global::LiveSupport.Properties.Resources.icon_file;
            this.mnuSendFile.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.mnuSendFile.Name = "mnuSendFile";
            this.mnuSendFile.Size = new System.Drawing.Size(152, 22);
            this.mnuSendFile.Text = "发送文件";
            this.mnuSendFile.ToolTipText = "将本地文件发送给客户";
            this.mnuSendFile.Click += new System.EventHandler(this.mnuSendFile_Click);
            // 
            // mnuNudge
            // 
            this.mnuNudge.Image = global::LiveSupport.Properties.Resources.nudge;
            this.mnuNudge.Name = "mnuNudge";
            this.mnuNudge.Size = new System.Drawing.Size(152, 22);
            this.mnuNudge.Text = "发送窗口抖动";
            this.mnuNudge.Click += new System.EventHandler(this.mnuNudge_Click);
            // 
            // mnuConnect
            // 
            this.mnuConnect.Image = global::LiveSupport.Properties.Resources.connect2;
            this.mnuConnect.Name = "mnuConnect";
            this.mnuConnect.Size = new System.Drawing.Size(152, 22);
            this.mnuConnect.Text = "Connect(&N)";
            this.mnuConnect.Click += new System.EventHandler(this.mnuConnect_Click);
            // 
            // listView
            // 
            this.listView.BackColor = System.Drawing.SystemColors.MenuBar;
            this.listView.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.listView.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.listView.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuListView});
            this.listView.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.listView.Location = new System.Drawing.Point(0, 2);
            this.listView.Name = "listView";
            this.listView.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.listView.Size = new System.Drawing.Size(110, 25);
            this.listView.TabIndex = 7;
            this.listView.Text = "toolStrip2";
            // 
            // mnuListView
            // 
            this.mnuListView.ForeColor = System.Drawing.Color.Black;
            this.mnuListView.Image = global::LiveSupport.Properties.Resources.users;
            this.mnuListView.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.mnuListView.Name = "mnuListView";
            this.mnuListView.Size = new System.Drawing.Size(85, 22);
            this.mnuListView.Text = "在线访客";
            // 
            // btnSend
            // 
            this.btnSend.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnSend.ForeColor = System.Drawing.Color.White;
            this.btnSend.Location = new System.Drawing.Point(0, 53);
            this.btnSend.Name = "btnSend";
            this.btnSend.Size = new System.Drawing.Size(110, 45);
            this.btnSend.TabIndex = 2;
            this.btnSend.Text = "Smile";
            this.btnSend.UseVisualStyleBackColor = false;
            this.btnSend.Click += new System.EventHandler(this.SendMessage);
            // 
            // htmlHost
            // 
            this.htmlHost.Controls.Add(this.htmlBox);
            this.htmlHost.Controls.Add(this.panel2);
            this.htmlHost.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.htmlHost.Location = new System.Drawing.Point(0, 204);
            this.htmlHost.Name = "htmlHost";
            this.htmlHost.Size = new System.Drawing.Size(567, 102);
            this.htmlHost.TabIndex = 4;
            // 
            // htmlBox
            // 
            this.htmlBox.BackColor = System.Drawing.SystemColors.Window;
            this.htmlBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.htmlBox.Location = new System.Drawing.Point(0, 0);
            this.htmlBox.Name = "htmlBox";
            this.htmlBox.Padding = new System.Windows.Forms.Padding(2);
            this.htmlBox.Size = new System.Drawing.Size(457, 102);
            this.htmlBox.TabIndex = 6;
            this.htmlBox.HTMLEnterKeyPress += new System.EventHandler(this.htmlBox_HTMLEnterKeyPress);
            this.htmlBox.HTMLKeyPress += new System.EventHandler(this.htmlBox_HTMLKeyPress);
            // 
            // ChannelMsg
            // 
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.htmlHost);
            this.Name = "ChannelMsg";
            this.Size = new System.Drawing.Size(567, 306);
            this.Load += new System.EventHandler(this.ChannelMsg_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.chatMenuStrip.ResumeLayout(false);
            this.chatMenuStrip.PerformLayout();
            this.listView.ResumeLayout(false);
            this.listView.PerformLayout();
            this.htmlHost.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// The user is stored in Tag; RemoveUser and UpdateListViewItem find the item by comparing
        /// that tag with ChatClient.UserEquals.
        /// </summary>
        private void AddListViewItem(ChatUser user)
        {
            ToolStripMenuItem item = new ToolStripMenuItem();
            item.Tag = user;
            SetUserInfo(user, item);
            mnuListView.DropDownItems.Add(item);
        }

        /// <summary>
        /// Runs on CheckedChanged, like the bold handler.
        /// </summary>
        private void mnuItalic_Click(object sender, EventArgs e)
        {
            chatFont.Italic = mnuItalic.Checked;
            ((DispHTMLDocument)htmlBox.Document).body.style.fontStyle = chatFont.Italic ? "Italic" : "";
        }

        /// <summary>
        /// Binds this view to a client once and prepares the page; autodispose says whether this
        /// view owns the client.
        /// </summary>
        public void LoadChannel(ChatClient channelclient, bool autodispose)
        {
            if (channelclient == null)
            {
                throw new ArgumentNullException("channelclient");
            }
            // A second call throws, because climain can be set only once.
            if (climain != null)
            {
                throw new Exception("Chat channel is already loaded");
            }
            // The document is written in full here, and later appends go into its body.
            Chat.EnsureDocument();
            object missing = Missing.Value;
            IHTMLDocument2 document = (IHTMLDocument2)Chat.Document;
            document.open("text/html", missing, missing, missing);
            document.write(new object[] { "<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Strict//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml-strict.dtd\">" });
            // The base element makes relative paths such as img/unload.bmp and img/agency.png
            // resolve against MyApp.BaseUrl.
            document.write(new object[] { "<html xmlns=\"http://www.w3.org/1999/xhtml\" xmlns:ext=\"http://www.chatdesk.example/xhtml\"> <head> <base id=\"base__id\" href=\"" + MyApp.BaseUrl + "\" />" });
            // The stylesheet is linked by a file URL, with backslashes turned into forward
            // slashes.
            document.write(new object[] { "<link href=\"file:///" + MyApp.CombineBaseDir("skin/Chat.css").Replace('\\', '/') + "\" rel=\"stylesheet\" type=\"text/css\"></head><body class='none'>" });
            document.write(new object[] { "</body></html>" });
            document.close();
            // climain is set before events are attached, so OnChatEvent can use it from the first
            // event.
            climain = channelclient;
            climain.AttachAllEvent(new ChatEventHandler(OnChatEvent));
            // When the control is disposed, the handler is detached; only an owned client is also
            // disconnected and disposed.
            this.Disposed += delegate
            {
                if (climain != null)
                {
                    climain.DetachAllEvent(new ChatEventHandler(OnChatEvent));
                    if (autodispose)
                    {
                        climain.Disconnect(true);
                        climain.Dispose();
                        climain = null;
                    }
                }
            };

            // A client not owned by this view cannot be connected or disconnected from its menu.
            if (!autodispose)
            {
                mnuConnect.Visible = false;
            }
            if (!climain.IsConnected())
            {
                climain.Connect();
            }
            else
            {
                // An already connected client raises no new Connected event, so one is passed in
                // here to show the connected message.
                OnChatEvent("Connection", "Connected", null, null, null);
            }
        }

        /// <summary>
        /// Rebuilds the status submenu each time it opens, so exactly one item at most is checked.
        /// </summary>
        private void mnuStatus_DropDownOpening(object sender, EventArgs e)
        {
            // All checks and the caption are cleared first; a status that matches no case leaves
            // everything unchecked and the caption empty.
            mnumsbq.Checked = false;
            mnuBusy.Checked = false;
            mnuAway.Checked = false;
            mnuOnline.Checked = false;
            mnuStatus.Text = "";
            if (climain.MyInfo == null)
            {
                mnuStatus.Enabled = false;
            }
            else
            {
                mnuStatus.Enabled = true;
                // AppearOffline marks the Online item.
                if (climain.MyInfo.AppearOffline)
                {
                    mnuOnline.Checked = true;
                    mnuStatus.Text = mnuOnline.Text;
                }
                else
                {
                    switch (climain.MyInfo.OnlineStatus)
                    {
                        case OnlineStatus.Online:
                            mnuOnline.Checked = true;
                            mnuStatus.Text = mnuOnline.Text;
                            break;
                        case OnlineStatus.Busy:
                            mnuBusy.Checked = true;
                            mnuStatus.Text = mnuBusy.Text;
                            break;
                        case OnlineStatus.Away:
                            mnuAway.Checked = true;
                            mnuStatus.Text = mnuAway.Text;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Used as the click handler for balloons; it shows this view and focuses the editor.
        /// </summary>
        private void ShowChat(object sender, EventArgs e)
        {
            MyUtility.MakeVisible(this);
            htmlBox.Focus();
        }

        /// <summary>
        /// Sends the "nudge" emotion through the client.
        /// </summary>
        private void mnuNudge_Click(object sender, EventArgs e)
        {
            climain.SendEmotion("nudge");
        }

        /// <summary>
        /// The connect item's caption follows the current state: Disconnect while connected,
        /// Connecting while connecting, else Connect.
        /// </summary>
        private void mnuChat_DropDownOpening(object sender, EventArgs e)
        {
            if (climain.IsConnected())
            {
                mnuConnect.Text = "Disconnect(&D)";
            }
            else if (climain.IsConnecting())
            {
                mnuConnect.Text = "Connecting(&C)";
            }
            else
            {
                mnuConnect.Text = "Connect(&C)";
            }
            // The status submenu is refreshed as well, so its caption is current before it is
            // opened.
            mnuStatus_DropDownOpening(mnuStatus, e);
        }

        /// <summary>
        /// Also sets Busy, like mnuBusy_Click.
        /// </summary>
        private void mnumsbq_Click(object sender, EventArgs e)
        {
            climain.SetOnlineStatus(OnlineStatus.Busy);
        }

        /// <summary>
        /// Online users show just the name; others get the status in parentheses, for example "Ann
        /// (Busy)".
        /// </summary>
        private void SetUserInfo(ChatUser user, ToolStripMenuItem item)
        {
            item.Text = user.DisplayName;
            if (user.OnlineStatus == OnlineStatus.Online)
            {
                return;
            }
            item.Text = item.Text + " (" + user.OnlineStatus + ")";
        }

        /// <summary>
        /// The local user is never removed from the list.
        /// </summary>
        private void RemoveUser(ChatUser user)
        {
            if (!ChatClient.UserEquals(user, climain.MyInfo))
            {
                foreach (ToolStripMenuItem item in mnuListView.DropDownItems)
                {
                    if (ChatClient.UserEquals((ChatUser)item.Tag, user))
                    {
                        mnuListView.DropDownItems.Remove(item);
                        // Stopping right after Remove matters: going on with the foreach over the
                        // changed collection would throw.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Saves the whole page, styles link included, to a chosen .html file, replacing any
        /// existing file.
        /// </summary>
        private void mnuSave_Click(object sender, EventArgs e)
        {
            String html = ((DispHTMLDocument)Chat.Document).documentElement.outerHTML;
            using (SaveFileDialog saveFileDialog = new SaveFileDialog())
            {
                saveFileDialog.Filter = "HTML Archive (.html)|*.html";
                if (DialogResult.OK == saveFileDialog.ShowDialog(this))
                {
                    using (System.IO.StreamWriter stream = new System.IO.StreamWriter(saveFileDialog.FileName, false))
                    {
                        stream.Write(html);
                    }
                }
            }
        }

        /// <summary>
        /// Needs a connection, then picks a file starting in the user's documents folder.
        /// </summary>
        private void mnuSendFile_Click(object sender, EventArgs e)
        {
            if (!climain.IsConnected())
            {
                MyApp.Alert(this, "您已经与客户断开连接！", "发送文件");
            }
            else
            {
                string path;
                using (OpenFileDialog ofd = new OpenFileDialog())
                {
                    ofd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    if (ofd.ShowDialog(this) != DialogResult.OK)
                    {
                        return;
                    }
                    path = ofd.FileName;
                }
                System.IO.FileInfo file = new System.IO.FileInfo(path);
                // Files up to 3,000,000 bytes are allowed. The size shown is whole kilobytes by
                // integer division; for example, 2,500,000 bytes shows as 2441.
                if (file.Length <= 3000000)
                {
                    if (MyApp.Confirm(this, string.Format(SendFileConfirm, path, file.Length / 1024), path))
                    {
                        // A failed send is reported with the exception message instead of being
                        // thrown.
                        try
                        {
                            climain.OperatorSendFile(path);
                        }
                        catch (Exception ex)
                        {
                            MyApp.Alert(this, ex.Message, "发送文件错误");
                        }
                    }
                }
                else
                {
                    MyApp.Alert(this, FileSizeMessage, FileSizeTitle);
                }
            }
        }

        /// <summary>
        /// Returns false without sending when there is nothing to send; otherwise it returns the
        /// client's result.
        /// </summary>
        public bool SendMessage(string text, string html)
        {
            bool result;
            if (html == null)
            {
                html = "";
            }
            if (text == null)
            {
                text = "";
            }
            // Whitespace-only text is rejected unless the HTML holds an img tag (matched
            // case-insensitively), so a message of only a smiley still goes out.
            if (text.Trim().Length == 0 && html.IndexOf("<img", StringComparison.OrdinalIgnoreCase) == -1)
            {
                result = false;
            }
            else
            {
                // The placeholder is replaced in both text and HTML only when CannedUser is set;
                // otherwise it stays as typed.
                if (!String.IsNullOrEmpty(CannedUser))
                {
                    text = _findCannedUser.Replace(text, CannedUser);
                    html = _findCannedUser.Replace(html, CannedUser);
                }
                //替换 客服姓名
                String user = MyApp.AppClient.MyInfo.DisplayName;
                // "<<Yourdianad>>" (any case) becomes the local user's display name, read from
                // MyApp.AppClient rather than climain.
                text = _findYourdianad.Replace(text, user);
                html = _findYourdianad.Replace(html, user);
                result = climain.SendMessage(text, html);
            }
            return result;
        }

        /// <summary>
        /// Chat customer.
        /// </summary>
        public void SetCustomer(ChatCustomer customer)
        {
            // Does nothing unless maps are enabled; the lookup for the customer's IP address
            // completes in the callback.
            if (IPInfo.ShowMap)
            {
                IPInfo info = new IPInfo(customer.IPAddress);
                // The thumbnail is added only when a position was found, and it is appended at the
                // end of the conversation, floated right.
                info.RunUpdateHandler(delegate
                {
                    if (!String.IsNullOrEmpty(info.Position))
                    {
                        HTMLImg mapImage = (HTMLImg)((DispHTMLDocument)Chat.Document).createElement("img");
                        IHTMLStyle style = ((DispHTMLImg)mapImage).style;
                        style.cssText = "float:right;margin:2px;";
                        ((DispHTMLImg)mapImage).src = info.GetMapImageUrl();
                        style.width = "80px";
                        style.height = "60px";
                        // Hovering enlarges the picture from 80×60 to 320×240, leaving restores
                        // it, and a click opens the map page in a new window.
                        style.cursor = "pointer";
                        style.border = "1px solid #ccc";
                        ((DispHTMLImg)mapImage).attachEvent("onmouseover", DelegateDispatcher.OneReturn(new OneReturnFunction(delegate
                        {
                            ((DispHTMLImg)mapImage).style.width = "320px";
                            ((DispHTMLImg)mapImage).style.height = "240px";
                            return null;
                        })));
                        ((DispHTMLImg)mapImage).attachEvent("onmouseout", DelegateDispatcher.OneReturn(new OneReturnFunction(delegate
                        {
                            ((DispHTMLImg)mapImage).style.width = "80px";
                            ((DispHTMLImg)mapImage).style.height = "60px";
                            return null;
                        })));
                        ((DispHTMLImg)mapImage).attachEvent("onclick", DelegateDispatcher.OneReturn(new OneReturnFunction(delegate
                        {
                            ((DispHTMLDocument)Chat.Document).parentWindow.open(info.GetMapPageUrl(), "", "", false);
                            return null;
                        })));
                        ((IHTMLElement2)((DispHTMLDocument)Chat.Document).body).insertAdjacentElement("beforeEnd", (IHTMLElement)mapImage);
                    }
                });
            }
        }

        /// <summary>
        /// Rebuilds the whole list: the local user first, then every other user once.
        /// </summary>
        private void UpdateUserList()
        {
            mnuListView.DropDownItems.Clear();
            ChatUser myInfo = climain.MyInfo;
            AddListViewItem(myInfo);
            foreach (ChatUser user in climain.Users)
            {
                if (!ChatClient.UserEquals(user, myInfo))
                {
                    AddListViewItem(user);
                }
            }
        }

        /// <summary>
        /// Runs on CheckedChanged, like the bold handler.
        /// </summary>
        private void mnuUnderline_Click(object sender, EventArgs e)
        {
            chatFont.Underline = mnuUnderline.Checked;
            ((DispHTMLDocument)htmlBox.Document).body.style.textDecoration = chatFont.Underline ? "Underline" : "";
        }

        /// <summary>
        /// Null until LoadChannel has run, and null again after an owned client is disposed.
        /// </summary>
        public ChatClient Client { get { return climain; } }

        /// <summary>
        /// True only when the control is visible and its form is the active form; this gates
        /// balloons and sounds.
        /// </summary>
        public bool IsActive
        {
            get { return Visible && MyUtility.IsActiveForm(FindForm()); }
        }

        /// <summary>
        /// Refreshes the caption of the item whose tag matches the user.
        /// </summary>
        private void UpdateListViewItem(ChatUser user)
        {
            // For the local user, the client's own MyInfo is used, so its caption reflects the
            // stored state.
            if (ChatClient.UserEquals(user, climain.MyInfo))
            {
                user = climain.MyInfo;
            }
            foreach (ToolStripMenuItem item in mnuListView.DropDownItems)
            {
                if (ChatClient.UserEquals((ChatUser)item.Tag, user))
                {
                    SetUserInfo(user, item);
                    break;
                }
            }
        }

        /// <summary>
        /// Recomputes the typing label from the entries that are still fresh.
        /// </summary>
        private void UserStatusCheck()
        {
            List<string> names = new List<string>();
            // Iterating over a copy allows removing stale entries from the list inside the loop.
            foreach (TypingEntry message in lastMessageList.ToArray())
            {
                // Entries older than four seconds are dropped; for example, an entry made at
                // 10:00:00 is gone at a check at 10:00:05.
                if (DateTime.Now - message.LastTime > TimeSpan.FromSeconds(4))
                {
                    lastMessageList.Remove(message);
                    continue;
                }
                // Names are collected once each and never include the local user, so repeated
                // events from one user show a single name.
                if (!names.Contains(message.User.DisplayName) && !MyApp.AppClient.IsMyInfo(message.User))
                {
                    names.Add(message.User.DisplayName);
                }
            }
            if (names.Count == 0)
            {
                typing.Visible = false;
            }
            else
            {
                // Several names are joined with " and "; for example, Ann and Bob give "Ann and
                // Bob" in the format text.
                typing.Text = String.Format(UserTypingMessage, String.Join(" and ", names.ToArray()));
                typing.Visible = true;
            }
        }


        /// <summary>
        /// Texts used in messages and dialogs. CannedUser, when set, replaces the
        /// "&lt;&lt;CannedUser&gt;&gt;" placeholder in sent messages.
        /// </summary>
        public string CannedUser;
        public string ConnectionCancelled;
        public string ConnectionConnected;
        public string ConnectionConnecting;
        public string ConnectionDisconnect;
        public string ConnectionError;
        public string ConnectionIdexists;
        public string ConnectionLocked;
        public string ConnectionNeedName;
        public string ConnectionNeedPassword;
        public string ConnectionNotEnable;
        public string ConnectionNotLogin;
        public string ConnectionReachMax;
        public string DisconnectMessage;
        public string DisconnectTitle;
        /// <summary>
        /// The bound client, set only by LoadChannel.
        /// </summary>
        private ChatClient climain;
        private EmotionPanel SmileyPanel;
        public string FileSizeMessage;
        public string FileSizeTitle;
        /// <summary>
        /// Holds the current formatting choices, with null meaning unset for name, size and colour.
        /// </summary>
        private ChatFont chatFont;
        private FontDialog fontDialog;
        private HtmlBox htmlBox;
        private HtmlControl Chat;
        private ToolStripMenuItem mnuItalic;
        private Label typing;
        private ToolStripMenuItem mnuUnderline;
        private ToolStripDropDownButton mnuChat;
        private Panel panel1;
        private Panel panel2;
        private Panel htmlHost;
        /// <summary>
        /// Matches a run of line breaks with any spaces or tabs around it, used to normalise plain
        /// text.
        /// </summary>
        private Regex _findLine = new Regex(@"[\t ]*\r*\n+[\t ]*", RegexOptions.IgnoreCase);
        /// <summary>
        /// Placeholders in outgoing messages, matched in any case.
        /// </summary>
        private Regex _findCannedUser = new Regex(@"<<CannedUser>>", RegexOptions.IgnoreCase);
        private Regex _findYourdianad = new Regex(@"<<Yourdianad>>", RegexOptions.IgnoreCase);
        /// <summary>
        /// Non-greedy matches for text between paired [[b]] or [[i]] markers, used on incoming
        /// message bodies.
        /// </summary>
        private Regex _findBold = new Regex(@"\[\[b\]\](.*?)\[\[b\]\]", RegexOptions.IgnoreCase);
        private Regex _findItalics = new Regex(@"\[\[i\]\](.*?)\[\[i\]\]", RegexOptions.IgnoreCase);
        private ToolStripMenuItem mnuStatus;
        public string SendFileConfirm;
        private ToolStripMenuItem mnuSendFile;
        private ToolStripMenuItem mnuSave;
        public string SpellErrorMessage;
        public string SpellErrorTitle;
        private ToolStrip chatMenuStrip;
        private ToolStrip listView;
        private ToolStripMenuItem mnuConnect;
        public string UserEnterRoom;
        public string UserLeaveRoom;
        private ToolStripDropDownButton mnuListView;
        public string UserSay;
        public string UserTypingMessage;
        private ToolStripMenuItem mnuAway;
        private ToolStripMenuItem mnuBusy;
        private ColorDialog colorDialog;
        private ToolStripMenuItem mnuOnline;
        private ToolStripMenuItem mnumsbq;
        private ToolStripMenuItem mnuFontColor;
        private ToolStripMenuItem mnuBold;
        private ToolStripMenuItem mnuSmiley;
        private ToolStripMenuItem mnuFont;
        private CSharpWin.ButtonEx btnSend;
        private IContainer components;
        private ToolStripMenuItem mnuNudge;

        /// <summary>
        /// One typing event: who typed and when it arrived.
        /// </summary>
        private class TypingEntry
        {
            public DateTime LastTime;
            public ChatUser User;

            public TypingEntry()
            {
                // The time is set at creation, so an entry's age counts from when the event was
                // received.
                LastTime = DateTime.Now;
            }
        }
    }
}
