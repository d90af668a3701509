// Stand-in for the support site's server: the state it keeps in memory (accounts, departments,
// connections, visitors, recorded sessions, feedbacks, notes, outbox, IP locations) and the argument
// layouts of the messages the program's parsers read (ChatUser, ChatCustomer, ChatMessage,
// SupportFeedback, SupportSession, department XML).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

namespace LiveSupport.ChatServer
{
    /// <summary>
    /// An account of the site. Agents may log in to the console.
    /// </summary>
    public class Account
    {
        public string Guid = System.Guid.NewGuid().ToString();
        public string UserId;
        public string Password;
        public string DisplayName;
        public string Email;
        public bool IsAgent;
        public bool IsAdmin;
        public bool Disabled;
        public string Status = OnlineStatus.Offline;
        public NameValueCollection PrivateProperties = new NameValueCollection();
        public NameValueCollection PublicProperties = new NameValueCollection();
    }

    public class Department
    {
        public int Id;
        public string Name;
        public List<string> Members = new List<string>();
    }

    /// <summary>
    /// One chat connection: a LOGIN token, its account and the place it logged into
    /// (null for the agents' own place, else a visitor's UserId).
    /// </summary>
    public class Connection
    {
        public string Token = System.Guid.NewGuid().ToString("N");
        public Account Account;
        public string Place;
        public bool Joined;
        public DateTime LastSeen = DateTime.UtcNow;
        public List<string> Queue = new List<string>();

        public bool IsAgentsPlace
        {
            get { return Place == null; }
        }

        public void Push(string msgid, NameValueCollection nvc, params string[] args)
        {
            Queue.Add(ChatUtility.JoinToMsg(msgid, nvc, args));
        }
    }

    /// <summary>
    /// A visitor of the site, present from /visitor/join until /visitor/leave.
    /// </summary>
    public class Visitor
    {
        public string Guid = System.Guid.NewGuid().ToString();
        public string UserId;
        public string UserName;
        public string DisplayName;
        public string Email;
        public string Status;
        public string AgentUserId;
        public string AgentUserName;
        public string Department;
        public string IPAddress;
        public string Culture;
        public string Platform;
        public string Browser;
        public string Url;
        public string Referrer;
        public string Question;
        public string CustomData;
        public DateTime BeginTime;
        public DateTime ActiveTime;
        public bool IsAnonymous;
        public SessionRecord Session;
    }

    public class MessageRecord
    {
        public string SenderGuid;
        public string SenderId;
        public string SenderName;
        public string Text;
        public string Html;
        public string TargetId;
        public string TargetName;
        public bool Whisper;
        public DateTime Time = DateTime.UtcNow;
    }

    /// <summary>
    /// A recorded customer session (one visit of a visitor).
    /// </summary>
    public class SessionRecord
    {
        public int Id;
        public string CustomerId;
        public string DisplayName;
        public string Email;
        public string IPAddress;
        public string Culture;
        public string Platform;
        public string Browser;
        public int DepartmentId;
        public string Department;
        public string AgentUserId;
        public string Question;
        public string Url;
        public string Referrer;
        public DateTime BeginTime;
        public DateTime ActiveTime;
        public string Rating = "";
        public List<MessageRecord> Messages = new List<MessageRecord>();
    }

    public class Feedback
    {
        public int Id;
        public DateTime Time;
        public string CustomerId;
        public string DisplayName;
        public string Name;
        public string Email;
        public string Title;
        public string Content;
        public string Comment;
        public string CommentBy;
    }

    public class Note
    {
        public int Id;
        public string UserId;
        public string Text;
        public string AgentUserId;
        public string AgentName;
        public DateTime Time;
    }

    public class Mail
    {
        public DateTime Time;
        public string Agent;
        public string From;
        public string To;
        public string Subject;
        public string Content;
    }

    public class UploadedFile
    {
        public int Id;
        public string Name;
        public byte[] Data;
    }

    /// <summary>
    /// All the server's state. Every member is used under a lock on the store.
    /// </summary>
    public class Store
    {
        public readonly string PlaceGuid = System.Guid.NewGuid().ToString();
        public List<Account> Accounts = new List<Account>();
        public List<Department> Departments = new List<Department>();
        public Dictionary<string, Account> SoapSessions = new Dictionary<string, Account>();
        public Dictionary<string, Connection> Connections = new Dictionary<string, Connection>();
        public List<Visitor> Visitors = new List<Visitor>();
        public List<SessionRecord> Sessions = new List<SessionRecord>();
        public List<Feedback> Feedbacks = new List<Feedback>();
        public List<Note> Notes = new List<Note>();
        public List<Mail> Outbox = new List<Mail>();
        public List<UploadedFile> Files = new List<UploadedFile>();
        public int NextVisitor = 1;
        public int NextSession = 1;
        public int NextFeedback = 1;
        public int NextNote = 1;
        public List<XmlElement> Locations = new List<XmlElement>();

