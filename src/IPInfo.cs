/*
 * Resolves an IP address to country, city and a "longitude,latitude" position by querying a web
 * page and cutting values out of its XML tags. Each new instance is recorded in Latest and checked
 * against a static per-address cache. The first instance for an address runs the query on a pool
 * thread; later ones subscribe to the first and copy its fields when it finishes. Completion is
 * announced through eventEndCalc, which RaiseUpdate fires once and then clears. Callers read
 * results through the properties, which stay empty until Loaded is true.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Configuration;
using System.Collections.Generic;

namespace LiveSupport
{
    public  class IPInfo
    {
        public string _city;
        private string _country;
        private string _countryAndCity;
        private bool _error;
        private string _ip;
        private bool _loaded;
        private string _position;
        private event EventHandler eventEndCalc;
        /// <summary>
        /// Keyed by address string; a null address is stored under "". Guarded by a lock only while
        /// it is read and written in the constructor.
        /// </summary>
        private static Dictionary<string, IPInfo> addressCache;
        private static string googleMapApiKey;
        public static IPInfo Latest = new IPInfo();

        public IPInfo()
        {
            _city = "";
            _country = "";
            _position = "";
        }

        /// <summary>
        /// Looks the address up once: a later instance for the same address shares the first
        /// one's lookup through the cache. The lookup runs on a pool thread.
        /// </summary>
        public IPInfo(string ip)
            : this()
        {
            _ip = ip ?? "";
            Latest = this;
            IPInfo info;
            // Looking up and inserting under one lock means two threads asking for the same new
            // address can't both start a query.
            lock (addressCache)
            {
                if (!addressCache.TryGetValue(_ip, out info))
                {
                    addressCache[_ip] = this;
                }
            }
            // TryGetValue leaves info null on a miss, so a non-null value means an earlier
            // instance already owns the query for this address.
            if (info != null)
            {
                InfoCopier copier = new InfoCopier();
                copier.info = info;
                copier.target = this;
                info.RunUpdateHandler(copier.OnInfoUpdated);
            }
            else
            {
                System.Threading.ThreadPool.QueueUserWorkItem(StartCalc);
            }
        }
        public void AddUpdateHandler(EventHandler handler)
        {
            if (handler == null)
            {
                throw new ArgumentNullException("handler");
            }
            // Once loaded, the handler is neither stored nor called, unlike RunUpdateHandler,
            // which calls it at once in that case.
            if (!_loaded)
            {
                this.eventEndCalc += handler;
            }
        }
        /// <summary>
        /// Returns true only when a non-empty country was parsed. On any exception, including a
        /// missing tag, message receives the exception text and the method returns false.
        /// </summary>
        private static bool GetIPLocation(string ip, ref string country, ref string city, ref string location, ref string message)
        {
            try
            {
                // call this page; it will check your location and return the page with your data 
                string sRetVal = "";
                // The setting "ipQueryUrl" names another page that answers the same query.
                string page = ConfigurationManager.AppSettings["ipQueryUrl"];
                // When "ipQueryUrl" is empty or missing, the built-in page is used; the address is
                // appended unencoded as the ip query value.
                using (WebResponse objResponse = WebRequest.Create((string.IsNullOrEmpty(page) ? "http://ipinfodb.com/ip_query2.php" : page) + "?ip=" + ip + "&timezone=false").GetResponse())
                {
                    using (StreamReader objSR = new StreamReader(objResponse.GetResponseStream(), Encoding.UTF8))
                    {
                        sRetVal = objSR.ReadToEnd();
                    }
                }
                string latitude = null, longitude = null;
                bool ret = false;
                message = "get error";
                // results are encoded, e.g. + sign is shown as "+" in the results 
                // first decode
                string s = sRetVal;
                string need;
                int pos1, pos2;
                need = "<Ccode>";
                // Each value is the text between an opening and closing tag. If a tag is absent,
                // IndexOf gives -1 and Substring throws, which the catch turns into a false
                // result.
                pos1 = sRetVal.IndexOf(need);
                pos2 = sRetVal.IndexOf("</Ccode>");
                pos1 += need.Length;
                s = sRetVal.Substring(pos1, pos2 - pos1);
                s = Regex.Unescape(s);
                location = HttpUtility.UrlDecode(s);

                need = "<CountryName>";
                pos1 = sRetVal.IndexOf(need);
                pos2 = sRetVal.IndexOf("</CountryName>");
                pos1 += need.Length;
                s = sRetVal.Substring(pos1, pos2 - pos1);
                s = Regex.Unescape(s);
                country = s;

                need = "<Latitude>";
                pos1 = sRetVal.IndexOf(need);
                pos2 = sRetVal.IndexOf("</Latitude>");
                pos1 += need.Length;
                s = sRetVal.Substring(pos1, pos2 - pos1);
                latitude = s;
                need = "<Longitude>";
                pos1 = sRetVal.IndexOf(need);
                pos2 = sRetVal.IndexOf("</Longitude>");
                pos1 += need.Length;
                s = sRetVal.Substring(pos1, pos2 - pos1);
                longitude = s;
                need = "<City>";
                pos1 = sRetVal.IndexOf(need);
                pos2 = sRetVal.IndexOf("</City>");
                pos1 += need.Length;
                s = sRetVal.Substring(pos1, pos2 - pos1);
                city = s;
                if (country != "") ret = true;
                if (longitude != null && latitude != null)
                {
                    // Both coordinates are assigned from Substring above, so on success the
                    // position ends up as "longitude,latitude", e.g. "13.4,52.5".
                    location = longitude + "," + latitude;
                }
                return ret;
            }
            catch (Exception ex)
            {
                message = ex.Message;
            }
            return false;
        }
        public string GetMapImageUrl()
        {
            return "http://maps.google.com/staticmap?center=" + this.Position + "&zoom=6&size=573x293&markers=" + this.Position + ",blue&key=";
        }
        public string GetMapPageUrl()
        {
            string pos;
            if (this._position.IndexOf(',') > -1)
            {
                // Swaps the stored "longitude,latitude" into latitude-first order, e.g.
                // "13.4,52.5" becomes "52.5,13.4"; with no comma the query is left blank.
                pos = this._position.Split(',')[1] + "," + this._position.Split(',')[0];
            }
            else{
                pos = "";
            }
            return "http://maps.google.com/maps?f=q&hl=en&q=" + pos + "&z=10&iwstate1=dir:to";
        }
        private void StartCalc(object obj)
        {
            try
            {
                string message = null;
                // The ref arguments write straight into this instance's fields, so on success
                // country, city and position are already set.
                if (!GetIPLocation(this._ip, ref this._country, ref this._city, ref this._position, ref message))
                {
                    this._error = true;
                    this._loaded = true;
                    // On failure the error text replaces country and city, so City and Country
                    // show it, while CountryAndCity returns "" because _error is set.
                    this._country = message;
                    this._city = message;
                    this._position = "";
                    // In both branches _loaded is set before RaiseUpdate is queued, so a handler
                    // added in between through RunUpdateHandler runs immediately rather than being
                    // lost.
                    AsyncManager.AddCallback(this.RaiseUpdate);
                }
                else
                {
                    this._loaded = true;
                    AsyncManager.AddCallback(this.RaiseUpdate);
                }
            }
            catch (Exception)
            {
            }
        }
        private void RaiseUpdate()
        {
            if (this.eventEndCalc != null)
            {
                this.eventEndCalc(this, EventArgs.Empty);
                // Clearing after the call means each subscribed handler runs at most once per
                // RaiseUpdate.
                this.eventEndCalc = null;
            }
        }
        public void RunUpdateHandler(EventHandler handler)
        {
            if (handler == null)
            {
                throw new ArgumentNullException("handler");
            }
            if (this._loaded)
            {
                handler(this, EventArgs.Empty);
            }
            else
            {
                this.eventEndCalc += handler;
            }
        }
        #region Public Properties
        public string City
        {
            get
            {
                return this._city;
            }
        }
        public string Country
        {
            get
            {
                return this._country;
            }
        }
        public string CountryAndCity
        {
            get
            {
                int indexLeft, indexRight;
                // Only the combined city-and-country forms are cached; the early returns recompute
                // each time.
                if (this._countryAndCity == null)
                {
                    if (!this._loaded)
                    {
                        return "";
                    }
                    if (this._error)
                    {
                        return "";
                    }
                    if (string.IsNullOrEmpty(this._country))
                    {
                        return this._city;
                    }
                    // Uses the text inside the last parentheses of the country, when present. For
                    // example, country "Kingdom (KX)" and city "Town" give "Town, KX"; with an
                    // empty city the result is just "KX".
                    indexLeft = this._country.LastIndexOf('(');
                    indexRight = this._country.LastIndexOf(')');
                    if (((indexLeft > -1) && (indexRight > -1)) && (indexRight > indexLeft))
                    {
                        if (string.IsNullOrEmpty(this._city))
                        {
                            return this._country.Substring(indexLeft + 1, (indexRight - indexLeft) - 1);
                        }
                        this._countryAndCity = this._city + ", " + this._country.Substring(indexLeft + 1, (indexRight - indexLeft) - 1);
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(this._city))
                        {
                            return this._country;
                        }
                        this._countryAndCity = this._city + ", " + this._country;
                    }
                }
                return this._countryAndCity;
            }
        }
        public bool Error
        {
            get
            {
                return this._error;
            }
        }
        private static string ConfiguredMapApiKey
        {
            get
            {
                string key = ConfigurationManager.AppSettings["mapApiKey"];
                if (string.IsNullOrEmpty(key))
                {
                    return "YOUR_MAP_API_KEY";
                }
                return key;
            }
        }
        public string IPAddress
        {
            get
            {
                return this._ip;
            }
        }
        public bool Loaded
        {
            get
            {
                return this._loaded;
            }
        }
        public string Position
        {
            get
            {
                return this._position;
            }
        }
        public static bool ShowMap
        {
            get
            {
                string show = ConfigurationManager.AppSettings["showMap"];
                // Only an explicit empty value hides the map; a missing "showMap" setting yields
                // null and therefore true.
                if (show == "") return false;
                return true;
            }
        }
        #endregion 
        static IPInfo()
        {
            addressCache = new Dictionary<string, IPInfo>();
            googleMapApiKey = "YOUR_GOOGLE_MAPS_API_KEY";
        }

        /// <summary>
        /// Bridges a second instance for an address to the first one's completion.
        /// </summary>
        private sealed class InfoCopier
        {
            public IPInfo info;
            public IPInfo target;

            /// <summary>
            /// Copies the raw fields but not the cached combined text, which the target derives
            /// itself. It then fires the target's own handlers.
            /// </summary>
            public void OnInfoUpdated(object sender, EventArgs e)
            {
                target._country = info._country;
                target._city = info._city;
                target._error = info._error;
                target._loaded = info._loaded;
                target._position = info._position;
                target.RaiseUpdate();
            }
        }
    }
}
