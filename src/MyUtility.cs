/*
 * Static helpers for a Windows Forms client: status text, HTML encoding for display, design-mode
 * and active-form checks, bringing a control into view, playing .wav files, and loading images
 * from URLs. Background work goes through SafeQueueThread, which runs queued callbacks one after
 * another, in order, on a single pool worker started when needed and ended when the queue is
 * empty. LoadImage runs its downloads through that queue and keeps an optional per-URL cache.
 * LoadImageForMenuItem builds on LoadImage and passes each result to AsyncManager before it
 * touches the menu item. Sounds pass through MCI, which drops calls that come too close together.
 */
using System;
using System.Windows.Forms;
using System.Web;
using System.Threading;
using System.IO;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Net;
using System.Xml.XPath;
using System.Collections;
using System.Collections.Generic;
namespace LiveSupport
{
    public class MyUtility
    {

        public class MCI
        {
            // One managed player is kept, so each new sound replaces the one already playing.
            static System.Media.SoundPlayer player;
            static DateTime prevtime = DateTime.MinValue;
            /// <summary>
            /// A call within 100 ms of the last accepted one is dropped: calls at 1000, 1050 and
            /// 1120 ms play at 1000 and 1120. The time is recorded before the file check, so a
            /// missing file still starts the 100 ms gap.
            /// </summary>
            public static void Play(string filename)
            {
                if ((DateTime.Now - prevtime).TotalMilliseconds < 100)
                    return;
                prevtime = DateTime.Now;

                // Without the file nothing plays.
                if (!File.Exists(filename))
                    return;
                try
                {
                    if (player != null)
                    {
                        player.Stop();
                    }
                    player = new System.Media.SoundPlayer(filename);
                    // Loaded here, so an unreadable file fails on this thread and not on the
                    // player's.
                    player.Load();
                    player.Play();
                }
                catch (Exception)
                {
                    // No sound device or a bad file: nothing plays.
                }
            }
        }
        protected MyUtility() { }

        /// <summary>
        /// "Available" is shown as "Connected" and "Connected" as "Waiting"; any other value, null
        /// included, passes through unchanged.
        /// </summary>
        public static string GetCustomerStatusText(string status)
        {
            switch (status)
            {
                case "Available":
                    return "Connected";
                case "Connected":
                    return "Waiting";
                case "Away":
                    return "Away";
                case "Invited":
                    return "Invited";
                case "Dialing":
                    return "Dialing";
                default:
                    return status;
            }
        }

