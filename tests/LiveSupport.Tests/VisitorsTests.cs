/*
 * Drives the live-support client end to end through its visitor features. Each test joins uniquely
 * named visitors through StandIn's visitor URLs. It then hands Run a list of Func<bool> steps that
 * act on the client's controls and check the customers MyApp.AppClient knows. A step reports false
 * while what it waits for is not there yet. The closures share the ids, controls and timestamps
 * that earlier steps set, so the steps depend on their order. Every visitor a test joins is
 * recorded and sent a leave when Run ends, pass or fail.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using LiveSupport;
using LiveSupport.Controls;
using LiveSupport.Forms;
using Xunit;

namespace LiveSupport.Tests
{
    /// <summary>
    /// The waiting queue, the customer list, the departments tree, the visitors window and
    /// the ignore dialog, run through MyApp.Run against the stand-in and its visitor commands.
    /// </summary>
    public class VisitorsTests
    {
        /// <summary>
        /// Ids returned by Join in the current test. xUnit makes a new instance of the class for
        /// each test, so the list starts empty for every test and Run's cleanup only touches that
        /// test's visitors.
        /// </summary>
        private readonly List<string> visitors = new List<string>();

        #region Helpers

        /// <summary>
        /// Appends the first six hex digits of a fresh Guid in "N" format, so Unique("qa") gives
        /// something like "qa3f9c1b". Only the prefix fixes the order between names of one test,
        /// e.g. "La…" sorts before "Lb…" whatever the suffix, which the sort checks rely on.
        /// </summary>
        private static string Unique(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 6);
        }

        /// <summary>
        /// Joins a visitor by name into a department and returns the id the response body carries.
        /// more is appended raw to the query, so callers start it with '&amp;' and escape values
        /// themselves, as the referrers are. From the assertions, department 1 shows as 售前咨询 and
        /// department 2 as 售后服务.
        /// </summary>
        private string Join(string name, int department, string more = "")
        {
            string id = StandIn.Get("/visitor/join?name=" + name + "&department=" + department + more);
            visitors.Add(id);
            return id;
        }

        /// <summary>
        /// Makes the visitor ask for a chat; the tests then expect a browsing visitor to become
        /// Waiting and an invited one Accepted.
        /// </summary>
        private static void Ask(string id)
        {
            StandIn.Get("/visitor/ask?id=" + id);
        }

        /// <summary>
        /// Runs the steps logged in, then lets the test's visitors leave whatever happened.
        /// </summary>
        private void Run(string user, string password, params Func<bool>[] steps)
        {
            // The try/finally sends the leaves even when a step's assertion throws.
            try
            {
                Ui.RunLoggedIn(user, password, steps);
            }
            finally
            {
                // Visitors a test already sent away itself are still listed here and get another
                // leave request.
                foreach (string id in visitors)
                {
                    // A WebException from one leave is swallowed, so the remaining visitors still
                    // leave and an exception thrown inside this finally cannot replace the test's
                    // own failure.
                    try { StandIn.Get("/visitor/leave?id=" + id); } catch (WebException) { }
                }
            }
        }

        /// <summary>
        /// Null when the client does not know the id, e.g. once the visitor has left; several steps
        /// wait on that.
        /// </summary>
        private static ChatCustomer Customer(string id)
        {
            return MyApp.AppClient.FindCustomer(id);
        }

        /// <summary>
        /// A null agent accepts any agent, so Is(id, "Waiting", null) checks the status alone. A
        /// customer the client does not know gives false rather than an exception.
        /// </summary>
        private static bool Is(string id, string status, string agent)
        {
            ChatCustomer c = Customer(id);
            return c != null && c.Status == status && (agent == null || c.AgentUserId == agent);
        }

        /// <summary>
        /// Sets this agent's chat limit to the chats it holds plus extra (held only by the client,
        /// so that the stand-in's account stays as it was for other tests).
        /// </summary>
        private static void CapAt(int extra)
        {
            // Counts only Accepted chats held by this agent. With no chats, CapAt(1) sets
            // MaxCustomers to "1", so after one accept a second is over the limit; CapAt(0) leaves
            // no room at all.
            int mine = MyApp.AppClient.Customers.Count(c => c.Status == "Accepted" && MyApp.AppClient.IsMyInfo(c.AgentUserId));
            // The limit is stored as a string in the public properties, overwriting any earlier
            // value.
            MyApp.AppClient.MyInfo.PublicProperties["MaxCustomers"] = (mine + extra).ToString();
        }

        private static T Main<T>() where T : Control
        {
            return Ui.Child<T>(MyApp.MainForm);
        }

        private static ListViewItem QueueRow(string name)
        {
            // Every item's Tag is cast to ChatCustomer and matched on DisplayName, not the row
            // text, so an ignored row whose text gains a suffix is still found. Null when no row
            // has the name.
            ListView view = Ui.Field<ListView>(Main<MyVisitorQueue>(), "lstVisitors");
            return view.Items.Cast<ListViewItem>().FirstOrDefault(i => ((ChatCustomer)i.Tag).DisplayName == name);
        }

        private static void Select(ListViewItem item)
        {
            // Clearing first leaves exactly this row selected, so the queue's buttons act on it
            // and not on an earlier selection.
            item.ListView.SelectedItems.Clear();
            item.Selected = true;
        }

        /// <summary>
        /// The text the customer list shows.
        /// </summary>
        private static string Shown(MyCustomerList list)
        {
            return ((mshtml.HTMLDocument)Ui.Field<HtmlControl>(list, "m_wb").Document).body.innerText;
        }

        private static string Line(string text, string name)
        {
            // Null when no line contains the name, so a caller that may run before the row appears
            // checks for null first.
            return text.Split('\n').FirstOrDefault(l => l.Contains(name));
        }

        /// <summary>
        /// A right click on the visitor's row: the clicked cell becomes the document's active
        /// element, then the list's menu opens.
        /// </summary>
        private static ContextMenuStrip RightClickRow(MyCustomerList list, string id)
        {
            // The list keeps its rows in a dictionary keyed by customer id, and each entry holds
            // its HTML table row; the second cell of that row is the one made active.
            object row = ((System.Collections.IDictionary)Ui.Field<object>(list, "m_CustomerRows"))[id];
            mshtml.HTMLTableRow tr = Ui.Field<mshtml.HTMLTableRow>(row, "TableRow");
            ((mshtml.HTMLElementClass)tr.cells.item(1, 0)).setActive();
            ContextMenuStrip menu = Ui.Field<ContextMenuStrip>(list, "VisitorList_RightMenu");
            // The menu opens at a fixed point inside the browser control.
            menu.Show(Ui.Field<Control>(list, "m_wb"), new Point(10, 10));
            return menu;
        }

        private static bool Enabled(object owner, string item)
        {
            // Reads the item's Enabled flag directly; the menu checks compare these flags against
            // expected arrays.
            return Ui.Field<ToolStripItem>(owner, item).Enabled;
        }

        private static IEnumerable<TreeNode> Nodes(TreeNodeCollection nodes)
        {
            // Pre-order, depth first: a node comes before its children and they before its next
            // sibling, so FirstOrDefault over this returns the topmost match.
            foreach (TreeNode node in nodes)
            {
                yield return node;
                foreach (TreeNode child in Nodes(node.Nodes))
                {
                    yield return child;
                }
            }
        }

        private static TreeView Tree()
        {
            return Ui.Field<TreeView>(Main<MyAgentTree>(), "agentTreeView");
        }

        private static TreeNode Node(string kind, string attribute, string value)
        {
            // Matches on the XmlElement the node carries in Tag. For example, Node("user",
            // "userid", "agent2") finds the element named user whose userid attribute is agent2.
            // Nodes with other tags, such as chat nodes holding a ChatCustomer, are skipped.
            return Nodes(Tree().Nodes).FirstOrDefault(n => n.Tag is System.Xml.XmlElement
                && ((System.Xml.XmlElement)n.Tag).LocalName == kind && ((System.Xml.XmlElement)n.Tag).GetAttribute(attribute) == value);
        }

        private static TreeNode CustomerNode(TreeNode under, string id)
        {
            // Looks only at the direct children of under, where a chat sits below its agent. A
            // null under, as when the agent's node is not there yet, gives null rather than
            // throwing.
            return under == null ? null : under.Nodes.Cast<TreeNode>().FirstOrDefault(n => n.Tag is ChatCustomer && ((ChatCustomer)n.Tag).UserId == id);
        }

        /// <summary>
        /// A right click on a tree node: the mouse goes down on it, then its menu opens there.
        /// </summary>
        private static void RightClick(TreeNode node)
        {
            TreeView tree = node.TreeView;
            // A point two pixels inside the node's bounds lands on the node itself.
            Point at = new Point(node.Bounds.X + 2, node.Bounds.Y + 2);
            // OnMouseDown is protected, so it is invoked by reflection. It raises the tree's
            // MouseDown event with the right button, letting the tree's handlers see the press on
            // this node before the menu is shown; the node's own menu wins over the tree's.
            typeof(Control).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(tree, new object[] { new MouseEventArgs(MouseButtons.Right, 1, at.X, at.Y, 0) });
            (node.ContextMenuStrip ?? tree.ContextMenuStrip).Show(tree, at);
        }

        /// <summary>
        /// Clicks the agent's item of the menu; false while the menu does not list that agent yet.
        /// </summary>
        private static bool ClickSubItem(ToolStripMenuItem parent, string userId)
        {
            // Each drop-down item's Tag is cast to ChatUser and matched on UserId, e.g. "admin"
            // for a transfer to this agent.
            ToolStripItem item = parent.DropDownItems.Cast<ToolStripItem>().FirstOrDefault(i => ((ChatUser)i.Tag).UserId == userId);
            if (item == null)
            {
                return false;
            }
            // The click is passed to Ui.Later instead of being performed inside this step, and the
            // step reports true at once.
            Ui.Later(() => item.PerformClick());
            return true;
        }

        /// <summary>
        /// Types into the open prompt and presses its OK button.
        /// </summary>
        private static bool Prompt(string value)
        {
            PromptForm form = Ui.Find<PromptForm>();
            // False while no PromptForm is open and visible, e.g. right after the menu click that
            // opens it.
            if (form == null || !form.Visible)
            {
                return false;
            }
            // The value goes into the combo box's text, so it need not be one of its items.
            Ui.Field<ComboBox>(form, "cbValue").Text = value;
            Ui.Click(form, "btnOK");
            return true;
        }

        private static bool Answer(string contains)
        {
            string text = Ui.MessageBoxText();
            // A null text means no message box yet.
            if (text == null)
            {
                return false;
            }
            // The assertion runs before OK is pressed, so a wrong message throws without answering
            // the box.
            Assert.Contains(contains, text);
            Ui.AnswerMessageBox(DialogResult.OK);
            return true;
        }


        private static int SoapLogin(string user, string password)
        {
            using (LiveSupport.ZalroRioService.SupportService service = new LiveSupport.ZalroRioService.SupportService())
            {
                // A new CookieContainer gives this login its own session; the using block disposes
                // the proxy afterwards.
                service.CookieContainer = new CookieContainer();
                service.Url = MyApp.BaseUrl + MyApp.ServiceFileName;
                // Returns the service's result code as an int.
                return service.SupportLogin(user, password);
            }
        }

        /// <summary>
        /// Whether the customer's chat tab is open, and whether its client joins (true) or watches.
        /// </summary>
        private static bool? TabJoins(string id)
        {
            // Tab pages are looked up by key, the customer id, and each missing link
            // short-circuits to null. Since null == false is false for a bool?, steps comparing
            // the result with true or false keep reporting false until the tab and its client
            // exist.
            TabPage page = MyApp.ChatTabGroup.TabPages[id];
            ChannelMsg channel = page == null ? null : Ui.Child<ChannelMsg>(page);
            ChatClient client = channel == null ? null : Ui.Field<ChatClient>(channel, "climain");
            return client == null ? (bool?)null : Ui.Field<bool>(client, "IncludeAppSession");
        }

        #endregion

        /// <summary>
        /// Runs as agent2 with a client-side cap, queue rules in the agent's own PrivateProperties
        /// and three visitors a, b and c. It checks each way a visitor leaves the queue: the auto
        /// mode, the first-in-queue accept and the selected accept.
        /// </summary>
        [Fact]
        public void Queue_HoldsArrivals_RunsTheEnabledAutoMode_RefusesPastTheLimit_AndAcceptsFirstOrSelected()
        {
            string a = Unique("qa"), b = Unique("qb"), c = Unique("qc");
            string ida = null, idb = null, idc = null;
            MyVisitorQueue queue = null;
            // MaxValue until a's row is first seen, so the two-second gate below cannot pass
            // early.
            DateTime shown = DateTime.MaxValue;
            NameValueCollection rules = null;
            // Starts only when no customer is Waiting, so rows left over from elsewhere cannot be
            // taken for this test's arrivals; the same step captures the queue control.
            Run("agent2", "agent123",
                () => MyApp.AppClient.Customers.All(x => x.Status != "Waiting") && (queue = Main<MyVisitorQueue>()) != null,
                () =>
                {
                    // An auto mode whose rule matches the visitor but that is not enabled.
                    CapAt(1);
                    // The rules are the agent's PrivateProperties, and TextMatch is set to a's
                    // name so that the rule matches visitor a.
                    rules = MyApp.AppClient.MyInfo.PrivateProperties;
                    rules["AppClient.InviteMode.TextMatch"] = a;
                    // a joins department 1 and asks while the cap just set allows one chat.
                    ida = Join(a, 1);
                    Ask(ida);
                    return true;
                },
                () => { if (QueueRow(a) == null) return false; shown = DateTime.Now; return true; },
                // The arrival waits in the queue for the agent: nothing accepts it.
                () =>
                {
                    // Keeps reporting false for two seconds after the row appeared, so a is
                    // checked as still Waiting two seconds after arriving.
                    if (DateTime.Now < shown.AddSeconds(2)) return false;
                    Assert.True(Is(ida, "Waiting", null) && QueueRow(a) != null);
                    rules["AppClient.InviteMode.Enabled"] = "true";
                    // Enabling alone does not touch a; this message from a is the change the next
                    // step expects the enabled mode to act on.
                    StandIn.Get("/visitor/say?id=" + ida + "&text=hi");
                    return true;
                },
                // Enabled, the mode accepts the visitor at its next change.
                () => Is(ida, "Accepted", "agent2") && QueueRow(a) == null,
                () => { idb = Join(b, 1); Ask(idb); return true; },
                () => QueueRow(b) != null,
                () =>
                {
                    ListViewItem row = QueueRow(b);
                    // b's queue row shows its name, department 1's text and an empty third column.
                    Assert.Equal(new[] { b, "售前咨询", "" }, row.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));
                    Assert.True(Is(idb, "Waiting", null));
                    // a is now Accepted under a cap of 1 (0 chats held plus 1), so this accept of
                    // b is over the limit.
                    Assert.True(Ui.Field<Button>(queue, "cmdAcceptVisitor").Enabled);
                    Ui.Click(queue, "cmdAcceptVisitor");
                    return true;
                },
                // Past the limit the accept is refused and the visitor stays.
                () => Answer("Max_Customers"),
                () => { Assert.True(Is(idb, "Waiting", null)); StandIn.Get("/visitor/leave?id=" + ida); return true; },
                // A chat ends: "接入客户" takes the first visitor of the queue.
                () => { if (Customer(ida) != null) return false; Ui.Click(queue, "cmdAcceptVisitor"); return true; },
                () => Is(idb, "Accepted", "agent2") && QueueRow(b) == null,
                () => { idc = Join(c, 2); Ask(idc); return true; },
                () => QueueRow(c) != null,
                () => { Select(QueueRow(c)); Ui.Click(queue, "btnShowVisitorInfo"); return true; },
                () =>
                {
                    CustomerDetailsForm details = Ui.Find<CustomerDetailsForm>();
                    if (details == null || !details.Visible) return false;
                    Assert.Equal(idc, Ui.Field<ChatCustomer>(details, "customer").UserId);
                    // Cancel is set as the form's DialogResult; the next step waits until no
                    // CustomerDetailsForm is left.
                    details.DialogResult = DialogResult.Cancel;
                    return true;
                },
                // "开始" accepts the selected visitor once there is room.
                () =>
                {
                    if (Ui.Find<CustomerDetailsForm>() != null) return false;
                    // b is held now, so CapAt(1) raises the limit to 2 and gives room for c.
                    CapAt(1);
                    Select(QueueRow(c));
                    Ui.Click(queue, "btnAcceptVisitor");
                    return true;
                },
                () => Is(idc, "Accepted", "agent2") && QueueRow(c) == null);
        }

        /// <summary>
        /// Runs as admin across the HTML customer list: its layout, columns, sorting, filters and
        /// freezing, and the right-click menu for browsing, waiting and other agents' visitors.
        /// </summary>
        [Fact]
        public void CustomerList_ShowsFiltersSortsAndFreezes_AndItsMenuActsByStatus()
        {
            string a = Unique("La"), b = Unique("Lb"), c = Unique("Lc"), d = Unique("Ld"), e = Unique("Le");
            string ida = null, idb = null, idc = null, idd = null, ide = null;
            MyCustomerList list = null;
            // A second client, logged in later as agent2, that invites and holds d and e.
            ChatClient other = null;
            Run("admin", "admin123",
                // The list fills its panel from the login on, with no resize.
                () =>
                {
                    list = Main<MyCustomerList>();
                    if (list == null) return false;
                    HtmlControl view = Ui.Field<HtmlControl>(list, "m_wb");
                    // Compares only heights; the step reports false until the list control exists.
                    Assert.Equal(view.ClientSize.Height, Ui.Field<TextBox>(view, "textBox").Height);
                    return true;
                },
                () =>
                {
                    // a comes with a page url and a referrer whose query holds the search term
                    // "kw" + a, so the term shows in a's row. The referrer is escaped to fit in
                    // one query value.
                    ida = Join(a, 1, "&url=http://shop.example.com/p&referrer=" + Uri.EscapeDataString("http://www.google.com/search?q=kw" + a));
                    idb = Join(b, 2);
                    return true;
                },
                () => Shown(list).Contains(a) && Shown(list).Contains(b),
                () =>
                {
                    string text = Shown(list);
                    // The first line is the header; for an admin it has the 域名 column, which the
                    // Rules test checks is missing for a plain agent.
                    Assert.Contains("域名", text.Split('\n')[0]);
                    // a's line must show its status, department 1's text, its IP, the referrer's
                    // host and the search term.
                    foreach (string cell in new[] { "Browsing", "售前咨询", "127.0.0.1", "www.google.com", "kw" + a })
                    {
                        Assert.Contains(cell, Line(text, a));
                    }
                    // The newest row is on top; a click on the name header sorts by name, a second reverses.
                    Assert.True(text.IndexOf(b) < text.IndexOf(a));
                    mshtml.HTMLTableRow header = Ui.Field<mshtml.HTMLTableRow>(list, "HTMLTableRow_Header");
                    ((mshtml.HTMLElementClass)header.cells.item(0, 0)).FireEvent("onclick");
                    // Ascending by name puts a ("La…") first, since the prefixes differ before the
                    // random part.
                    Assert.True(Shown(list).IndexOf(a) < Shown(list).IndexOf(b));
                    ((mshtml.HTMLElementClass)header.cells.item(0, 0)).FireEvent("onclick");
                    Assert.True(Shown(list).IndexOf(b) < Shown(list).IndexOf(a));
                    // A text filter on a's name; the next step expects b hidden.
                    Ui.Field<TextBox>(list, "VisitorList_Filter").Text = a;
                    return true;
                },
                () => Shown(list).Contains(a) && !Shown(list).Contains(b),
                () =>
                {
                    Ui.Field<TextBox>(list, "VisitorList_Filter").Text = "";
                    // Department 2's text with the filter button leaves only b.
                    Ui.Field<ComboBox>(list, "DepartmentFilter").SelectedItem = "售后服务";
                    Ui.Click(list, "ImgFilterButton");
                    return true;
                },
                () => Shown(list).Contains(b) && !Shown(list).Contains(a),
                () =>
                {
                    // Index 0 drops the department filter; b then leaves, so only a stays shown.
                    Ui.Field<ComboBox>(list, "DepartmentFilter").SelectedIndex = 0;
                    Ui.Click(list, "ImgFilterButton");
                    StandIn.Get("/visitor/leave?id=" + idb);
                    return true;
                },
                () => Shown(list).Contains(a) && !Shown(list).Contains(b),
                // "暂停刷新" keeps the list as it is until it is cleared.
                () => { Ui.Field<CheckBox>(list, "showWatch").Checked = true; idc = Join(c, 1); return true; },
                () => Customer(idc) != null,
                () =>
                {
                    // c is known to the client yet not drawn while showWatch is ticked.
                    Assert.DoesNotContain(c, Shown(list));
                    // Unticking must bring c in; the step reports false until it does.
                    Ui.Field<CheckBox>(list, "showWatch").Checked = false;
                    return Shown(list).Contains(c);
                },
                // A browsing visitor can be invited.
                () =>
                {
                    RightClickRow(list, ida);
                    // a is Browsing, so the profile item and 通过 are on while accept and 监视 are
                    // off.
                    Assert.Equal(new[] { true, true, false, false }, new[] { "打开用户资料ToolStripMenuItem1", "通过ToolStripMenuItem", "acceptToolStripMenuItem", "监视ToolStripMenuItem" }.Select(i => Enabled(list, i)));
                    Ui.Click(list, "通过ToolStripMenuItem");
                    return true;
                },
                () => Is(ida, "Inviting", "admin"),
                // A waiting one can be accepted.
                () => { Ui.Field<ContextMenuStrip>(list, "VisitorList_RightMenu").Close(); Ask(idc); return true; },
                () => Is(idc, "Waiting", null),
                () =>
                {
                    // c is Waiting; CapAt(1) leaves room for one chat beyond those held.
                    CapAt(1);
                    RightClickRow(list, idc);
                    // 通过 is off for a waiting visitor.
                    Assert.False(Enabled(list, "通过ToolStripMenuItem"));
                    Ui.Click(list, "acceptToolStripMenuItem");
                    return true;
                },
                () => Is(idc, "Accepted", "admin"),
                // Another agent's chats can be watched, and joined by an admin.
                () =>
                {
                    // The menu is closed before the next right click opens it again.
                    Ui.Field<ContextMenuStrip>(list, "VisitorList_RightMenu").Close();
                    // agent2's client invites d and e, both in department 2, and the visitors'
                    // asks make them agent2's Accepted chats.
                    other = StandIn.OtherAgent("agent2", "agent123");
                    idd = Join(d, 2);
                    ide = Join(e, 2);
                    return true;
                },
                () => { if (Customer(idd) == null || Customer(ide) == null) return false; other.InviteCustomer(idd); other.InviteCustomer(ide); return true; },
                () => { if (!Is(idd, "Inviting", "agent2") || !Is(ide, "Inviting", "agent2")) return false; Ask(idd); Ask(ide); return true; },
                () => Is(idd, "Accepted", "agent2") && Is(ide, "Accepted", "agent2") && Line(Shown(list), d).Contains("Accepted"),
                () =>
                {
                    RightClickRow(list, idd);
                    // For another agent's Accepted chat an admin sees 监视 and 高级访问 on and accept
                    // off.
                    Assert.True(Enabled(list, "监视ToolStripMenuItem") && Enabled(list, "高级访问ToolStripMenuItem"));
                    Assert.False(Enabled(list, "acceptToolStripMenuItem"));
                    // 监视 opens a tab whose client watches, so TabJoins reports false.
                    Ui.Click(list, "监视ToolStripMenuItem");
                    return true;
                },
                () => TabJoins(idd) == false,
                () =>
                {
                    RightClickRow(list, ide);
                    // 高级访问 on e opens a tab whose client joins the chat, so TabJoins reports true.
                    Ui.Click(list, "高级访问ToolStripMenuItem");
                    return true;
                },
                () => TabJoins(ide) == true,
                () => { Ui.Field<ContextMenuStrip>(list, "VisitorList_RightMenu").Close(); other.Disconnect(true); return true; });
        }

        /// <summary>
        /// Runs as admin with three visitors on different ips; the lookup places a and b, while c's
        /// address is unknown to it.
        /// </summary>
        [Fact]
        public void VisitorPlace_ComesFromTheLookup_ToTheListAndItsRegionFilter()
        {
            string a = Unique("Pa"), b = Unique("Pb"), c = Unique("Pc");
            string ida = null, idb = null, idc = null;
            MyCustomerList list = null;
            ComboBox region = null;
            Run("admin", "admin123",
                () =>
                {
                    list = Main<MyCustomerList>();
                    if (list == null) return false;
                    region = Ui.Field<ComboBox>(list, "RegionFilter");
                    ida = Join(a, 1, "&ip=198.51.100.7");
                    idb = Join(b, 1, "&ip=203.0.113.9");
                    idc = Join(c, 1, "&ip=192.0.2.1");
                    return true;
                },
                () => Line(Shown(list), a) != null && Line(Shown(list), a).Contains("北京, 中国") && Line(Shown(list), b).Contains("纽约, 美国"),
                // The lookup's position is its longitude and latitude, for the map.
                () => { Assert.Equal("116.4074,39.9042", new IPInfo("198.51.100.7").Position); return true; },
                // A visitor's country is offered once its row changes after the lookup; an address that
                // the lookup does not know gives the lookup's error text instead.
                () =>
                {
                    // All three rows are changed, c's too, so c's error text also reaches the
                    // region list beside the two countries.
                    foreach (string id in new[] { ida, idb, idc })
                    {
                        StandIn.Get("/visitor/say?id=" + id + "&text=hi");
                    }
                    return true;
                },
                () => region.Items.Contains("中国") && region.Items.Contains("美国") && region.Items.Count == 4,
                () =>
                {
                    // c's row shows no country, since the lookup does not know its address.
                    Assert.DoesNotContain("中国", Line(Shown(list), c));
                    // Filtering on 中国 keeps only a, whose lookup gave 北京, 中国.
                    region.SelectedItem = "中国";
                    Ui.Click(list, "ImgFilterButton");
                    return true;
                },
                () => Shown(list).Contains(a) && !Shown(list).Contains(b) && !Shown(list).Contains(c),
                () => { region.SelectedIndex = 0; Ui.Click(list, "ImgFilterButton"); return true; });
        }

        /// <summary>
        /// Runs as admin with agent2 logged in as a second client, whose events are collected to
        /// see an invite arrive.
        /// </summary>
        [Fact]
        public void AgentTree_ShowsAgentsAndTheirChats_AndTransfersAndInvites()
        {
            string v = Unique("Tv");
            string idv = null;
            ChatClient other = null;
            // Collects the first argument of every event agent2's client raises; arguments that
            // are not strings add null, which the check skips.
            List<string> notices = new List<string>();
            Run("admin", "admin123",
                () => { other = StandIn.OtherAgent("agent2", "agent123"); other.AllEvent += (t, n, p1, p2, p3) => notices.Add(p1 as string); return true; },
                () =>
                {
                    // agent2's node must carry its display name with no status suffix before the
                    // colours are checked: blue for another agent, red for the signed-in one.
                    TreeNode mine = Node("user", "userid", "admin"), agent2 = Node("user", "userid", "agent2");
                    if (agent2 == null || agent2.Text != "客服小李") return false;
                    Assert.Equal(Color.Blue, agent2.ForeColor);
                    Assert.Equal(Color.Red, mine.ForeColor);
                    // Away makes agent2's node show the (离开) suffix, which the next step waits
                    // for.
                    other.SetOnlineStatus(OnlineStatus.Away);
                    return true;
                },
                () => Node("user", "userid", "agent2").Text == "客服小李(离开)",
                // A chat shows under its agent.
                () => { idv = Join(v, 2); return true; },
                () => { if (Customer(idv) == null) return false; other.InviteCustomer(idv); return true; },
                () => { if (!Is(idv, "Inviting", "agent2")) return false; Ask(idv); return true; },
                () => CustomerNode(Node("user", "userid", "agent2"), idv) != null,
                // Transferred to this agent through the right-clicked chat's menu, it moves here.
                () =>
                {
                    // The admin node is selected before the right click on v's chat under agent2.
                    Tree().SelectedNode = Node("user", "userid", "admin");
                    RightClick(CustomerNode(Node("user", "userid", "agent2"), idv));
                    // Reports false until the transfer menu lists admin.
                    return ClickSubItem(Ui.Field<ToolStripMenuItem>(Main<MyAgentTree>(), "transferToolStripMenuItem"), "admin");
                },
                () => CustomerNode(Node("user", "userid", "admin"), idv) != null && CustomerNode(Node("user", "userid", "agent2"), idv) == null,
                // Inviting an agent who is away asks first.
                () =>
                {
                    // v's chat now sits under admin; its menu invites agent2, who is Away, so a
                    // question naming agent2 comes first.
                    RightClick(CustomerNode(Node("user", "userid", "admin"), idv));
                    return ClickSubItem(Ui.Field<ToolStripMenuItem>(Main<MyAgentTree>(), "inviteToolStripMenuItem"), "agent2");
                },
                () => Answer("客服小李"),
                () => notices.Any(n => n != null && n.Contains(v)),
                // The own node's menu sets this agent's status.
                () =>
                {
                    // On the own node's menu, the busy item gives admin's node the (忙碌) suffix.
                    RightClick(Node("user", "userid", "admin"));
                    Ui.Click(Main<MyAgentTree>(), "busyToolStripMenuItem");
                    return true;
                },
                () => Node("user", "userid", "admin").Text == "管理员(忙碌)",
                () => { other.Disconnect(true); return true; },
                () => Node("user", "userid", "agent2").Text == "客服小李(不在线)");
        }

        /// <summary>
        /// Runs as admin through the department and agent menus. It adds and renames a department,
        /// adds an unknown agent and then agent3, and sets agent3's limit. It then disables agent3
        /// and removes it and the department.
        /// </summary>
        [Fact]
        public void AgentTree_AdminMenus_ManageDepartmentsAgentsLimitsAndDisabling()
        {
            // A unique department name, and the renamed one with 改 appended.
            string name = Unique("部门"), renamed = name + "改";
            MyAgentTree tree = null;
            ChatClient agent3 = null;
            // MaxValue until Cancel is pressed, so the wait step cannot pass early.
            DateTime cancelled = DateTime.MaxValue;
            // Looks agent3's node up anew each time; it gives null once the node is gone.
            Func<TreeNode> agentNode = () => Node("user", "userid", "agent3");
            Run("admin", "admin123",
                () => { tree = Main<MyAgentTree>(); Ui.Click(tree, "addDepartmentToolStripMenuItem"); return true; },
                () => Prompt(name),
                () =>
                {
                    // Reports false until the new department node appears, then opens its menu to
                    // rename it.
                    if (Node("department", "name", name) == null) return false;
                    RightClick(Node("department", "name", name));
                    Ui.Click(tree, "renameDepartmentToolStripMenuItem");
                    return true;
                },
                () => Prompt(renamed),
                () =>
                {
                    if (Node("department", "name", renamed) == null) return false;
                    // The old name must be gone, not just the new one present.
                    Assert.Null(Node("department", "name", name));
                    RightClick(Node("department", "name", renamed));
                    Ui.Click(tree, "addAgentToolStripMenuItem");
                    return true;
                },
                () => Prompt("nobody"),
                () => Answer(tree.AddAgentNotFoundMessage),
                () => { RightClick(Node("department", "name", renamed)); Ui.Click(tree, "addAgentToolStripMenuItem"); return true; },
                () => Prompt("agent3"),
                () => agentNode() != null && agentNode().Text == "客服小张(不在线)",
                () => { agent3 = StandIn.OtherAgent("agent3", "agent123"); return true; },
                // The max-chats dialog: a number is required, OK saves it, Cancel does not.
                () =>
                {
                    // agent3's node loses the (不在线) suffix once its client has logged in.
                    if (agentNode().Text != "客服小张") return false;
                    RightClick(agentNode());
                    // This item opens SetAgentForm, as the next step checks.
                    Ui.Click(tree, "pingToolStripMenuItem");
                    return true;
                },
                () =>
                {
                    SetAgentForm form = Ui.Find<SetAgentForm>();
                    if (form == null || !form.Visible) return false;
                    // A non-number in txtMaxCount must bring up the message checked next.
                    Ui.Field<TextBox>(form, "txtMaxCount").Text = "x";
                    Ui.Click(form, "btnOK");
                    return true;
                },
                () => Answer("请输入正确的数值"),
                () =>
                {
                    // The same form is used again after the refused value.
                    SetAgentForm form = Ui.Find<SetAgentForm>();
                    Ui.Field<TextBox>(form, "txtMaxCount").Text = "3";
                    Ui.Click(form, "btnOK");
                    return true;
                },
                () => Ui.Find<SetAgentForm>() == null && agent3.MyInfo.PublicProperties["MaxCustomers"] == "3"
                    && MyApp.AppClient.FindUser("agent3").PublicProperties["MaxCustomers"] == "3",
                () => { RightClick(agentNode()); Ui.Click(tree, "pingToolStripMenuItem"); return true; },
                () =>
                {
                    SetAgentForm form = Ui.Find<SetAgentForm>();
                    if (form == null || !form.Visible) return false;
                    // The saved 3 is shown again; 9 is typed and then cancelled.
                    Assert.Equal("3", Ui.Field<TextBox>(form, "txtMaxCount").Text);
                    Ui.Field<TextBox>(form, "txtMaxCount").Text = "9";
                    Ui.Click(form, "btnCancel");
                    cancelled = DateTime.Now;
                    return true;
                },
                () => DateTime.Now > cancelled.AddSeconds(1.5) && Ui.Find<SetAgentForm>() == null,
                // Disabling ends the agent's console; its next login is refused (code 5).
                () =>
                {
                    // Cancel sent nothing, so agent3's own info still says 3 after the wait.
                    Assert.Equal("3", agent3.MyInfo.PublicProperties["MaxCustomers"]);
                    RightClick(agentNode());
                    Ui.Click(tree, "offableToolStripMenuItem");
                    return true;
                },
                () => agentNode().Text == "客服小张(不在线)",
                () =>
                {
                    // SoapLogin uses a fresh session, so this tests the account rather than the
                    // console that was ended.
                    Assert.Equal(5, SoapLogin("agent3", "agent123"));
                    RightClick(agentNode());
                    Ui.Click(tree, "removeAgentToolStripMenuItem");
                    return true;
                },
                () => Answer("客服小张"),
                () =>
                {
                    // Once agent3's node is gone the department is removed; its confirmation names
                    // the renamed department.
                    if (agentNode() != null) return false;
                    RightClick(Node("department", "name", renamed));
                    Ui.Click(tree, "removeDepartmentToolStripMenuItem");
                    return true;
                },
                () => Answer(renamed),
                () => Node("department", "name", renamed) == null);
        }

        /// <summary>
        /// Runs as a plain agent on the visitors window, reached from the status bar's visitor
        /// count and from the main menu.
        /// </summary>
        [Fact]
        public void VisitorsWindow_FromTheStatusCount_ListsSortsInvitesAndShowsProfiles()
        {
            string x = Unique("Wx"), y = Unique("Wy");
            string idx = null, idy = null;
            MyMainStatus status = null;
            VisitorsForm form = null;
            // Rows are found by their first column, the visitor's name; null when absent.
            Func<string, ListViewItem> row = name => Ui.Field<ListView>(form, "visitorsView").Items.Cast<ListViewItem>().FirstOrDefault(i => i.Text == name);
            // The count text is the number of Browsing customers followed by " Online", e.g. "2
            // Online" for two. It must drop as a visitor is invited.
            Func<bool> countShown = () => Ui.Field<ToolStripItem>(status, "visitors").Text == MyApp.AppClient.Customers.Count(c => c.Status == "Browsing") + " Online";
            Run("agent", "agent123",
                () => { status = Main<MyMainStatus>(); idx = Join(x, 1); idy = Join(y, 2); return true; },
                () => Customer(idx) != null && Customer(idy) != null && countShown(),
                () => { Ui.Click(status, "visitors"); return true; },
                () => (form = Ui.Find<VisitorsForm>()) != null && form.Visible,
                () =>
                {
                    // x's first two columns are its name and its BeginTime as HH:mm:ss.
                    Assert.Equal(new[] { x, Customer(idx).BeginTime.ToString("HH:mm:ss") }, row(x).SubItems.Cast<ListViewItem.ListViewSubItem>().Take(2).Select(s => s.Text));
                    // Columns 3 to 5 of y hold department 2's text followed by '-', then its IP
                    // and its language.
                    Assert.Equal(new[] { "售后服务-", "127.0.0.1", "zh-CN" }, row(y).SubItems.Cast<ListViewItem.ListViewSubItem>().Skip(3).Take(3).Select(s => s.Text));
                    ListView view = Ui.Field<ListView>(form, "visitorsView");
                    // OnColumnClick is protected; invoking it raises ColumnClick for column 0 as a
                    // header click would.
                    MethodInfo columnClick = typeof(ListView).GetMethod("OnColumnClick", BindingFlags.Instance | BindingFlags.NonPublic);
                    columnClick.Invoke(view, new object[] { new ColumnClickEventArgs(0) });
                    // The first click sorts by name ascending ("Wx…" before "Wy…"), the second
                    // reverses.
                    Assert.True(row(x).Index < row(y).Index);
                    columnClick.Invoke(view, new object[] { new ColumnClickEventArgs(0) });
                    Assert.True(row(y).Index < row(x).Index);
                    // inviteButton follows the selection: off with none, on once x is selected.
                    Assert.False(Ui.Field<ToolStripItem>(form, "inviteButton").Enabled);
                    row(x).Selected = true;
                    Assert.True(Ui.Field<ToolStripItem>(form, "inviteButton").Enabled);
                    // The invite asks first, and Answer(x) checks that the question names x.
                    Ui.Click(form, "inviteButton");
                    return true;
                },
                () => Answer(x),
                () => Is(idx, "Inviting", "agent") && countShown(),
                () => { Ui.Click(form, "refreshButton"); return true; },
                () =>
                {
                    // After the refresh x, now Inviting, has no row; y is then selected for its
                    // profile.
                    if (row(x) != null) return false;
                    row(y).Selected = true;
                    Ui.Click(form, "profileButton");
                    return true;
                },
                () =>
                {
                    CustomerDetailsForm details = Ui.Find<CustomerDetailsForm>();
                    if (details == null || !details.Visible) return false;
                    Assert.Equal(idy, Ui.Field<ChatCustomer>(details, "customer").UserId);
                    details.DialogResult = DialogResult.Cancel;
                    return true;
                },
                // The main menu opens the same window.
                () =>
                {
                    // Waits for the details window to close, then closes this window so that the
                    // menu item must open a new one.
                    if (Ui.Find<CustomerDetailsForm>() != null) return false;
                    form.Close();
                    Ui.Click(Main<MyMainMenu>(), "felicitationsToolStripMenuItem");
                    return true;
                },
                () => { VisitorsForm again = Ui.Find<VisitorsForm>(); if (again == null || !again.Visible) return false; again.Close(); return true; });
        }

        /// <summary>
        /// Runs as agent2 with two waiting visitors v and w in department 2, and ignores only v.
        /// </summary>
        [Fact]
        public void Ignore_MarksOnlyTheSelectedVisitor_HidesAndSilencesIt_UntilUnticked()
        {
            string v = Unique("Iv"), w = Unique("Iw");
            string idv = null, idw = null;
            MyVisitorQueue queue = null;
            MyCustomerList list = null;
            Run("agent2", "agent123",
                () => MyApp.AppClient.Customers.All(x => x.Status != "Waiting") && (queue = Main<MyVisitorQueue>()) != null,
                () => { list = Main<MyCustomerList>(); idv = Join(v, 2); idw = Join(w, 2); Ask(idv); Ask(idw); return true; },
                () => QueueRow(v) != null && QueueRow(w) != null,
                () => { Select(QueueRow(v)); Ui.Click(queue, "btnIgnore"); return true; },
                () =>
                {
                    IgnoreForm form = Ui.Find<IgnoreForm>();
                    if (form == null || !form.Visible) return false;
                    // Only one IgnoreForm may be open, and its label names v.
                    Assert.Single(Ui.OpenForms().OfType<IgnoreForm>());
                    Assert.Equal(v, Ui.Field<Label>(form, "labelName").Text);
                    // Unticked at first, since v has not been ignored.
                    Assert.False(Ui.Field<CheckBox>(form, "checkBoxIgnoreVisitor").Checked);
                    Ui.Field<CheckBox>(form, "checkBoxIgnoreVisitor").Checked = true;
                    Ui.Click(form, "buttonOK");
                    return true;
                },
                () =>
                {
                    if (Ui.Find<IgnoreForm>() != null) return false;
                    // Only v's row gets the (已忽略) suffix; w's text stays its bare name.
                    Assert.Equal(v + " (已忽略)", QueueRow(v).Text);
                    Assert.Equal(w, QueueRow(w).Text);
                    // With showIgnore ticked and the filter run, the next step expects v gone from
                    // the list and w still there.
                    Ui.Field<CheckBox>(list, "showIgnore").Checked = true;
                    Ui.Click(list, "ImgFilterButton");
                    return true;
                },
                // Hidden from the list; only the other visitor is called out after a minute's wait.
                () => !Shown(list).Contains(v) && Shown(list).Contains(w),
                () =>
                {
                    ((ChatCustomer)QueueRow(v).Tag).BeginTime = DateTime.Now.AddSeconds(-95);
                    ((ChatCustomer)QueueRow(w).Tag).BeginTime = DateTime.Now.AddSeconds(-90);
                    // Both waits are pushed past a minute (v to 95 s, w to 90 s). The balloon text
                    // is cleared so the next step sees only a balloon set after this.
                    MyApp.NotifyIcon.BalloonTipText = "";
                    return true;
                },
                () =>
                {
                    string text = MyApp.NotifyIcon.BalloonTipText;
                    if (string.IsNullOrEmpty(text)) return false;
                    Assert.Contains(w, text);
                    Assert.DoesNotContain(v, text);
                    // w had waited at least 90 s when the balloon was set, so the text ends in 等待,
                    // a number from 90 to 99, and 秒.
                    Assert.Matches(new Regex("等待(9\\d)秒$"), text);
                    return true;
                },
                // Unticking brings it back.
                () => { Select(QueueRow(v)); Ui.Click(queue, "btnIgnore"); return true; },
                () =>
                {
                    IgnoreForm form = Ui.Find<IgnoreForm>();
                    if (form == null || !form.Visible) return false;
                    // The dialog opens ticked for the already ignored v.
                    Assert.True(Ui.Field<CheckBox>(form, "checkBoxIgnoreVisitor").Checked);
                    Ui.Field<CheckBox>(form, "checkBoxIgnoreVisitor").Checked = false;
                    Ui.Click(form, "buttonOK");
                    return true;
                },
                () =>
                {
                    if (Ui.Find<IgnoreForm>() != null) return false;
                    // v's row text is its bare name again; the filter is run again so the list
                    // redraws with v.
                    Assert.Equal(v, QueueRow(v).Text);
                    Ui.Click(list, "ImgFilterButton");
                    return true;
                },
                () => Shown(list).Contains(v),
                () => { Ui.Field<CheckBox>(list, "showIgnore").Checked = false; return true; });
        }

        /// <summary>
        /// Runs as the plain agent. Another agent's chat shows no domain column, referrer host or
        /// 高级访问 item, and with CapAt(0) an invite is refused.
        /// </summary>
        [Fact]
        public void Rules_NonAdminsSeeNoDomainOrJoin_AndInvitingPastTheLimitIsRefused()
        {
            string a = Unique("Ra"), b = Unique("Rb");
            string ida = null, idb = null;
            MyCustomerList list = null;
            ChatClient other = null;
            VisitorsForm form = null;
            Run("agent", "agent123",
                () =>
                {
                    list = Main<MyCustomerList>();
                    other = StandIn.OtherAgent("agent2", "agent123");
                    // a has a referrer, whose host must not show for this agent.
                    ida = Join(a, 2, "&referrer=" + Uri.EscapeDataString("http://www.example.org/x"));
                    idb = Join(b, 1);
                    return true;
                },
                () => { if (Customer(ida) == null || Customer(idb) == null) return false; other.InviteCustomer(ida); return true; },
                () => { if (!Is(ida, "Inviting", "agent2")) return false; Ask(ida); return true; },
                () => Is(ida, "Accepted", "agent2") && Line(Shown(list), a).Contains("Accepted"),
                () =>
                {
                    string text = Shown(list);
                    // No 域名 header for a non-admin.
                    Assert.DoesNotContain("域名", text.Split('\n')[0]);
                    Assert.DoesNotContain("www.example.org", Line(text, a));
                    RightClickRow(list, ida);
                    Assert.True(Enabled(list, "监视ToolStripMenuItem"));
                    // 高级访问 is hidden, not just disabled, while 监视 stays on.
                    Assert.False(Ui.Field<ToolStripItem>(list, "高级访问ToolStripMenuItem").Visible);
                    Ui.Field<ContextMenuStrip>(list, "VisitorList_RightMenu").Close();
                    other.Disconnect(true);
                    // The cap equals the chats held, leaving no room for another.
                    CapAt(0);
                    // The visitors window is opened from the status bar's count.
                    Ui.Click(Main<MyMainStatus>(), "visitors");
                    return true;
                },
                () =>
                {
                    form = Ui.Find<VisitorsForm>();
                    // Reports false until the window exists and lists b; b is then selected and
                    // invited.
                    ListViewItem row = form == null ? null : Ui.Field<ListView>(form, "visitorsView").Items.Cast<ListViewItem>().FirstOrDefault(i => i.Text == b);
                    if (row == null) return false;
                    row.Selected = true;
                    Ui.Click(form, "inviteButton");
                    return true;
                },
                () => Answer(b),
                () => Answer("Cant_Contnue_To_Invite"),
                () => { Assert.True(Is(idb, "Browsing", null)); form.Close(); return true; });
        }
    }
}
