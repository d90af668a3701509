/*
 * Opens one whisper window per agent, kept in a static map keyed by the agent's UserId, and reuses
 * it while it is still alive. The constructor first replays the matching whispers the shared
 * client already holds, then listens on its AllEvent for new ones. Both paths go through IsBetween
 * and AppendMessage. Sending only hands the text to the client. Disposing the window unsubscribes
 * from the client and drops its map entry.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Web;
using System.Windows.Forms;

namespace LiveSupport.Forms
{
    /// <summary>
    /// 客服之间的即时消息窗口：每位客服一个窗口，显示本人与对方之间的悄悄话，并可发送新消息。
    /// 发出的消息在服务器回送后才显示（服务器把悄悄话同时发给发送者和接收者）。
    /// </summary>
    public class AgentInstantForm : Form
    {
        /// <summary>
        /// Keys ignore case, so "Bob" and "bob" share one window.
        /// </summary>
        private static Dictionary<string, AgentInstantForm> s_forms =
            new Dictionary<string, AgentInstantForm>(StringComparer.OrdinalIgnoreCase);

        private TextBox tbHistory;
        private TextBox tbInput;
        private Button btnSend;

        private ChatClient client;
        private ChatUser agent;

        /// <summary>
        /// 打开与此客服的对话窗口；已打开时将其显示到前面。
        /// </summary>
        public static void ActiveAgentInstantForm(ChatUser agent)
        {
            // Without an id there is no map key, so no window opens.
            if (agent == null || string.IsNullOrEmpty(agent.UserId))
            {
                return;
            }
            AgentInstantForm form;
            // A closed window stays in the map as a disposed form and is replaced here by a new
            // one.
            if (!s_forms.TryGetValue(agent.UserId, out form) || form.IsDisposed)
            {
                form = new AgentInstantForm(agent);
                s_forms[agent.UserId] = form;
            }
            if (form.WindowState == FormWindowState.Minimized)
            {
                form.WindowState = FormWindowState.Normal;
            }
            form.Show();
            form.Activate();
            form.tbInput.Focus();
        }

        private AgentInstantForm(ChatUser agent)
        {
            this.agent = agent;
            this.client = MyApp.AppClient;
            InitializeComponent();
            this.Text = "与 " + (string.IsNullOrEmpty(agent.DisplayName) ? agent.UserId : agent.DisplayName) + " 的对话";

            // Earlier whispers are copied in before subscribing, so the history shows first and
            // live messages follow it.
            foreach (ChatMessage msg in this.client.Messages)
            {
                if (IsBetween(msg))
                {
                    AppendMessage(msg);
                }
            }
            this.client.AllEvent += OnClientEvent;
            this.Disposed += delegate
            {
                this.client.AllEvent -= OnClientEvent;
                AgentInstantForm current;
                // The entry is removed only while it still points to this form, so disposing an
                // old window never drops a newer one under the same id.
                if (s_forms.TryGetValue(this.agent.UserId, out current) && current == this)
                {
                    s_forms.Remove(this.agent.UserId);
                }
            };
        }

        /// <summary>
        /// 是否为本人与此客服之间的悄悄话（任一方向）。
        /// </summary>
        private bool IsBetween(ChatMessage msg)
        {
            // Public messages and whispers missing either end are never shown here.
            if (msg == null || !msg.Whisper || msg.Sender == null || msg.Target == null)
            {
                return false;
            }
            if (IsAgent(msg.Sender) && this.client.IsMyInfo(msg.Target.UserId))
            {
                return true;
            }
            return this.client.IsMyInfo(msg.Sender.UserId) && IsAgent(msg.Target);
        }

        private bool IsAgent(ChatUser user)
        {
            // This compares ignoring case, the same way as the map key.
            return string.Equals(user.UserId, this.agent.UserId, StringComparison.OrdinalIgnoreCase);
        }

        private void AppendMessage(ChatMessage msg)
        {
            string name = string.IsNullOrEmpty(msg.Sender.DisplayName) ? msg.Sender.UserId : msg.Sender.DisplayName;
            // Line breaks are normalised, so "a\nb" and "a\r\nb" both become "a\r\nb" for the
            // multiline TextBox; null text shows as empty.
            string text = (msg.Text ?? "").Replace("\r\n", "\n").Replace("\n", "\r\n");
            this.tbHistory.AppendText(name + "  " + msg.ClientTime.ToString("HH:mm:ss") + "\r\n" + text + "\r\n\r\n");
        }

        private void OnClientEvent(string type, string name, object data, object from, object to)
        {
            // Data that is not a ChatMessage casts to null, and IsBetween rejects it.
            if (type == "Message" && name == "Receive")
            {
                ChatMessage msg = data as ChatMessage;
                if (IsBetween(msg))
                {
                    AppendMessage(msg);
                }
            }
        }

        private void btnSend_Click(object sender, EventArgs e)
        {
            string text = this.tbInput.Text.Trim();
            if (text.Length == 0)
            {
                this.tbInput.Focus();
                return;
            }
            // A false return means nothing was sent, and the typed text stays in the box for
            // another try.
            if (!this.client.SendWhisperMessage(this.agent.UserId, text, HttpUtility.HtmlEncode(text)))
            {
                MyApp.Alert(this, "对方不在客服列表中，消息未发送。", this.Text);
                return;
            }
            // Nothing is appended here, so the message shows only when it comes back through
            // OnClientEvent.
            this.tbInput.Clear();
            this.tbInput.Focus();
        }

        private void InitializeComponent()
        {
            this.tbHistory = new TextBox();
            this.tbInput = new TextBox();
            this.btnSend = new Button();
            this.SuspendLayout();
            // 
            // tbHistory
            // 
            this.tbHistory.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.tbHistory.BackColor = SystemColors.Window;
            this.tbHistory.Location = new Point(12, 12);
            this.tbHistory.Multiline = true;
            this.tbHistory.Name = "tbHistory";
            this.tbHistory.ReadOnly = true;
            this.tbHistory.ScrollBars = ScrollBars.Vertical;
            this.tbHistory.Size = new Size(396, 250);
            this.tbHistory.TabIndex = 2;
            this.tbHistory.TabStop = false;
            // 
            // tbInput
            // 
            this.tbInput.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.tbInput.Location = new Point(12, 270);
            this.tbInput.Multiline = true;
            this.tbInput.Name = "tbInput";
            this.tbInput.ScrollBars = ScrollBars.Vertical;
            this.tbInput.Size = new Size(315, 52);
            this.tbInput.TabIndex = 0;
            // 
            // btnSend
            // 
            this.btnSend.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnSend.Location = new Point(333, 270);
            this.btnSend.Name = "btnSend";
            this.btnSend.Size = new Size(75, 52);
            this.btnSend.TabIndex = 1;
            this.btnSend.Text = "发送";
            this.btnSend.UseVisualStyleBackColor = true;
            this.btnSend.Click += new EventHandler(this.btnSend_Click);
            // 
            // AgentInstantForm
            // 
            this.AcceptButton = this.btnSend;
            this.AutoScaleMode = AutoScaleMode.None;
            this.ClientSize = new Size(420, 334);
            this.Controls.Add(this.tbHistory);
            this.Controls.Add(this.tbInput);
            this.Controls.Add(this.btnSend);
            this.MinimumSize = new Size(300, 240);
            this.Name = "AgentInstantForm";
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "客服对话";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
