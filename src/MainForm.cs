/*
 * Hosts the main window: a skinned form with a filled layout, a top menu, a hidden toolbar and a
 * bottom status bar. WndProc flags each message, and OnClosing reads that flag, so the close
 * dialog appears only for a close that arrives as WM_CLOSE and has not been marked by
 * CloseAndExit. The dialog either lets the form close, cancels the close, or cancels it and hides
 * the window to the notification icon with a balloon message. A session-end query is accepted and
 * turned into CloseAndExit, which skips the dialog.
 */
namespace LiveSupport
{
  using System;
  using System.Data;
  using System.Drawing;
  using System.Windows.Forms;
  using System.Web.Services.Protocols;
  using System.Resources;
  using System.Text;

  using Resources;
  using Resources.Texts;
  using CSharpWin;

  public class MainForm : CSharpWin.DialogSkinForm
  {
    private const int WM_CLOSE = 0x0010;
    internal const int WM_QUERYENDSESSION = 0x0011;

    private System.ComponentModel.IContainer components;

    /// <summary>
    /// Set by CloseAndExit or by choosing exit in the dialog; once it is true, OnClosing no longer
    /// asks.
    /// </summary>
    private bool HandledByWndProcAsWell = false;

    private Controls.MyMainMenu MyMainMenu;
    private Controls.MyMainStatus MyMainStatus;
    private Controls.MyMainToolbar MyMainToolbar;
    public string NotifyTitle;
    public string RunBackgroundMessage;
    private bool ProcessOnClosing;

    public MainForm()
    {
      // Instanciar controles
      NotifyTitle = Locale.Strings.GetString(StringsConstants.APP_BALLOON_TITLE);
      RunBackgroundMessage = Locale.Strings.GetString(StringsConstants.APP_RUN_BACKGROUND);

      // iniciar
      MainLayout MyMainLayout = new MainLayout();
      // This is added before InitializeComponent adds the docked bars, so the bars take their
      // edges first and this layout fills what is left.
      MyMainLayout.Dock = DockStyle.Fill;
      this.Controls.Add(MyMainLayout);

      // Iniciar windows controls
      InitializeComponent();
      
      // Localise
      Localizer.Instance.Register(this);
      
    } // MainForm


    public void CloseAndExit()
    {
      HandledByWndProcAsWell = true;
      Close();
    } // CloseAndExit

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose (disposing);
    } // Dispose

    /// <summary>
    /// Because Obsolete is marked as an error, a call to Hide through a MainForm reference fails to
    /// compile.
    /// </summary>
    [Obsolete ("use HideToNotifyIcon or Visible instead", true)]
    public void Hide()
    {
      base.Hide();
    } // Hide

    public void HideToNotifyIcon()
    {
      if (Visible)
      {
        base.Hide();
      }
    } // HideToNotifyIcon


    // windows controls

    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LiveSupport.MainForm));

      this.MyMainToolbar = new LiveSupport.Controls.MyMainToolbar();
      this.MyMainMenu = new LiveSupport.Controls.MyMainMenu();
      this.MyMainStatus = new LiveSupport.Controls.MyMainStatus();
      this.SuspendLayout();
      // 
      // MyMainToolbar
      // 
      this.MyMainToolbar.AutoSize = true;
      this.MyMainToolbar.Dock = System.Windows.Forms.DockStyle.Top;
      this.MyMainToolbar.Location = new System.Drawing.Point(3, 51);
      this.MyMainToolbar.Margin = new System.Windows.Forms.Padding(0);
      this.MyMainToolbar.Name = "MyMainToolbar";
      this.MyMainToolbar.Size = new System.Drawing.Size(1054, 39);
      this.MyMainToolbar.TabIndex = 2;
      this.MyMainToolbar.Visible = false;
      // 
      // MyMainMenu
      // 
      this.MyMainMenu.Dock = System.Windows.Forms.DockStyle.Top;
      this.MyMainMenu.Location = new System.Drawing.Point(3, 24);
      this.MyMainMenu.Name = "MyMainMenu";
      this.MyMainMenu.Padding = new System.Windows.Forms.Padding(1);
      this.MyMainMenu.Size = new System.Drawing.Size(1054, 27);
      this.MyMainMenu.TabIndex = 0;
      // 
      // MyMainStatus
      // 
      this.MyMainStatus.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(107)))), ((int)(((byte)(170)))), ((int)(((byte)(202)))));
      this.MyMainStatus.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.MyMainStatus.ForeColor = System.Drawing.Color.Black;
      this.MyMainStatus.Location = new System.Drawing.Point(3, 672);
      this.MyMainStatus.Name = "MyMainStatus";
      this.MyMainStatus.Padding = new System.Windows.Forms.Padding(1);
      this.MyMainStatus.Size = new System.Drawing.Size(1054, 25);
      this.MyMainStatus.TabIndex = 1;
      // 
      // MainForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(7)))), ((int)(((byte)(69)))), ((int)(((byte)(94)))));
      this.ClientSize = new System.Drawing.Size(1060, 700);
      this.Controls.Add(this.MyMainToolbar);
      this.Controls.Add(this.MyMainMenu);
      this.Controls.Add(this.MyMainStatus);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.MinimumSize = new System.Drawing.Size(400, 300);
      this.Name = "MainForm";
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "悦·客服 (星河示例)";
      this.Load += new System.EventHandler(this.MainForm_Load);
      this.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.OnPreviewKeyDown);
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    private void MainForm_Load(System.Object sender,System.EventArgs e)
    {
    }

    private void OnPreviewKeyDown(object sender,System.Windows.Forms.PreviewKeyDownEventArgs e)
    {
    }

    protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
    {
      base.OnClosing (e);

      // A cancel from a base handler wins, and the dialog shows only when the close came through
      // WM_CLOSE and exit has not already been chosen.
      if (!e.Cancel && !HandledByWndProcAsWell && ProcessOnClosing)
      {
        using (CloseDialog dialog = new CloseDialog())
        {
          dialog.ShowDialog(this);

          if (dialog.ExitApplication)
          {
            HandledByWndProcAsWell = true;
          }
          else
          {
            e.Cancel = true;

            if (dialog.HideApplication)
            {
              HideToNotifyIcon();
              MyApp.ShowBalloonInfo(NotifyTitle, RunBackgroundMessage);
            }
          }
        }
      }
    }

    public void ToggleTopMost()
    {
      TopMost = !TopMost;
      // Stored as the bool's text, True or False.
      MyApp.AppClient.SetPrivateProperty(StringsConstants.APP_TV_AUTOS_TOPMOST, TopMost.ToString());
      RefreshSelection();
    } // ToggleTopMost

    private void RefreshSelection()     //  refrescar el control seleccionado
    {
    } // RefreshSelection



    protected override void WndProc(ref Message m)
    {
      // Reset on every message, so the flag is set during OnClosing only when the close arrived as
      // WM_CLOSE.
      ProcessOnClosing = false;

      if (m.Msg == WM_CLOSE)
      {
        ProcessOnClosing = true;
      }

      if (m.Msg == WM_QUERYENDSESSION)
      {
        // A nonzero result tells Windows the session may end.
        m.Result = new IntPtr(1);

        CloseAndExit();
      }
      else
      {
        base.WndProc(ref m);
      }
    }

  }
} // LiveSupport
