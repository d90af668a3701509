/*
 * Packs a message id, a parameter table and string arguments into one JSON object, and unpacks it
 * again. JoinToMsg and SplitMsg are inverses, and both keep null apart from "" because JSON null
 * and an empty string are distinct.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web.Script.Serialization;

namespace LiveSupport
{
    /// <summary>
    /// 消息的编码：一条消息（编号、参数表、参数数组）写成一个 JSON 字符串，null 与 "" 分开保存。
    /// </summary>
    public static class ChatUtility
    {
        public static string JoinToMsg(string msgid, NameValueCollection nvc, params string[] args)
        {
            Dictionary<string, object> msg = new Dictionary<string, object>();
            msg["id"] = msgid;
            // With a null table no "nvc" key is written, and SplitMsg then returns an empty
            // collection. A null args array is sent as [].
            if (nvc != null)
            {
                Dictionary<string, string> values = new Dictionary<string, string>();
                foreach (string key in nvc.AllKeys)
                {
                    // NameValueCollection returns repeated keys already joined with commas, so
                    // each key becomes one JSON string.
                    values[key] = nvc[key];
                }
                msg["nvc"] = values;
            }
            msg["args"] = args ?? new string[0];
            return new JavaScriptSerializer().Serialize(msg);
        }

        public static void SplitMsg(string message, out string msgid, out NameValueCollection nvc, out string[] args)
        {
            // A missing id gives null, while nvc and args are always non-null on return.
            // Non-string values in the JSON fail the casts with InvalidCastException.
            Dictionary<string, object> msg = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(message);
            object value;
            msgid = msg.TryGetValue("id", out value) ? (string)value : null;
            nvc = new NameValueCollection();
            if (msg.TryGetValue("nvc", out value) && value != null)
            {
                foreach (KeyValuePair<string, object> pair in (IDictionary<string, object>)value)
                {
                    nvc[pair.Key] = (string)pair.Value;
                }
            }
            List<string> list = new List<string>();
            if (msg.TryGetValue("args", out value) && value != null)
            {
                foreach (object item in (IEnumerable)value)
                {
                    list.Add((string)item);
                }
            }
            args = list.ToArray();
        }
    }
}
