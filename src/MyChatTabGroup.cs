using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LiveSupport.Controls;

namespace LiveSupport
{
    /// <summary>
    /// 会话标签组：每个客户一个会话标签（ChannelMsg 加 MySupportPanel，使用该客户会话的独立
    /// ChatClient），另有一个客服之间的群聊标签（使用 MyApp.AppClient）。
    /// </summary>
    public class MyChatTabGroup : TabControl
    {
        private readonly Dictionary<string, TabPage> customerPages = new Dictionary<string, TabPage>(StringComparer.InvariantCultureIgnoreCase);
        private TabPage agentsPage;
        private ContextMenuStrip tabMenu;
        private ToolStripMenuItem closeMenuItem;
        private ChatClient appClient;

        private const string AgentsChatTitle = "客服群聊";
        private const string CloseTabText = "关闭会话(&C)";

        public MyChatTabGroup()
        {
            this.Name = "MyChatTabGroup";
            this.closeMenuItem = new ToolStripMenuItem();
            this.closeMenuItem.Name = "closeMenuItem";
            this.closeMenuItem.Text = CloseTabText;
            this.closeMenuItem.Click += new EventHandler(this.closeMenuItem_Click);
            this.tabMenu = new ContextMenuStrip();
            this.tabMenu.Name = "tabMenu";
            this.tabMenu.Items.Add(this.closeMenuItem);
            this.MouseUp += new MouseEventHandler(this.MyChatTabGroup_MouseUp);

            MyApp.ChatTabGroup = this;

            // Nothing else opens the chat once a customer has been accepted, so the group watches
            // the agents' client for customers that become accepted by this agent.
            appClient = MyApp.AppClient;
            if (appClient != null)
            {
                appClient.AllEvent += new ChatEventHandler(this.AppClient_AllEvent);
            }
            this.Disposed += new EventHandler(this.MyChatTabGroup_Disposed);
        }

        /// <summary>
        /// 打开（或切换到）与该客户的会话标签。join 为 true 时以客服身份加入会话，否则只旁观。
        /// </summary>
        public void ChatWith(ChatCustomer customer, bool join)
        {
            if (customer == null)
            {
                throw new ArgumentNullException("customer");
            }
            TabPage page;
            if (customerPages.TryGetValue(customer.UserId, out page))
            {
                this.SelectedTab = page;
                return;
            }

            // The customer's session is its own place on the chat service: a second client logs
            // into it with the customer's id, sharing the agent's login cookies.
            ChatClient client = new ChatClient(MyApp.AppClient.Url, customer.UserId);
            client.IncludeAppSession = join;
            client.SetCookie(MyApp.AppCookie);
            client.SetTimeoutInterval(TimeSpan.FromMilliseconds(500));

            ChannelMsg channel = new ChannelMsg();
            channel.Dock = DockStyle.Fill;
            MySupportPanel panel = new MySupportPanel();

            page = new TabPage(string.IsNullOrEmpty(customer.DisplayName) ? customer.UserId : customer.DisplayName);
            page.Name = customer.UserId;
            page.Tag = customer.UserId;
            page.Controls.Add(channel);
            channel.AddRightPanel(panel);
            this.TabPages.Add(page);
            customerPages[customer.UserId] = page;

            // With autodispose the channel disconnects and disposes the client when the tab goes.
            channel.LoadChannel(client, true);
            channel.SetCustomer(customer);
            panel.SetInfo(customer, client, channel);
            panel.CoBrowseClick += delegate { ShowCoBrowse(page, customer); };
            this.SelectedTab = page;
        }

