/*
 * Holds one website visitor parsed from a server list item. FromItemArgs reads fixed argument
 * positions, turning tick strings into local times and text flags into numbers and booleans.
 * CalcHostname and CalcQueryKeyword derive referrer details from the stored Referrer.
 */
using System;
using System.Web;

namespace LiveSupport
{
    /// <summary>
    /// 网站访客。
    /// 列表项参数：[0]类型 [1]Guid [2]UserId [3]UserName [4]DisplayName [5]Email [6]Status [7]AgentUserId
    /// [8]AgentUserName [9]Department [10]IPAddress [11]Culture [12]Platform [13]Browser [14]Url [15]Referrer
    /// [16]Question [17]CustomData [18]BeginTime [19]ActiveTime（UTC 刻度）[20]SessionCount [21]IsAnonymous。
    /// </summary>
    public class ChatCustomer
    {
        public string Guid;
        public string UserId;
        public string UserName;
        public string DisplayName;
        public string Email;
        public string Status;
        public string AgentUserId;
        public string AgentUserName;
        public string Department;
        public string IPAddress;
        public string Culture = "";
        public string Platform;
        public string Browser;
        public string Url;
        public string Referrer;
        public string Question;
        public string CustomData;
        public DateTime BeginTime;
        public DateTime ActiveTime;
        public int SessionCount;
        public bool IsAnonymous;

        public void FromItemArgs(ItemArgs args)
        {
            Guid = args[1];
            UserId = args[2];
            UserName = args[3];
            DisplayName = args[4];
            Email = args[5];
            Status = args[6];
            AgentUserId = args[7];
            AgentUserName = args[8];
            Department = args[9];
            IPAddress = args[10];
            // The ?? keeps Culture non-null, matching its "" initializer.
            Culture = args[11] ?? "";
            Platform = args[12];
            Browser = args[13];
            Url = args[14];
            Referrer = args[15];
            Question = args[16];
            CustomData = args[17];
            BeginTime = ParseTime(args[18]);
            ActiveTime = ParseTime(args[19]);
            // TryParse sets SessionCount to 0 when the text is missing or not an integer.
            int.TryParse(args[20], out SessionCount);
            // Case-sensitive: only the exact text "True" sets the flag.
            IsAnonymous = args[21] == "True";
        }

        /// <summary>
        /// Null or empty input yields the current local time; otherwise the text is UTC ticks,
        /// converted to local time. Non-numeric text throws FormatException and out-of-range ticks
        /// throw ArgumentOutOfRangeException; both propagate out of FromItemArgs.
        /// </summary>
        private static DateTime ParseTime(string ticks)
        {
            if (string.IsNullOrEmpty(ticks))
            {
                return DateTime.Now;
            }
            return new DateTime(long.Parse(ticks), DateTimeKind.Utc).ToLocalTime();
        }

        /// <summary>
        /// 来源页面的主机名。
        /// </summary>
        public string CalcHostname()
        {
            Uri uri;
            // A null, relative or malformed Referrer yields an empty string.
            if (Uri.TryCreate(Referrer, UriKind.Absolute, out uri))
            {
                return uri.Host;
            }
            return "";
        }

        /// <summary>
        /// 来源搜索引擎的关键字（查询串中的 q、wd、word、query、keyword 或 p）。
        /// </summary>
        public string CalcQueryKeyword()
        {
            Uri uri;
            if (!Uri.TryCreate(Referrer, UriKind.Absolute, out uri))
            {
                return "";
            }
            System.Collections.Specialized.NameValueCollection query = HttpUtility.ParseQueryString(uri.Query);
            // Keys are tried in this order and the first non-empty, URL-decoded value wins: for
            // "?p=2&q=shoes" the result is "shoes", because q is checked before p.
            foreach (string key in new string[] { "q", "wd", "word", "query", "keyword", "p" })
            {
                if (!string.IsNullOrEmpty(query[key]))
                {
                    return query[key];
                }
            }
            return "";
        }
    }
}
