namespace LiveSupport.Controls
{
    partial class MyAgentTree
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("好友");
            System.Windows.Forms.TreeNode treeNode2 = new System.Windows.Forms.TreeNode("陌生人");
            System.Windows.Forms.TreeNode treeNode3 = new System.Windows.Forms.TreeNode("启用客服", new System.Windows.Forms.TreeNode[] {
            treeNode1,
            treeNode2});
            System.Windows.Forms.TreeNode treeNode4 = new System.Windows.Forms.TreeNode("客服1");
            System.Windows.Forms.TreeNode treeNode5 = new System.Windows.Forms.TreeNode("总部");
            System.Windows.Forms.TreeNode treeNode6 = new System.Windows.Forms.TreeNode("默认部门", new System.Windows.Forms.TreeNode[] {
            treeNode4,
            treeNode5});
            System.Windows.Forms.TreeNode treeNode7 = new System.Windows.Forms.TreeNode("隐藏客服");
            this.agentTreeView = new System.Windows.Forms.TreeView();
            this.departmentContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.agentContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.customerContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.pingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.allContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.myContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.addDepartmentToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.addAgentToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.removeAgentToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.renameDepartmentToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.removeDepartmentToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sendMessageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.detailtoolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.chatWithToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.setMessageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.inviteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.transferToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.onlineToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.awayToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.busyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.offlineToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.offableToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.departmentContextMenuStrip.SuspendLayout();
            this.agentContextMenuStrip.SuspendLayout();
            this.customerContextMenuStrip.SuspendLayout();
            this.allContextMenuStrip.SuspendLayout();
            this.myContextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // agentTreeView
            // 
            this.agentTreeView.ContextMenuStrip = this.departmentContextMenuStrip;
            this.agentTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.agentTreeView.Location = new System.Drawing.Point(0, 0);
            this.agentTreeView.Name = "agentTreeView";
            treeNode1.Name = "节点3";
            treeNode1.Text = "好友";
            treeNode2.Name = "节点4";
            treeNode2.Text = "陌生人";
            treeNode3.Name = "节点0";
            treeNode3.Text = "启用客服";
            treeNode4.Name = "节点1";
            treeNode4.Text = "客服1";
            treeNode5.Name = "节点7";
            treeNode5.Text = "总部";
            treeNode6.Name = "节点6";
            treeNode6.Text = "默认部门";
            treeNode7.Name = "节点5";
            treeNode7.Text = "隐藏客服";
            this.agentTreeView.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode3,
            treeNode6,
            treeNode7});
            this.agentTreeView.ShowNodeToolTips = true;
            this.agentTreeView.Size = new System.Drawing.Size(307, 309);
            this.agentTreeView.TabIndex = 0;
            this.agentTreeView.DoubleClick += new System.EventHandler(this.agentTreeView_DoubleClick);
            this.agentTreeView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.agentTreeView_MouseDown);
            // 
            // departmentContextMenuStrip
            // 
            this.departmentContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addDepartmentToolStripMenuItem});
            this.departmentContextMenuStrip.Name = "departmentContextMenuStrip";
            this.departmentContextMenuStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.departmentContextMenuStrip.Size = new System.Drawing.Size(149, 26);
            // 
            // agentContextMenuStrip
            // 
            this.agentContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addAgentToolStripMenuItem,
            this.renameDepartmentToolStripMenuItem,
            this.removeDepartmentToolStripMenuItem});
            this.agentContextMenuStrip.Name = "agentContextMenuStrip";
            this.agentContextMenuStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.agentContextMenuStrip.Size = new System.Drawing.Size(251, 92);
            // 
            // customerContextMenuStrip
            // 
            this.customerContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.sendMessageToolStripMenuItem,
            this.removeAgentToolStripMenuItem,
            this.offableToolStripMenuItem,
            this.pingToolStripMenuItem});
            this.customerContextMenuStrip.Name = "customerContextMenuStrip";
            this.customerContextMenuStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.customerContextMenuStrip.Size = new System.Drawing.Size(161, 92);
            this.customerContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.customerContextMenuStrip_Opening);
            // 
            // pingToolStripMenuItem
            // 
            this.pingToolStripMenuItem.Name = "pingToolStripMenuItem";
            this.pingToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.pingToolStripMenuItem.Text = "检测checkVersion问题";
            this.pingToolStripMenuItem.Click += new System.EventHandler(this.pingToolStripMenuItem_Click);
            // 
            // allContextMenuStrip
            // 
            this.allContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.detailtoolStripMenuItem,
            this.chatWithToolStripMenuItem,
            this.setMessageToolStripMenuItem,
            this.inviteToolStripMenuItem,
            this.transferToolStripMenuItem});
            this.allContextMenuStrip.Name = "allContextMenuStrip";
            this.allContextMenuStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.allContextMenuStrip.Size = new System.Drawing.Size(125, 114);
            this.allContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.allContextMenuStrip_Opening);
            // 
            // myContextMenuStrip
            // 
            this.myContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.onlineToolStripMenuItem,
            this.awayToolStripMenuItem,
            this.busyToolStripMenuItem,
            this.offlineToolStripMenuItem,
            this.deleteToolStripMenuItem});
            this.myContextMenuStrip.Name = "myContextMenuStrip";
            this.myContextMenuStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.myContextMenuStrip.Size = new System.Drawing.Size(101, 114);
            this.myContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.myContextMenuStrip_Opening);
            // 
            // addDepartmentToolStripMenuItem
            // 
            this.addDepartmentToolStripMenuItem.Image = global::LiveSupport.Properties.Resources.group;
            this.addDepartmentToolStripMenuItem.Name = "addDepartmentToolStripMenuItem";
            this.addDepartmentToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.addDepartmentToolStripMenuItem.Text = "创建客服部门";
            this.addDepartmentToolStripMenuItem.Visible = false;
            this.addDepartmentToolStripMenuItem.Click += new System.EventHandler(this.addDepartmentToolStripMenuItem_Click);
            // 
            // addAgentToolStripMenuItem
            // 
            this.addAgentToolStripMenuItem.Image = global::LiveSupport.Properties.Resources.group_add;
            this.addAgentToolStripMenuItem.Name = "addAgentToolStripMenuItem";
            this.addAgentToolStripMenuItem.Size = new System.Drawing.Size(250, 22);
            this.addAgentToolStripMenuItem.Text = "添加客服";
            this.addAgentToolStripMenuItem.Visible = false;
            this.addAgentToolStripMenuItem.Click += new System.EventHandler(this.addAgentToolStripMenuItem_Click);
            // 
            // removeAgentToolStripMenuItem
            // 
            this.removeAgentToolStripMenuItem.Image = global::LiveSupport.Properties.Resources.agent_delete;
            this.removeAgentToolStripMenuItem.Name = "removeAgentToolStripMenuItem";
            this.removeAgentToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.removeAgentToolStripMenuItem.Text = "删除客服";
            this.removeAgentToolStripMenuItem.Click += new System.EventHandler(this.removeAgentToolStripMenuItem_Click);
            // 
            // renameDepartmentToolStripMenuItem
            // 
            this.renameDepartmentToolStripMenuItem.Image = global::LiveSupport.Properties.Resources.group_edit;
            this.renameDepartmentToolStripMenuItem.Name = "renameDepartmentToolStripMenuItem";
            this.renameDepartmentToolStripMenuItem.Size = new System.Drawing.Size(250, 22);
            this.renameDepartmentToolStripMenuItem.Text = "重命名客服部门";
            this.renameDepartmentToolStripMenuItem.Visible = false;
            this.renameDepartmentToolStripMenuItem.Click += new System.EventHandler(this.renameDepartmentToolStripMenuItem_Click);
            // 
            // removeDepartmentToolStripMenuItem
            // 
            this.removeDepartmentToolStripMenuItem.Image = global::LiveSupport.Properties.Resources.group_delete;
            this.removeDepartmentToolStripMenuItem.Name = "removeDepartmentToolStripMenuItem";
            this.removeDepartmentToolStripMenuItem.Size = new System.Drawing.Size(250, 22);
            this.removeDepartmentToolStripMenuItem.Text = "删除客服部门";
            this.removeDepartmentToolStripMenuItem.Visible = false;
            this.removeDepartmentToolStripMenuItem.Click += new System.EventHandler(this.removeDepartmentToolStripMenuItem_Click);
            // 
            // sendMessageToolStripMenuItem
            // 
            this.sendMessageToolStripMenuItem.Image = global::LiveSupport.Properties.Resources.agent_chat;
            this.sendMessageToolStripMenuItem.Name = "sendMessageToolStripMenuItem";
            this.sendMessageToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.sendMessageToolStripMenuItem.Text = "查看聊天记录";
            this.sendMessageToolStripMenuItem.Click += new System.EventHandler(this.sendMessageToolStripMenuItem_Click);
            // 
            // detailtoolStripMenuItem
            // 
            this.detailtoolStripMenuItem.Image = global::LiveSupport.Properties.Resources.option;
            this.detailtoolStripMenuItem.Name = "detailtoolStripMenuItem";
            this.detailtoolStripMenuItem.Size = new System.Drawing.Size(124, 22);
            this.detailtoolStripMenuItem.Text = "个人资料(&V)";
            this.detailtoolStripMenuItem.Click += new System.EventHandler(this.detailtoolStripMenuItem_Click);
            // 
            // chatWithToolStripMenuItem
            // 
            this.chatWithToolStripMenuItem.Image = global::LiveSupport.Properties.Resources.icon_members;
            this.chatWithToolStripMenuItem.Name = "chatWithToolStripMenuItem";
            this.chatWithToolStripMenuItem.Size = new System.Drawing.Size(124, 22);
            this.chatWithToolStripMenuItem.Text = "查看会话(&S)";
            this.chatWithToolStripMenuItem.Click += new System.EventHandler(this.chatWithToolStripMenuItem_Click);
            // 
            // setMessageToolStripMenuItem
            // 
            this.setMessageToolStripMenuItem.Image = global::LiveSupport.Properties.Resources.search;
            this.setMessageToolStripMenuItem.Name = "setMessageToolStripMenuItem";
            this.setMessageToolStripMenuItem.Size = new System.Drawing.Size(124, 22);
            this.setMessageToolStripMenuItem.Text = "接入会话(&J)";
            this.setMessageToolStripMenuItem.Click += new System.EventHandler(this.setMessageToolStripMenuItem_Click);
            // 
            // inviteToolStripMenuItem
            // 
            this.inviteToolStripMenuItem.Image = global::LiveSupport.Properties.Resources.invite;
            this.inviteToolStripMenuItem.Name = "inviteToolStripMenuItem";
            this.inviteToolStripMenuItem.Size = new System.Drawing.Size(124, 22);
            this.inviteToolStripMenuItem.Text = "邀请介入(&I)";
            this.inviteToolStripMenuItem.Click += new System.EventHandler(this.inviteToolStripMenuItem_Click);
            // 
            // transferToolStripMenuItem
            // 
            this.transferToolStripMenuItem.Image = global::LiveSupport.Properties.Resources.transfer;
            this.transferToolStripMenuItem.Name = "transferToolStripMenuItem";
            this.transferToolStripMenuItem.Size = new System.Drawing.Size(124, 22);
            this.transferToolStripMenuItem.Text = "转接代表(&T)";
            this.transferToolStripMenuItem.Click += new System.EventHandler(this.transferToolStripMenuItem_Click);
            // 
            // onlineToolStripMenuItem
            // 
            this.onlineToolStripMenuItem.Image = global::LiveSupport.Properties.Resources.im_online;
            this.onlineToolStripMenuItem.Name = "onlineToolStripMenuItem";
            this.onlineToolStripMenuItem.Size = new System.Drawing.Size(100, 22);
            this.onlineToolStripMenuItem.Text = "在线";
            this.onlineToolStripMenuItem.Click += new System.EventHandler(this.onlineToolStripMenuItem_Click);
            // 
            // awayToolStripMenuItem
            // 
            this.awayToolStripMenuItem.Image = global::LiveSupport.Properties.Resources.im_away;
            this.awayToolStripMenuItem.Name = "awayToolStripMenuItem";
            this.awayToolStripMenuItem.Size = new System.Drawing.Size(100, 22);
            this.awayToolStripMenuItem.Text = "离开";
            this.awayToolStripMenuItem.Click += new System.EventHandler(this.awayToolStripMenuItem_Click);
            // 
            // busyToolStripMenuItem
            // 
            this.busyToolStripMenuItem.Image = global::LiveSupport.Properties.Resources.im_blocked;
            this.busyToolStripMenuItem.Name = "busyToolStripMenuItem";
            this.busyToolStripMenuItem.Size = new System.Drawing.Size(100, 22);
            this.busyToolStripMenuItem.Text = "忙碌";
            this.busyToolStripMenuItem.Click += new System.EventHandler(this.busyToolStripMenuItem_Click);
            // 
            // offlineToolStripMenuItem
            // 
            this.offlineToolStripMenuItem.Image = global::LiveSupport.Properties.Resources.im_offline;
            this.offlineToolStripMenuItem.Name = "offlineToolStripMenuItem";
            this.offlineToolStripMenuItem.Size = new System.Drawing.Size(100, 22);
            this.offlineToolStripMenuItem.Text = "离线";
            this.offlineToolStripMenuItem.Click += new System.EventHandler(this.offlineToolStripMenuItem_Click);
            // 
            // deleteToolStripMenuItem
            // 
            this.deleteToolStripMenuItem.Image = global::LiveSupport.Properties.Resources.delete;
            this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            this.deleteToolStripMenuItem.Size = new System.Drawing.Size(100, 22);
            this.deleteToolStripMenuItem.Text = "停用客服";
            this.deleteToolStripMenuItem.Click += new System.EventHandler(this.deleteToolStripMenuItem_Click);
            // 
            // offableToolStripMenuItem
            // 
            this.offableToolStripMenuItem.Image = global::LiveSupport.Properties.Resources.im_blocked_busy;
            this.offableToolStripMenuItem.Name = "offableToolStripMenuItem";
            this.offableToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.offableToolStripMenuItem.Text = "停用(&B)";
            this.offableToolStripMenuItem.Click += new System.EventHandler(this.offableToolStripMenuItem_Click);
            // 
            // MyAgentTree
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.agentTreeView);
            this.Name = "MyAgentTree";
            this.Size = new System.Drawing.Size(307, 309);
            this.Load += new System.EventHandler(this.MyAgentTree_Load);
            this.departmentContextMenuStrip.ResumeLayout(false);
            this.agentContextMenuStrip.ResumeLayout(false);
            this.customerContextMenuStrip.ResumeLayout(false);
            this.allContextMenuStrip.ResumeLayout(false);
            this.myContextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TreeView agentTreeView;
        private System.Windows.Forms.ContextMenuStrip agentContextMenuStrip;
        private System.Windows.Forms.ContextMenuStrip customerContextMenuStrip;
        private System.Windows.Forms.ContextMenuStrip allContextMenuStrip;
        private System.Windows.Forms.ContextMenuStrip myContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem onlineToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem awayToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem busyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem removeAgentToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem addDepartmentToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem addAgentToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem renameDepartmentToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem removeDepartmentToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem transferToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem inviteToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem detailtoolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem chatWithToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem setMessageToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sendMessageToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip departmentContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem deleteToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem offlineToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem offableToolStripMenuItem;        
        private System.Windows.Forms.ToolStripMenuItem pingToolStripMenuItem;
    }
}