        /// <summary>
        /// 在会话标签上方显示同步浏览，打开访客所在的页面；取消时关闭。
        /// </summary>
        private void ShowCoBrowse(TabPage page, ChatCustomer customer)
        {
            CoBrowseCtrl coBrowse = null;
            foreach (Control child in page.Controls)
            {
                if (child is CoBrowseCtrl)
                {
                    coBrowse = (CoBrowseCtrl)child;
                }
            }
            if (coBrowse == null)
            {
                coBrowse = new CoBrowseCtrl();
                coBrowse.Dock = DockStyle.Top;
                coBrowse.Height = page.ClientSize.Height / 2;
                Splitter splitter = new Splitter { Dock = DockStyle.Top };
                page.Controls.Add(splitter);
                page.Controls.Add(coBrowse);
                coBrowse.CancelCoBrowse += delegate
                {
                    coBrowse.CoStop();
                    page.Controls.Remove(splitter);
                    splitter.Dispose();
                    coBrowse.Dispose();
                };
            }
            // The agents' client keeps the visitor's latest page; the tab's copy is from the accept.
            ChatCustomer latest = MyApp.AppClient.FindCustomer(customer.UserId);
            coBrowse.Url = (latest ?? customer).Url;
            coBrowse.CoStart();
        }

        /// <summary>
        /// 是否已打开客服群聊标签。
        /// </summary>
        public bool HasAgentsChat()
        {
            return agentsPage != null;
        }

        /// <summary>
        /// 打开（或切换到）客服群聊标签。
        /// </summary>
        public void OpenAgentsChat()
        {
            if (agentsPage != null)
            {
                this.SelectedTab = agentsPage;
                return;
            }
            ChannelMsg channel = new ChannelMsg();
            channel.Dock = DockStyle.Fill;
            TabPage page = new TabPage(AgentsChatTitle);
            page.Name = "agentsPage";
            page.Controls.Add(channel);
            this.TabPages.Add(page);
            agentsPage = page;
            // The agents' client belongs to the application: the channel only detaches from it.
            channel.LoadChannel(MyApp.AppClient, false);
            this.SelectedTab = page;
        }

        /// <summary>
        /// 关闭客服群聊标签。
        /// </summary>
        public void CloseAgentsChat()
        {
            if (agentsPage != null)
            {
                CloseTab(agentsPage);
            }
        }

        private void CloseTab(TabPage page)
        {
            if (page == agentsPage)
            {
                agentsPage = null;
            }
            string userId = page.Tag as string;
            if (userId != null)
            {
                customerPages.Remove(userId);
            }
            ContainerControl container = (ContainerControl)this.GetContainerControl();
            if (container != null && page.Contains(container.ActiveControl))
            {
                // Mono selects the next control when a page that holds the active control is removed,
                // and then reads the removed tab; the tabs are selected first, even when the window
                // does not have the focus.
                this.Select();
            }
            this.TabPages.Remove(page);
            // Disposing the page disposes its ChannelMsg, which disconnects a customer's client.
            page.Dispose();
        }

        private static bool IsAcceptedBy(ChatCustomer customer, ChatClient client)
        {
            return customer != null && customer.Status == "Accepted" && client.IsMyInfo(customer.AgentUserId);
        }

        private void AppClient_AllEvent(string type, string name, object p1, object p2, object p3)
        {
            if (type != ChatEvents.CustomerChanged || name == ChatActions.Removed || IsDisposed)
            {
                return;
            }
            ChatCustomer customer = p1 as ChatCustomer;
            // Only the change that makes the customer accepted by this agent opens the tab, so a
            // closed tab is not reopened by later updates of the same customer.
            if (IsAcceptedBy(customer, appClient) && !IsAcceptedBy(p2 as ChatCustomer, appClient))
            {
                ChatWith(customer, true);
            }
        }

        private void MyChatTabGroup_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right)
            {
                return;
            }
            for (int i = 0; i < this.TabCount; i++)
            {
                if (this.GetTabRect(i).Contains(e.Location))
                {
                    this.SelectedIndex = i;
                    this.tabMenu.Show(this, e.Location);
                    return;
                }
            }
        }

        private void closeMenuItem_Click(object sender, EventArgs e)
        {
            if (this.SelectedTab != null)
            {
                CloseTab(this.SelectedTab);
            }
        }

        private void MyChatTabGroup_Disposed(object sender, EventArgs e)
        {
            if (appClient != null)
            {
                appClient.AllEvent -= new ChatEventHandler(this.AppClient_AllEvent);
            }
            tabMenu.Dispose();
            if (MyApp.ChatTabGroup == this)
            {
                MyApp.ChatTabGroup = null;
            }
        }
    }
}