        public void LoadLocations(string path)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            foreach (XmlElement e in doc.SelectNodes("/locations/range"))
            {
                Locations.Add(e);
            }
        }

        /// <summary>
        /// The IP location reply for an address, with the tags the program reads (Ccode, CountryName,
        /// Latitude, Longitude, City); an address in no range gets a status without them.
        /// </summary>
        public string Locate(string ip)
        {
            System.Net.IPAddress address;
            if (System.Net.IPAddress.TryParse(ip ?? "", out address) && address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
            {
                long value = Number(address);
                foreach (XmlElement e in Locations)
                {
                    if (Number(System.Net.IPAddress.Parse(e.GetAttribute("from"))) <= value && value <= Number(System.Net.IPAddress.Parse(e.GetAttribute("to"))))
                    {
                        string country = System.Security.SecurityElement.Escape(e.GetAttribute("country"));
                        return "<Response><Status>OK</Status><Ccode>" + e.GetAttribute("code") + "</Ccode><CountryName>" + country
                            + "</CountryName><Latitude>" + e.GetAttribute("latitude") + "</Latitude><Longitude>" + e.GetAttribute("longitude") + "</Longitude><City>" + System.Security.SecurityElement.Escape(e.GetAttribute("city")) + "</City></Response>";
                    }
                }
            }
            return "<Response><Status>IP NOT FOUND</Status></Response>";
        }

        private static long Number(System.Net.IPAddress address)
        {
            long n = 0;
            foreach (byte b in address.GetAddressBytes())
            {
                n = n * 256 + b;
            }
            return n;
        }

        public void Load(string path)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            foreach (XmlElement e in doc.SelectNodes("/support/accounts/account"))
            {
                Account a = new Account();
                a.UserId = e.GetAttribute("userid");
                a.Password = e.GetAttribute("password");
                a.DisplayName = e.GetAttribute("displayname");
                a.Email = e.GetAttribute("email");
                a.IsAgent = e.GetAttribute("agent") == "true";
                a.IsAdmin = e.GetAttribute("admin") == "true";
                a.Disabled = e.GetAttribute("disabled") == "true";
                a.PrivateProperties["IsAdmin"] = a.IsAdmin ? "True" : "False";
                a.PrivateProperties["userEmail"] = a.Email;
                if (e.HasAttribute("type"))
                {
                    a.PrivateProperties["type"] = e.GetAttribute("type");
                }
                Accounts.Add(a);
            }
            foreach (XmlElement e in doc.SelectNodes("/support/departments/department"))
            {
                Department d = new Department();
                d.Id = int.Parse(e.GetAttribute("id"));
                d.Name = e.GetAttribute("name");
                foreach (XmlElement u in e.SelectNodes("user"))
                {
                    d.Members.Add(u.GetAttribute("userid"));
                }
                Departments.Add(d);
            }
        }

        public Account FindAccount(string userId)
        {
            foreach (Account a in Accounts)
            {
                if (string.Equals(a.UserId, userId, StringComparison.OrdinalIgnoreCase))
                {
                    return a;
                }
            }
            return null;
        }

        /// <summary>
        /// An agent account by user id or display name (ADDAGENT takes either).
        /// </summary>
        public Account FindAgentByName(string name)
        {
            foreach (Account a in Accounts)
            {
                if (a.IsAgent && (string.Equals(a.UserId, name, StringComparison.OrdinalIgnoreCase) || a.DisplayName == name))
                {
                    return a;
                }
            }
            return null;
        }

        public Department FindDepartment(string idOrName)
        {
            foreach (Department d in Departments)
            {
                if (d.Id.ToString() == idOrName || d.Name == idOrName)
                {
                    return d;
                }
            }
            return null;
        }

        public Visitor FindVisitor(string userId)
        {
            foreach (Visitor v in Visitors)
            {
                if (string.Equals(v.UserId, userId, StringComparison.OrdinalIgnoreCase))
                {
                    return v;
                }
            }
            return null;
        }

