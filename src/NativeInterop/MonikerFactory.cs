using LiveSupport.olelib;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace NativeInterop
{
    class MonikerFactory
    {
        [DllImport("urlmon.dll", EntryPoint = "CreateURLMoniker", PreserveSig = false)]
        static extern void CreateURLMoniker([In, MarshalAs(UnmanagedType.Interface)]IMoniker context, [In, MarshalAs(UnmanagedType.LPWStr)] string url, [In, Out, MarshalAs(UnmanagedType.Interface)] ref IMoniker moniker);
        /// <summary>
        /// Returns the moniker created by urlmon for the URL, with no base context moniker. A failure
        /// code from urlmon is thrown as its exception.
        /// </summary>
        public static IMoniker FromUrl(string url)
        {
            IMoniker result = null;
            CreateURLMoniker(null, url, ref result);
            return result;
        }
    }
}