        /// <summary>
        /// Abort callback that GetThumbnailImage requires; it never aborts.
        /// </summary>
        static bool getThumbnailImageAbort()
        {
            return false;
        }
        /// <summary>
        /// A CRLF pair is dropped entirely and a lone LF becomes &lt;br/&gt;: "a\r\nb\nc" gives
        /// "ab&lt;br/&gt;c". Null or empty gives "".
        /// </summary>
        public static string HtmlEncode(string text)
        {
            if (string.IsNullOrEmpty(text)) return "";
            return HttpUtility.HtmlEncode(text).Replace("\r\n", "").Replace("\n", "<br/>");
        }
        public static bool IsActiveForm(Form form)
        {
            // The application's active form stands for the foreground window.
            return Form.ActiveForm == form;
        }
        /// <summary>
        /// True if the control or any of its ancestors is sited in design mode.
        /// </summary>
        public static bool IsDesignMode(Control ctrl)
        {
            if (ctrl.Site != null && ctrl.Site.DesignMode) return true;
            if (ctrl.Parent != null) return IsDesignMode(ctrl.Parent);
            return false;
        }
        static Dictionary<string, Image> _images = new Dictionary<string, Image>();
        static object _imglock = new object();
        /// <summary>
        /// On a cache hit the callback runs at once on the caller's thread. On a miss it runs later
        /// on the queue's worker, with null if the download or decode fails. Without cahceit the
        /// image is not stored, so each call downloads again. An exception thrown by the callback
        /// itself is swallowed.
        /// </summary>
        public static void LoadImage(string url, bool cahceit, Action<Image> callback)
        {
            WaitCallback ShowImageCallback = (o) =>
            {
                try
                {
                    Image img;
                    try
                    {
                        lock (_imglock)
                        {
                            // Checked again under the lock, because an item queued earlier may
                            // have cached this URL since the caller's lookup.
                            if (!_images.TryGetValue(url, out img))
                            {
                                using (var res = System.Net.WebRequest.Create(url).GetResponse())
                                {
                                    // The image reads its stream for as long as it lives, so it gets
                                    // a copy that outlives the response.
                                    MemoryStream data = new MemoryStream();
                                    res.GetResponseStream().CopyTo(data);
                                    img = Image.FromStream(data);
                                }
                                if (cahceit)
                                {
                                    lock (_images)
                                    {
                                        _images.Add(url, img);
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                        callback(null);
                        return;
                    }
                    callback(img);
                }
                catch (Exception)
                {
                }
            };
            Image hit;
            bool found;
            // The worker adds to the cache under this same lock.
            lock (_images)
            {
                found = _images.TryGetValue(url, out hit);
            }
            if (found)
            {
                callback(hit);
                return;
            }
            SafeQueueThread(ShowImageCallback);
        }
        static Dictionary<string, Image> _thumbs = new Dictionary<string, Image>();
        /// <summary>
        /// Thumbnails are 16 by 16 and always cached by URL. Two requests for one URL made before
        /// the first finishes both download; the indexer assignment lets the second replace the
        /// first rather than throw.
        /// </summary>
        public static void LoadImageForMenuItem(ToolStripMenuItem item, string url)
        {
            Image thumb;
            if (_thumbs.TryGetValue(url, out thumb))
            {
                item.Image = thumb;
            }
            else
            {
                // The image may come on a pool thread; the item and the thumbnails are touched on the
                // UI thread.
                LoadImage(url, false, (img) => AsyncManager.AddCallback(() =>
                {
                    if (img != null)
                    {
                        thumb = img.GetThumbnailImage(16, 16, getThumbnailImageAbort, System.IntPtr.Zero);
                        // The full-size image was loaded uncached for this thumbnail alone.
                        img.Dispose();
                        _thumbs[url] = thumb;
                        item.Image = thumb;
                    }
                }));
            }
        }
        /// <summary>
        /// Shows the form that owns ctrl, showing its MDI parent first, and turns a minimized form
        /// into a maximized one. It then walks up from ctrl to the top-level control, selecting
        /// each TabPage in its TabControl and activating each control in its container, so tabs
        /// nested at any depth are brought into view.
        /// </summary>
        public static void MakeVisible(Control ctrl)
        {
            if (ctrl == null)
                throw new ArgumentNullException("ctrl"); // not expected.

            Form form = ctrl as Form;
            if (form == null)
                form = ctrl.FindForm();

            if (form != null)
            {
                if (form.IsMdiChild)
                {
                    MakeVisible(form.MdiParent);
                    form.BringToFront();
                }

                form.Show();
                form.Activate();

                if (form.WindowState == FormWindowState.Minimized)
                {
                    form.WindowState = FormWindowState.Maximized;
                }

                while (ctrl != null)
                {
                    if (ctrl.Parent == null)
                        break;

                    TabPage tab = ctrl as TabPage;
                    if (tab != null)
                    {
                        TabControl parentTabCtrl = (TabControl)tab.Parent;
                        parentTabCtrl.SelectedIndex = parentTabCtrl.TabPages.IndexOf(tab);
                    }

                    ctrl.GetContainerControl().ActivateControl(ctrl);

                    ctrl = ctrl.Parent;
                }
            }
        }
        public static void PlaySound(string soundName)
        {
            // PlaySound("ring") plays Data/ring.wav, resolved by PlaySoundFile against the current
            // working directory.
            PlaySoundFile("Data/" + soundName + ".wav");
        }

        public static void PlaySoundFile(string soundFilePath)
        {
            soundFilePath = System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), soundFilePath);
            MCI.Play(soundFilePath);
        }
        /// <summary>
        /// One queued call and the argument it is given.
        /// </summary>
        class QueuedCallback
        {
            public WaitCallback Callback;
            public object State;
        }
        /// <summary>
        /// _queue is also the lock that guards _isProcessing.
        /// </summary>
        static Queue<QueuedCallback> _queue = new Queue<QueuedCallback>();
        static bool _isProcessing = false;
        public static void SafeQueueThread(WaitCallback callback)
        {
            SafeQueueThread(callback, null);
        }
        /// <summary>
        /// The worker is queued before the item is added, but it cannot read the queue until this
        /// lock is released, so it always finds the item.
        /// </summary>
        public static void SafeQueueThread(WaitCallback callback, object state)
        {
            if (callback == null)
                throw new ArgumentNullException("callback");
            lock (_queue)
            {
                if (!_isProcessing)
                {
                    _isProcessing = true;
                    ThreadPool.QueueUserWorkItem(_WorkerCallback);
                }
                QueuedCallback item = new QueuedCallback() { Callback = callback, State = state };

                _queue.Enqueue(item);
            }
        }
        /// <summary>
        /// Each callback runs outside the lock, so new items can be queued while it runs and this
        /// same worker picks them up.
        /// </summary>
        private static void _WorkerCallback(object state)
        {
            try
            {
                while (true)
                {
                    QueuedCallback item;
                    lock (_queue)
                    {
                        // The flag is cleared in the same lock that found the queue empty, so an
                        // item enqueued after this starts a new worker.
                        if (_queue.Count == 0)
                        {
                            _isProcessing = false;
                            return;
                        }
                        item = _queue.Dequeue();
                    }
                    item.Callback(item.State);
                }
            }
            catch
            {
                // If a callback throws, the flag is cleared while items may remain queued, and
                // those items wait until the next SafeQueueThread call starts a new worker.
                _isProcessing = false;
                throw;
            }
        }

        /// <summary>
        /// Null or empty gives defval; other text goes to Convert.ToBoolean, which accepts "true"
        /// or "false" in any letter case and throws FormatException for anything else.
        /// </summary>
        public static bool ToBoolean(string str, bool defval)
        {
            if (str != null && str != "")
                return Convert.ToBoolean(str);
            return defval;
        }

        /// <summary>
        /// The handler is called with the given source and args once AsyncManager's timeout of ms
        /// milliseconds fires.
        /// </summary>
        public static void SetTimeout(int ms, EventHandler handler, object source, EventArgs args)
        {
            AsyncManager.SetTimeout(TimeSpan.FromMilliseconds(ms), () => { handler(source, args); });
        }
    }
}