        public SessionRecord FindSession(int id)
        {
            foreach (SessionRecord s in Sessions)
            {
                if (s.Id == id)
                {
                    return s;
                }
            }
            return null;
        }

        public Feedback FindFeedback(int id)
        {
            foreach (Feedback f in Feedbacks)
            {
                if (f.Id == id)
                {
                    return f;
                }
            }
            return null;
        }

        /// <summary>
        /// Connections of the agents' place, or of one visitor's session.
        /// </summary>
        public List<Connection> ConnectionsIn(string place)
        {
            List<Connection> list = new List<Connection>();
            foreach (Connection c in Connections.Values)
            {
                if (string.Equals(c.Place, place, StringComparison.OrdinalIgnoreCase))
                {
                    list.Add(c);
                }
            }
            return list;
        }

        public List<Connection> ConnectionsOf(Account a)
        {
            List<Connection> list = new List<Connection>();
            foreach (Connection c in Connections.Values)
            {
                if (c.Account == a)
                {
                    list.Add(c);
                }
            }
            return list;
        }

        /// <summary>
        /// An agent is online while it has a connection to the agents' place.
        /// </summary>
        public bool IsOnline(Account a)
        {
            foreach (Connection c in Connections.Values)
            {
                if (c.Account == a && c.IsAgentsPlace)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The agents who joined a visitor's session (LoginType=Operator), each once.
        /// </summary>
        public List<Account> Participants(string place)
        {
            List<Account> list = new List<Account>();
            foreach (Connection c in ConnectionsIn(place))
            {
                if (c.Joined && !list.Contains(c.Account))
                {
                    list.Add(c.Account);
                }
            }
            return list;
        }

        public int SessionCount(string customerId)
        {
            int n = 0;
            foreach (SessionRecord s in Sessions)
            {
                if (string.Equals(s.CustomerId, customerId, StringComparison.OrdinalIgnoreCase))
                {
                    n++;
                }
            }
            return n;
        }

        #region Layouts

        private static string Ticks(DateTime utc)
        {
            return utc.Ticks.ToString(CultureInfo.InvariantCulture);
        }

        private static string Bool(bool value)
        {
            return value ? ChatParams.ParamsTrue : ChatParams.ParamsFalse;
        }

        /// <summary>
        /// ChatUser layout: [0]type [1]Guid [2]UserId [3]UserName [4]DisplayName [5]OnlineStatus
        /// [6]Description [7]AppearOffline [8]IsAgent [9]IsAnonymous; properties in the nvc as
        /// "private.X" (own information only) and "public.X".
        /// </summary>
        public static string[] UserArgs(Account a, bool withPrivate, out NameValueCollection nvc)
        {
            nvc = new NameValueCollection();
            if (withPrivate)
            {
                foreach (string key in a.PrivateProperties.AllKeys)
                {
                    nvc["private." + key] = a.PrivateProperties[key];
                }
            }
            foreach (string key in a.PublicProperties.AllKeys)
            {
                nvc["public." + key] = a.PublicProperties[key];
            }
            return new string[] { ChatItemTypes.OperatorType, a.Guid, a.UserId, a.UserId, a.DisplayName, a.Status, "", Bool(false), Bool(a.IsAgent), Bool(false) };
        }

        /// <summary>
        /// The visitor as a member of its own session (ChatUser layout).
        /// </summary>
        public static string[] VisitorUserArgs(Visitor v)
        {
            return new string[] { ChatItemTypes.OperatorType, v.Guid, v.UserId, v.UserName, v.DisplayName, OnlineStatus.Online, v.Question ?? "", Bool(false), Bool(false), Bool(v.IsAnonymous) };
        }

        /// <summary>
        /// ChatCustomer layout (see src/ChatCustomer.cs).
        /// </summary>
        public string[] CustomerArgs(Visitor v)
        {
            return new string[]
            {
                ChatItemTypes.CustomerType, v.Guid, v.UserId, v.UserName, v.DisplayName, v.Email, v.Status,
                v.AgentUserId ?? "", v.AgentUserName ?? "", v.Department, v.IPAddress, v.Culture, v.Platform,
                v.Browser, v.Url, v.Referrer, v.Question, v.CustomData ?? "", Ticks(v.BeginTime), Ticks(v.ActiveTime),
                SessionCount(v.UserId).ToString(), Bool(v.IsAnonymous)
            };
        }

        /// <summary>
        /// ChatMessage layout: [0]sender Guid [1]sender UserId [2]sender name [3]Text [4]Html
        /// [5]target UserId [6]target name [7]whisper "1" [8]UTC ticks.
        /// </summary>
        public static string[] MessageArgs(MessageRecord m)
        {
            return new string[] { m.SenderGuid ?? "", m.SenderId ?? "", m.SenderName ?? "", m.Text ?? "", m.Html ?? "", m.TargetId ?? "", m.TargetName ?? "", m.Whisper ? "1" : "", Ticks(m.Time) };
        }

        /// <summary>
        /// SupportFeedback layout: Id, UTC ticks, CustomerId, DisplayName, Name, Email, Title,
        /// Content, Comment, CommentBy.
        /// </summary>
        public static string[] FeedbackArgs(Feedback f)
        {
            return new string[] { f.Id.ToString(), Ticks(f.Time), f.CustomerId ?? "", f.DisplayName ?? "", f.Name ?? "", f.Email ?? "", f.Title ?? "", f.Content ?? "", f.Comment ?? "", f.CommentBy ?? "" };
        }

        /// <summary>
        /// SupportSession layout: Id, begin UTC ticks, DepartmentId, AgentUserId, CustomerId,
        /// DisplayName, active UTC ticks, Email, IP, Culture, Platform, Browser, rating, data XML.
        /// </summary>
        public static string[] SessionArgs(SessionRecord s)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("session");
            root.SetAttribute("id", s.Id.ToString());
            root.SetAttribute("customerid", s.CustomerId ?? "");
            root.SetAttribute("department", s.Department ?? "");
            root.SetAttribute("agent", s.AgentUserId ?? "");
            root.SetAttribute("question", s.Question ?? "");
            root.SetAttribute("url", s.Url ?? "");
            root.SetAttribute("referrer", s.Referrer ?? "");
            root.SetAttribute("messages", s.Messages.Count.ToString());
            doc.AppendChild(root);
            return new string[]
            {
                s.Id.ToString(), Ticks(s.BeginTime), s.DepartmentId.ToString(), s.AgentUserId ?? "", s.CustomerId ?? "",
                s.DisplayName ?? "", Ticks(s.ActiveTime), s.Email ?? "", s.IPAddress ?? "", s.Culture ?? "",
                s.Platform ?? "", s.Browser ?? "", s.Rating ?? "", doc.OuterXml
            };
        }

        /// <summary>
        /// &lt;departments&gt;&lt;department id name&gt;&lt;user userid displayname/&gt;...&lt;/department&gt;...&lt;/departments&gt;
        /// </summary>
        public string DepartmentXml()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("departments");
            doc.AppendChild(root);
            foreach (Department d in Departments)
            {
                XmlElement de = doc.CreateElement("department");
                de.SetAttribute("id", d.Id.ToString());
                de.SetAttribute("name", d.Name);
                root.AppendChild(de);
                foreach (string userId in d.Members)
                {
                    Account a = FindAccount(userId);
                    XmlElement ue = doc.CreateElement("user");
                    ue.SetAttribute("userid", a != null ? a.UserId : userId);
                    ue.SetAttribute("displayname", a != null ? a.DisplayName : userId);
                    de.AppendChild(ue);
                }
            }
            return doc.OuterXml;
        }

