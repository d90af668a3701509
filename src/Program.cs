using System;
using System.Windows.Forms;

namespace LiveSupport
{
    /// <summary>
    /// 程序入口：启动 AsyncManager 的界面线程泵，然后运行 MyApp。
    /// </summary>
    public static class Program
    {
        public static string ProductName
        {
            get { return Application.ProductName; }
        }

        [STAThread]
        public static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            AsyncManager.Initialize();
            Timer pump = StartPump();
            MyApp.Run();
            pump.Stop();
            AsyncManager.Uninitialize();
        }

        /// <summary>
        /// Starts the timer that runs AsyncManager's callbacks and timeouts on this (the UI) thread.
        /// It also ticks inside modal loops and Application.Run.
        /// </summary>
        public static Timer StartPump()
        {
            bool processing = false;
            Timer pump = new Timer();
            pump.Interval = 50;
            pump.Tick += delegate
            {
                // The callbacks may open modal boxes, whose message loop ticks this timer again.
                if (processing)
                {
                    return;
                }
                processing = true;
                try
                {
                    AsyncManager.Process(true, TimeSpan.FromMilliseconds(50));
                }
                finally
                {
                    processing = false;
                }
            };
            pump.Start();
            return pump;
        }
    }
}
