/*
 * Shows a tree of departments and agents built from department XML, with customers in a live
 * session listed under the agent serving them, and handles the context-menu actions on those
 * nodes. On Load, and on each GetDepartmentsResult event, SetDepartment rebuilds the whole tree,
 * carrying over each department's expanded state. It then relabels agent nodes through
 * UpdateAgentStatus and re-adds every known customer through ApplyCustomer. Later server events
 * from AppClient.AllEvent relabel agents or add, move and remove customer nodes. A node's Tag
 * holds either a department or user XmlElement or a ChatCustomer, and each handler decides what
 * the selected node is from that Tag.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
using System.Xml;
using LiveSupport.Forms;

namespace LiveSupport.Controls
{
    public partial class MyAgentTree : UserControl
    {
        /// <summary>
        /// Texts for the prompts, confirmations and alerts below. The delete and agent-not-ready
        /// messages are used as format strings whose {0} gets a department or agent display name.
        /// This class reads these fields but never assigns them.
        /// </summary>
        public string DepartmentNameMessage;
        public string CreateDepartmentTitle;
        public string RenameDepartmentTitle;
        public string DeleteDepartmentMessage;
        public string DeleteDepartmentTitle;
        public string AgentNameMessage;
        public string CreateAgentTitle;
        public string DeleteAgentMessage;
        public string DeleteAgentTitle;
        public string AgentNotReadyMessage;
        public string AgentNotReadyTitle;
        public string AddAgentNotFoundMessage;

        #region Public Methonds

        #region Life

        public MyAgentTree()
        {
            InitializeComponent();
            Localizer.Instance.Register(this);
        }

        private void MyAgentTree_Load(object sender, EventArgs e)
        {
            // Builds the tree at once from department XML the client already holds, instead of
            // waiting for the next GetDepartmentsResult event.
            if (!string.IsNullOrEmpty(MyApp.AppClient.LastDepartmentXml))
            {
                SetDepartment(MyApp.AppClient.LastDepartmentXml);
            }

            // The handler added here is removed in MyAgentTree_Disposed, so the client's event
            // stops calling into this control once it is disposed.
            MyApp.AppClient.AllEvent += new ChatEventHandler(AppClient_AllEvent);
            this.Disposed += new EventHandler(MyAgentTree_Disposed);

            // SetUI does nothing while MyInfo is null, so it runs again on each OnlineUpdate
            // event.
            SetUI();
        }

        #endregion

        #region Set Properties

        #endregion

        #region Event Handling

        /// <summary>
        /// The checks are separate ifs rather than else-ifs, so every branch whose condition
        /// matches runs. For the department and new-agent results, param1 is cast to string[] and
        /// its first element is read: the department XML for the first, and a result code for the
        /// second.
        /// </summary>
        private void AppClient_AllEvent(string command, string sub, object param1, object param2, object param3)
        {
            if (command == ChatCommand.Server && sub == ChatServerCommand.GetDepartmentsResult)
            {
                SetDepartment(((string[])param1)[0]);
            }

            // The command and sub checks come before the cast, so param1 is cast only when the
            // event is a NewAgentResult. This is the reply to the AddAgent call in
            // addAgentToolStripMenuItem_Click.
            if (command == ChatCommand.Server && sub == ChatServerCommand.NewAgentResult && ((string[])param1)[0] == ChatResult.UserIdNotFound)
            {
                MyApp.Alert(AddAgentNotFoundMessage, ChatResult.UserIdNotFound);
            }

            if (command == ChatServerCommand.OnlineUpdate)
            {
                // SetUI runs here as well, because MyInfo may still have been null at Load, when
                // SetUI returned early.
                UpdateAgentStatus();
                SetUI();
            }

            if (command == ChatServerCommand.OnlineUpdateOK)
            {
                UpdateAgentStatus();
            }

            if (command == ChatServerCommand.RegisterCustomer)
            {
                ChatCustomer customer = param1 as ChatCustomer;
                if (customer != null)
                {
                    // A GoneCustomer sub removes the customer. ApplyCustomer also removes it
                    // whenever its status is not SessionStart.
                    ApplyCustomer(customer, sub == ChatServerCommand.GoneCustomer);
                }
            }
        }

        #endregion

        #region Business Logic

        /// <summary>
        /// Rebuilds the tree from department XML. The old root nodes are kept in a list so the
        /// recursive overload can match new departments to old ones and keep their expanded state.
        /// </summary>
        private void SetDepartment(string xml)
        {
            List<TreeNode> lastDepartment = new List<TreeNode>();

            foreach (TreeNode node in agentTreeView.Nodes)
            {
                lastDepartment.Add(node);
            }

            XmlDocument doc = new XmlDocument();
            // LoadXml throws on malformed XML before the tree is touched, so the old tree stays as
            // it was.
            doc.LoadXml(xml);

            // BeginUpdate stops repainting while the nodes are cleared and refilled; EndUpdate
            // below lets it repaint again.
            agentTreeView.BeginUpdate();
            // Mono collapses the selected node when it is removed, which would lose its state.
            agentTreeView.SelectedNode = null;
            agentTreeView.Nodes.Clear();

            SetDepartment(doc.DocumentElement, agentTreeView.Nodes, lastDepartment);
            // The new agent nodes carry only their plain display names and no customers. Status
            // labels and colours, the current user's own menu, and the customer nodes must
            // therefore be applied again here.
            UpdateAgentStatus();

            foreach (ChatCustomer customer in MyApp.AppClient.Customers)
            {
                ApplyCustomer(customer, false);
            }

            agentTreeView.EndUpdate();
        }

        /// <summary>
        /// Adds one node for each direct "department" child of root, then recurses into nested
        /// departments. lastNodes holds the matching old nodes at the same depth, or null if the
        /// parent department had no old match.
        /// </summary>
        private void SetDepartment(XmlElement root, TreeNodeCollection nodes, IList lastNodes)
        {
            foreach (XmlElement element in root.SelectNodes("department"))
            {
                TreeNode node = new TreeNode();
                node.Tag = element;
                node.Text = element.GetAttribute("name");
                node.SelectedImageKey = node.ImageKey = "department";
                node.ContextMenuStrip = agentContextMenuStrip;
                nodes.Add(node);

                TreeNode lastNode = null;

                // The old nodes are checked in order, and each one is tested for an equal id, then
                // an equal name, before the next. A name match on an earlier node therefore beats
                // an id match on a later one. For example, with old nodes [id 1 "X", id 2 "Y"], a
                // new department with id 2 and name "X" matches the first node. Old nodes whose
                // Tag is not an XmlElement, such as customer nodes, are skipped.
                if (lastNodes != null)
                {
                    foreach (TreeNode lastDepartmentNode in lastNodes)
                    {
                        XmlElement lastElement = lastDepartmentNode.Tag as XmlElement;
                        if (lastElement != null)
                        {
                            if (element.GetAttribute("id") == lastElement.GetAttribute("id"))
                            {
                                lastNode = lastDepartmentNode;
                                break;
                            }
                            else
                            {
                                if (element.GetAttribute("name") == lastElement.GetAttribute("name"))
                                {
                                    lastNode = lastDepartmentNode;
                                    break;
                                }
                            }
                        }
                    }
                }

                // The recursion runs before the agents are added, so sub-departments appear above
                // the department's own agents.
                SetDepartment(element, node.Nodes, lastNode == null ? null : lastNode.Nodes);

                // Each agent node starts with its plain display name and customerContextMenuStrip.
                // UpdateAgentStatus later sets its status text and colour, and gives the current
                // user's own node myContextMenuStrip.
                foreach (object user in element.SelectNodes("user"))
                {
                    XmlElement userElement = (XmlElement)user;

                    TreeNode userNode = new TreeNode();
                    userNode.Tag = userElement;
                    userNode.Text = userElement.GetAttribute("displayname");
                    userNode.SelectedImageKey = userNode.ImageKey = "customer";
                    userNode.ContextMenuStrip = customerContextMenuStrip;

                    node.Nodes.Add(userNode);
                }

                // A department with no old match starts expanded. A matched one expands only if
                // its old node was expanded. Expand is called after the children are added.
                if (lastNode == null || lastNode.IsExpanded)
                {
                    node.Expand();
                }
            }
        }

        /// <summary>
        /// Walks the whole tree from each root. The overload below changes only "user" nodes.
        /// </summary>
        private void UpdateAgentStatus()
        {
            foreach (TreeNode node in agentTreeView.Nodes)
            {
                UpdateAgentStatus(node);
            }
        }

        /// <summary>
        /// Sets one agent node's text and colour from the client's live user list, then recurses
        /// into all children. Customer nodes and departments are passed through unchanged apart
        /// from that recursion.
        /// </summary>
        private void UpdateAgentStatus(TreeNode node)
        {
            XmlElement element = node.Tag as XmlElement;
            if (element != null && element.LocalName == "user")
            {
                // An agent the client cannot find is shown as not online: grey, with a suffix
                // added to the XML display name.
                ChatUser agent = MyApp.AppClient.FindUser(element.GetAttribute("userid"));
                if (agent == null)
                {
                    node.ForeColor = System.Drawing.Color.Gray;
                    node.Text = element.GetAttribute("displayname") + "(不在线)";
                }
                else
                    if (MyApp.AppClient.IsMyInfo(agent))
                    {
                        // The current user's own node swaps to myContextMenuStrip, which offers
                        // the status choices. A bold font is created only once per node, because
                        // NodeFont stays set after the first update.
                        node.ContextMenuStrip = myContextMenuStrip;

                        node.ForeColor = System.Drawing.Color.Red;
                        if (node.NodeFont == null)
                            node.NodeFont = new System.Drawing.Font(agentTreeView.Font, System.Drawing.FontStyle.Bold);

                        // Uses MyInfo rather than agent. AppearOffline takes priority over the
                        // status. Otherwise Online shows the bare name, Away and Busy get fixed
                        // suffixes, and any other status shows its enum name, for example
                        // "Name(Offline)".
                        node.Text = !MyApp.AppClient.MyInfo.AppearOffline ?
                            (MyApp.AppClient.MyInfo.OnlineStatus == OnlineStatus.Online ? MyApp.AppClient.MyInfo.DisplayName :
                            (MyApp.AppClient.MyInfo.OnlineStatus == OnlineStatus.Away ? MyApp.AppClient.MyInfo.DisplayName + "(离开)" :
                            (MyApp.AppClient.MyInfo.OnlineStatus == OnlineStatus.Busy ? MyApp.AppClient.MyInfo.DisplayName + "(忙碌)" :
                            MyApp.AppClient.MyInfo.DisplayName + "(" + MyApp.AppClient.MyInfo.OnlineStatus + ")"))) : MyApp.AppClient.MyInfo.DisplayName + "(将在线)";
                    }
                    else
                        if (agent.AppearOffline)
                        {
                            // Other agents follow the same order: AppearOffline first, then Online
                            // shown in blue, then Away, Busy or any other status shown in black
                            // with a suffix.
                            node.ForeColor = System.Drawing.Color.Black;
                            node.Text = agent.DisplayName + "(将在线)";
                        }
                        else
                            if (agent.OnlineStatus == OnlineStatus.Online)
                            {
                                node.ForeColor = System.Drawing.Color.Blue;
                                node.Text = agent.DisplayName;
                            }
                            else
                                if (agent.OnlineStatus == OnlineStatus.Away)
                                {
                                    node.ForeColor = System.Drawing.Color.Black;
                                    node.Text = agent.DisplayName + "(离开)";
                                }
                                else
                                    if (agent.OnlineStatus == OnlineStatus.Busy)
                                    {
                                        node.ForeColor = System.Drawing.Color.Black;
                                        node.Text = agent.DisplayName + "(忙碌)";
                                    }
                                    else
                                    {
                                        node.ForeColor = System.Drawing.Color.Black;
                                        node.Text = agent.DisplayName + "(" + agent.OnlineStatus + ")";
                                    }
            }

            foreach (TreeNode each in node.Nodes)
            {
                UpdateAgentStatus(each);
            }
        }

        /// <summary>
        /// Any status other than SessionStart forces removal. This way a customer whose session has
        /// ended is dropped even when the caller, such as SetDepartment, passes false.
        /// </summary>
        private void ApplyCustomer(ChatCustomer chatCustomer, bool remove)
        {
            if (chatCustomer.Status != ChatStatus.SessionStart)
            {
                remove = true;
            }

            foreach (TreeNode node in agentTreeView.Nodes)
            {
                ApplyCustomer(chatCustomer, remove, node);
            }
        }

        /// <summary>
        /// Finds agent ("user") nodes whose "userid" equals the customer's AgentUserId, ignoring
        /// case, and adds or refreshes the customer node there. Copies of this customer under any
        /// other agent, or under every agent when removing, are deleted. Other nodes (departments,
        /// nested departments) are only searched for agents.
        /// </summary>
        private void ApplyCustomer(ChatCustomer customer, bool remove, TreeNode node)
        {
            XmlElement element = node.Tag as XmlElement;
            if (element != null && element.LocalName == "user")
            {
                string id = element.GetAttribute("userid");
                // isMine marks the agent whose node should hold this customer. Every other agent
                // node that has a copy of the customer loses it below.
                bool isMine = string.Equals(customer.AgentUserId, id, StringComparison.InvariantCultureIgnoreCase);
                TreeNode foundNode = null;

                // The children are copied into an ArrayList first because Remove() changes
                // node.Nodes during the loop.
                foreach (TreeNode customerNode in new ArrayList(node.Nodes))
                {
                    ChatCustomer localCustomer = customerNode.Tag as ChatCustomer;
                    if (localCustomer != null && string.Equals(localCustomer.UserId, customer.UserId, StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (!remove && isMine)
                        {
                            foundNode = customerNode;
                        }
                        else
                        {
                            customerNode.Remove();
                        }
                    }
                }

                // This returns only from the current agent node. The caller's loop still visits
                // every other agent, so copies everywhere are removed.
                if (remove)
                {
                    return;
                }

                // New customer nodes use the "transfered" image and allContextMenuStrip. Tag and
                // Text are set below for both new and existing nodes.
                if (isMine && foundNode == null)
                {
                    foundNode = new TreeNode();
                    foundNode.SelectedImageKey = foundNode.ImageKey = "transfered";
                    foundNode.ContextMenuStrip = allContextMenuStrip;
                    node.Nodes.Add(foundNode);

                    // Expands an agent only when this customer is its first child, so a branch
                    // the user collapsed is not reopened by later arrivals.
                    if (node.Nodes.Count == 1)
                        node.Expand();
                }

                // Reached when this agent is not the customer's agent, so there is nothing to add
                // or refresh here.
                if (foundNode == null)
                {
                    return;
                }

                // The Tag is swapped for the latest customer object, so the menu handlers act on
                // current data, and the text follows any change of display name.
                foundNode.Tag = customer;
                foundNode.Text = customer.DisplayName;
            }
            else
            {
                // Departments are searched recursively. Agent nodes are handled above and never
                // recursed into, so customer nodes are never searched.
                foreach (TreeNode each in node.Nodes)
                {
                    ApplyCustomer(customer, remove, each);
                }
            }
        }

        #endregion

        #endregion

        #region Event Handling

        /// <summary>
        /// Double-clicking a customer opens its detail dialog, and double-clicking another agent
        /// opens an instant-message window. Departments and the user's own agent node are ignored.
        /// </summary>
        private void agentTreeView_DoubleClick(object sender, EventArgs e)
        {
            TreeNode node = agentTreeView.SelectedNode;
            if (node == null)
            {
                return;
            }

            if (node.Tag is ChatCustomer)
            {
                detailtoolStripMenuItem_Click(sender, e);
            }
            else
            {
                XmlElement element = node.Tag as XmlElement;
                if (element == null || element.LocalName != "user" || string.Equals(MyApp.AppClient.MyInfo.UserId, element.GetAttribute("userid"), StringComparison.InvariantCultureIgnoreCase))
                {
                    return;
                }

                sendMessageToolStripMenuItem_Click(sender, e);
            }
        }

        /// <summary>
        /// The menu strips are shared by all nodes of a kind, so setting Visible once here covers
        /// every node. It changes only these eight admin-only items; the designer starts four of
        /// them hidden.
        /// </summary>
        private void SetUI()
        {
            if (MyApp.AppClient.MyInfo == null)
            {
                return;
            }

            bool isAdmin = MyApp.AppClient.MyInfo.IsAdmin;

            addDepartmentToolStripMenuItem.Visible = isAdmin;
            renameDepartmentToolStripMenuItem.Visible = isAdmin;
            addAgentToolStripMenuItem.Visible = isAdmin;
            removeAgentToolStripMenuItem.Visible = isAdmin;
            pingToolStripMenuItem.Visible = isAdmin;
            offableToolStripMenuItem.Visible = isAdmin;
            setMessageToolStripMenuItem.Visible = isAdmin;
            removeDepartmentToolStripMenuItem.Visible = isAdmin;
        }

        /// <summary>
        /// Enables the two items that need a live agent only when the client can find the selected
        /// agent online. This relies on agentTreeView_MouseDown having selected the right-clicked
        /// node.
        /// </summary>
        private void customerContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            TreeNode node = agentTreeView.SelectedNode;
            if (node == null)
            {
                return;
            }

            XmlElement element = node.Tag as XmlElement;
            if (element == null || element.LocalName != "user")
            {
                return;
            }

            ChatUser agent = MyApp.AppClient.FindUser(element.GetAttribute("userid"));
            if (agent == null)
            {
                sendMessageToolStripMenuItem.Enabled = false;
                offableToolStripMenuItem.Enabled = false;
            }
            else
            {
                sendMessageToolStripMenuItem.Enabled = true;
                offableToolStripMenuItem.Enabled = true;
            }
        }

        /// <summary>
        /// Rebuilds the invite and transfer submenus each time the customer menu opens. The
        /// candidates are every known user except the customer's current agent. Both menus are
        /// enabled only when the current user owns the customer or is an admin, and at least one
        /// candidate exists.
        /// </summary>
        private void allContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            TreeNode node = agentTreeView.SelectedNode;
            if (node == null)
            {
                return;
            }

            ChatCustomer customer = node.Tag as ChatCustomer;
            if (customer == null)
            {
                return;
            }

            bool isMine = string.Equals(customer.AgentUserId, MyApp.AppClient.MyInfo.UserId, StringComparison.InvariantCultureIgnoreCase);

            List<ChatUser> invitees = new List<ChatUser>();
            foreach (ChatUser user in MyApp.AppClient.Users)
            {
                if (!string.Equals(customer.AgentUserId, user.UserId, StringComparison.InvariantCultureIgnoreCase))
                    invitees.Add(user);
            }

            // Clearing first stops entries from piling up over repeated openings.
            inviteToolStripMenuItem.DropDownItems.Clear();
            transferToolStripMenuItem.DropDownItems.Clear();

            if ((isMine || MyApp.AppClient.MyInfo.IsAdmin) && invitees.Count > 0)
            {
                inviteToolStripMenuItem.Enabled = true;
                transferToolStripMenuItem.Enabled = true;

                // Puts the current user first and the rest in display-name order. For example,
                // with users Me, Bob and Ann and the customer served by Bob, the list becomes Me,
                // Ann.
                invitees.Sort(delegate (ChatUser left, ChatUser right)
                {
                    if (left.UserId == right.UserId)
                        return 0;
                    if (left.UserId == MyApp.AppClient.MyInfo.UserId)
                        return -1;
                    if (right.UserId == MyApp.AppClient.MyInfo.UserId)
                        return 1;
                    return string.Compare(left.DisplayName, right.DisplayName);
                });

                foreach (ChatUser user in invitees)
                {
                    string name = user.DisplayName;
                    // Users who are not online get their status in parentheses, for example
                    // "Ann(Away)".
                    if (user.OnlineStatus != OnlineStatus.Online)
                    {
                        name = name + "(" + user.OnlineStatus + ")";
                    }

                    // Each entry's Tag holds its ChatUser, which agentItem_Click reads back.
                    ToolStripMenuItem inviteItem = new ToolStripMenuItem(name, Properties.Resources.agent, new EventHandler(agentItem_Click));
                    inviteItem.Tag = user;
                    inviteToolStripMenuItem.DropDownItems.Add(inviteItem);

                    // Both submenus use agentItem_Click. The handler tells invite from transfer by
                    // OwnerItem, so items must stay direct children of those two menu items.
                    ToolStripMenuItem transferItem = new ToolStripMenuItem(name, inviteItem.Image, new EventHandler(agentItem_Click));
                    transferItem.Tag = user;
                    transferToolStripMenuItem.DropDownItems.Add(transferItem);
                }
            }
            else
            {
                inviteToolStripMenuItem.Enabled = false;
                transferToolStripMenuItem.Enabled = false;
            }
        }

        private void onlineToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // This only asks the client to change status. The node text changes on the next
            // OnlineUpdate or OnlineUpdateOK event.
            MyApp.AppClient.SetOnlineStatus(OnlineStatus.Online);
        }

        private void awayToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MyApp.AppClient.SetOnlineStatus(OnlineStatus.Away);
        }

        private void busyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MyApp.AppClient.SetOnlineStatus(OnlineStatus.Busy);
        }

        private void offlineToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MyApp.AppClient.SetOnlineStatus(OnlineStatus.Offline);
        }

        /// <summary>
        /// Removes the selected agent from its department. The user element's XML parent is the
        /// department element it was read from, which supplies the department id.
        /// </summary>
        private void removeAgentToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TreeNode node = agentTreeView.SelectedNode;
            if (node == null)
            {
                return;
            }

            XmlElement element = node.Tag as XmlElement;
            if (element == null || element.LocalName != "user")
            {
                return;
            }

            if (!MyApp.Confirm(this, string.Format(DeleteAgentMessage, element.GetAttribute("displayname")), DeleteAgentTitle))
            {
                return;
            }

            MyApp.AppClient.RemoveAgent(((XmlElement)element.ParentNode).GetAttribute("id"), element.GetAttribute("userid"));
        }

        /// <summary>
        /// An admin may stop their own agent entry only when more than one user node with their id
        /// sits directly under a root node. For example, being listed in two top-level departments
        /// gives a count of 2, which enables the item. For non-admins the item is always disabled.
        /// </summary>
        private void myContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (MyApp.AppClient.MyInfo.IsAdmin)
            {
                int myNodeCount = 0;
                foreach (TreeNode node in agentTreeView.Nodes)
                {
                    foreach (TreeNode departmentNode in node.Nodes)
                    {
                        XmlElement element = departmentNode.Tag as XmlElement;
                        if (element != null && element.LocalName == "user" && string.Equals(element.GetAttribute("userid"), MyApp.AppClient.MyInfo.UserId, StringComparison.OrdinalIgnoreCase))
                            myNodeCount++;
                    }
                }

                deleteToolStripMenuItem.Enabled = myNodeCount > 1;
            }
            else
                deleteToolStripMenuItem.Enabled = false;
        }

        /// <summary>
        /// A cancelled, empty or whitespace-only name sends nothing. The tree itself is not changed
        /// here, only by later server events.
        /// </summary>
        private void addDepartmentToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var name = MyApp.Prompt(this, DepartmentNameMessage, CreateDepartmentTitle);
            if (string.IsNullOrEmpty(name))
            {
                return;
            }

            name = name.Trim();

            if (name.Length == 0)
            {
                return;
            }

            MyApp.AppClient.NewDepartment(name);
        }

        private void renameDepartmentToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TreeNode node = agentTreeView.SelectedNode;
            if (node == null)
            {
                return;
            }

            XmlElement element = node.Tag as XmlElement;
            if (element == null || element.LocalName != "department")
            {
                return;
            }

            // The prompt opens filled with the department's current name.
            string name = MyApp.Prompt(this, DepartmentNameMessage, RenameDepartmentTitle, element.GetAttribute("name"));
            if (string.IsNullOrEmpty(name))
            {
                return;
            }

            name = name.Trim();

            if (name.Length == 0)
            {
                return;
            }

            MyApp.AppClient.RenameDepartment(element.GetAttribute("id"), name);
        }

        private void removeDepartmentToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TreeNode node = agentTreeView.SelectedNode;
            if (node == null)
            {
                return;
            }

            XmlElement element = node.Tag as XmlElement;
            if (element == null || element.LocalName != "department")
            {
                return;
            }

            if (!MyApp.Confirm(this, string.Format(DeleteDepartmentMessage, element.GetAttribute("name")), DeleteDepartmentTitle))
            {
                return;
            }

            MyApp.AppClient.DeleteDepartment(element.GetAttribute("id"));
        }

        /// <summary>
        /// The trimmed text is sent with the department id. A UserIdNotFound reply raises the alert
        /// in AppClient_AllEvent.
        /// </summary>
        private void addAgentToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TreeNode node = agentTreeView.SelectedNode;
            if (node == null)
            {
                return;
            }

            XmlElement element = node.Tag as XmlElement;
            if (element == null || element.LocalName != "department")
            {
                return;
            }

            string name = MyApp.Prompt(this, AgentNameMessage, CreateAgentTitle);
            if (string.IsNullOrEmpty(name))
            {
                return;
            }

            name = name.Trim();

            if (name.Length == 0)
            {
                return;
            }

            MyApp.AppClient.AddAgent(element.GetAttribute("id"), name);
        }

        /// <summary>
        /// Reached from the user's own node through myContextMenuStrip. It sends the same
        /// RemoveAgent call as removeAgentToolStripMenuItem_Click, for the department that contains
        /// the selected node.
        /// </summary>
        private void deleteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TreeNode node = agentTreeView.SelectedNode;
            if (node == null)
            {
                return;
            }

            XmlElement element = node.Tag as XmlElement;
            if (element == null || element.LocalName != "user")
            {
                return;
            }

            if (!MyApp.Confirm(this, string.Format(DeleteAgentMessage, element.GetAttribute("displayname")), DeleteAgentTitle))
            {
                return;
            }

            MyApp.AppClient.RemoveAgent(((XmlElement)element.ParentNode).GetAttribute("id"), element.GetAttribute("userid"));
        }

        private void offableToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TreeNode node = agentTreeView.SelectedNode;

            if (node == null)
            {
                return;
            }

            XmlElement element = node.Tag as XmlElement;
            if (element == null || element.LocalName != "user")
            {
                return;
            }

            // Enabled only while the agent is online, as set in customerContextMenuStrip_Opening.
            MyApp.AppClient.ChangeToOffline(element.GetAttribute("userid"));
        }

        private void setMessageToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TreeNode node = agentTreeView.SelectedNode;

            if (node == null)
            {
                return;
            }

            ChatCustomer customer = node.Tag as ChatCustomer;

            if (customer == null || MyApp.ChatTabGroup == null)
            {
                return;
            }

            // The same call as chatWithToolStripMenuItem_Click, except that it passes true. The
            // item is shown only to admins.
            MyApp.ChatTabGroup.ChatWith(customer, true);
        }

        private void detailtoolStripMenuItem_Click(object sender, EventArgs e)
        {
            TreeNode node = agentTreeView.SelectedNode;

            if (node == null)
            {
                return;
            }

            ChatCustomer customer = node.Tag as ChatCustomer;

            if (customer == null)
            {
                return;
            }

            // The dialog is modal, and the using block disposes it once it closes.
            using (CustomerDetailsForm cdf = new CustomerDetailsForm(customer))
            {
                cdf.StartPosition = FormStartPosition.CenterScreen;
                cdf.ShowDialog(this);
            }
        }

        private void chatWithToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TreeNode node = agentTreeView.SelectedNode;

            if (node == null)
            {
                return;
            }

            ChatCustomer customer = node.Tag as ChatCustomer;
            if (customer == null || MyApp.ChatTabGroup == null)
            {
                return;
            }

            MyApp.ChatTabGroup.ChatWith(customer, false);
        }

        private void sendMessageToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TreeNode node = agentTreeView.SelectedNode;

            if (node == null)
            {
                return;
            }

            XmlElement element = node.Tag as XmlElement;

            if (element == null || element.LocalName != "user")
            {
                return;
            }

            // Offline agents, who are not found by the client, and the user's own node open
            // nothing.
            ChatUser agent = MyApp.AppClient.FindUser(element.GetAttribute("userid"));
            if (agent == null || MyApp.AppClient.IsMyInfo(agent))
            {
                return;
            }

            AgentInstantForm.ActiveAgentInstantForm(agent);
        }

        /// <summary>
        /// Clicking the parent item does nothing itself. Its submenu entries call agentItem_Click.
        /// </summary>
        private void inviteToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void transferToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Runs for both the invite and the transfer submenu entries built in
        /// allContextMenuStrip_Opening.
        /// </summary>
        private void agentItem_Click(object sender, EventArgs e)
        {
            TreeNode node = agentTreeView.SelectedNode;
            if (node == null)
            {
                return;
            }

            ChatCustomer customer = node.Tag as ChatCustomer;
            if (customer == null)
            {
                return;
            }

            ToolStripMenuItem item = (ToolStripMenuItem)sender;
            ChatUser agent = (ChatUser)item.Tag;

            // A target other than the current user who is not online needs confirmation first.
            // Picking oneself never asks.
            if (agent.OnlineStatus != OnlineStatus.Online && !MyApp.AppClient.IsMyInfo(agent) && !MyApp.Confirm(this, string.Format(AgentNotReadyMessage, agent.DisplayName), AgentNotReadyTitle))
            {
                return;
            }

            // The parent item tells the two actions apart, since both submenus share this handler.
            if (item.OwnerItem == inviteToolStripMenuItem)
            {
                MyApp.AppClient.InviteToSession(customer.UserId, agent.UserId);
            }

            if (item.OwnerItem == transferToolStripMenuItem)
            {
                MyApp.AppClient.TransferToSession(customer.UserId, agent.UserId);
            }
        }

        private void agentTreeView_MouseDown(object sender, MouseEventArgs e)
        {
            // Selects the node under the cursor for any mouse button, so a right-click selects the
            // node before its menu opens. Clicking empty space clears the selection, and the
            // handlers then return early.
            agentTreeView.SelectedNode = agentTreeView.GetNodeAt(e.X, e.Y);
        }

        private void MyAgentTree_Disposed(object sender, EventArgs e)
        {
            // A new delegate with the same target and method removes the one added in
            // MyAgentTree_Load.
            MyApp.AppClient.AllEvent -= new ChatEventHandler(AppClient_AllEvent);
        }

        #endregion

        private void pingToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TreeNode node = agentTreeView.SelectedNode;
            if (node == null)
            {
                return;
            }

            XmlElement element = node.Tag as XmlElement;
            if (element == null || element.LocalName != "user")
            {
                return;
            }

            // Passes the selected agent's id and display name to SetAgentForm and shows it as a
            // modal dialog. The item is shown only to admins.
            using (SetAgentForm form = new SetAgentForm())
            {
                form.SetAgent(element.GetAttribute("userid"), element.GetAttribute("displayname"));
                form.ShowDialog(this);
            }
        }
    }
}