        /// <summary>
        /// The notes of one customer, as the CustomerData data set reads them:
        /// &lt;CustomerData&gt;&lt;Note&gt;&lt;NoteId/&gt;&lt;UserId/&gt;&lt;NoteText/&gt;&lt;AgentUserId/&gt;&lt;AgentName/&gt;&lt;NoteTime/&gt;&lt;/Note&gt;...&lt;/CustomerData&gt;
        /// </summary>
        public string NotesXml(string userId)
        {
            StringBuilder sb = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.OmitXmlDeclaration = true;
            using (XmlWriter w = XmlWriter.Create(new StringWriter(sb), settings))
            {
                w.WriteStartElement("CustomerData");
                foreach (Note n in Notes)
                {
                    if (!string.Equals(n.UserId, userId, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    w.WriteStartElement("Note");
                    w.WriteElementString("NoteId", n.Id.ToString());
                    w.WriteElementString("UserId", n.UserId);
                    w.WriteElementString("NoteText", n.Text);
                    w.WriteElementString("AgentUserId", n.AgentUserId);
                    w.WriteElementString("AgentName", n.AgentName);
                    w.WriteElementString("NoteTime", XmlConvert.ToString(n.Time, XmlDateTimeSerializationMode.Local));
                    w.WriteEndElement();
                }
                w.WriteEndElement();
            }
            return sb.ToString();
        }

        #endregion
    }
}
