// Stand-in for the support site's server: the HTTP host. It serves, on http://127.0.0.1:<port>/,
// any POST ending in Services/SupportService.asmx (SOAP login), any POST ending in
// Services/JsonChat.asmx (the chat protocol), and the visitors' side as plain GETs:
//   /visitor/join?name=&email=&question=&department=[&url=&referrer=&id=]  -> the visitor id
//   /visitor/ask?id=[&question=]   /visitor/say?id=&text=   /visitor/type?id=
//   /visitor/rate?id=&grade=   /visitor/leave?id=   /visitor/read?id=   /visitor/list
//   /visitor/feedback?name=&email=&title=&content=[&id=]
//   /ip_query2.php?ip= (where an address is, from iplocations.xml)
//   /outbox (the mails agents sent)   /files/<n> (files agents sent)   .../emot/<name> (emoticons)
//   / (the site's home page)
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;

namespace LiveSupport.ChatServer
{
    public static class Program
    {
        private static Store s_store;
        private static Soap s_soap;
        private static ChatService s_chat;

        public static int Main(string[] args)
        {
            int port = 8080;
            if (args.Length > 0 && !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: ChatServer.exe [port]");
                return 2;
            }
            string prefix = "http://127.0.0.1:" + port + "/";

            s_store = new Store();
            s_store.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "accounts.xml"));
            s_store.LoadLocations(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "iplocations.xml"));
            s_soap = new Soap(s_store);
            s_chat = new ChatService(s_store, prefix);

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Timer reaper = new Timer(delegate { s_chat.Reap(); }, null, 15000, 15000);
            Console.WriteLine("ChatServer listening on " + prefix);
            while (listener.IsListening)
            {
                HttpListenerContext context = listener.GetContext();
                ThreadPool.QueueUserWorkItem(delegate { Serve(context); });
            }
            GC.KeepAlive(reaper);
            return 0;
        }

        private static void Serve(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            HttpListenerResponse response = context.Response;
            try
            {
                string path = request.Url.AbsolutePath;
                if (request.HttpMethod == "POST" && path.EndsWith("Services/SupportService.asmx", StringComparison.OrdinalIgnoreCase))
                {
                    string newSession;
                    int status;
                    string xml = s_soap.Handle(ReadBody(request), GetCookie(request, Soap.SessionCookie), out newSession, out status);
                    if (newSession != null)
                    {
                        response.AppendHeader("Set-Cookie", Soap.SessionCookie + "=" + newSession + "; path=/; HttpOnly");
                    }
                    Write(response, status, "text/xml; charset=utf-8", xml);
                }
                else if (request.HttpMethod == "POST" && path.EndsWith("Services/JsonChat.asmx", StringComparison.OrdinalIgnoreCase))
                {
                    string json = s_chat.Handle(ReadBody(request), GetCookie(request, Soap.SessionCookie));
                    Write(response, 200, "application/json; charset=utf-8", json);
                }
                else if (request.HttpMethod == "GET")
                {
                    ServeGet(path, request, response);
                }
                else
                {
                    Write(response, 404, "text/plain; charset=utf-8", "not found\n");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("error: " + request.Url + ": " + ex);
                try
                {
                    Write(response, 500, "text/plain; charset=utf-8", ex.Message + "\n");
                }
                catch
                {
                }
            }
        }

        private static void ServeGet(string path, HttpListenerRequest request, HttpListenerResponse response)
        {
            NameValueCollection q = HttpUtility.ParseQueryString(request.Url.Query, Encoding.UTF8);
            string text;
            switch (path.TrimEnd('/').ToLowerInvariant())
            {
                case "":
                    // The site's home page, e.g. for the home URL an agent sets in the options.
                    Write(response, 200, "text/html; charset=utf-8", "<html><body>home</body></html>\n");
                    return;
                case "/visitor/join":
                    text = s_chat.VisitorJoin(q, request.RemoteEndPoint.Address.ToString(), request.UserAgent);
                    break;
                case "/visitor/ask":
                    text = s_chat.VisitorAsk(q["id"], q["question"]);
                    break;
                case "/visitor/say":
                    text = s_chat.VisitorSay(q["id"], q["text"]);
                    break;
                case "/visitor/type":
                    text = s_chat.VisitorType(q["id"]);
                    break;
                case "/visitor/rate":
                    text = s_chat.VisitorRate(q["id"], q["grade"]);
                    break;
                case "/visitor/leave":
                    text = s_chat.VisitorLeave(q["id"]);
                    break;
                case "/visitor/feedback":
                    text = s_chat.VisitorFeedback(q);
                    break;
                case "/visitor/read":
                    Write(response, 200, "text/plain; charset=utf-8", s_chat.VisitorRead(q["id"]));
                    return;
                case "/visitor/list":
                    Write(response, 200, "text/plain; charset=utf-8", s_chat.VisitorList());
                    return;
                case "/ip_query2.php":
                    Write(response, 200, "text/xml; charset=utf-8", s_store.Locate(q["ip"]));
                    return;
                case "/outbox":
                    Write(response, 200, "text/plain; charset=utf-8", s_chat.OutboxText());
                    return;
                default:
                    {
                        if (path.IndexOf("/emot/", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            // The site's emoticon pictures (<weburl>uploadfile/emot/<name>, shown in
                            // messages as emot/<name>): missing art, one blank picture for every name.
                            response.StatusCode = 200;
                            response.ContentType = "image/png";
                            response.ContentLength64 = Emoticon.Length;
                            response.OutputStream.Write(Emoticon, 0, Emoticon.Length);
                            response.OutputStream.Close();
                            return;
                        }
                        int id;
                        UploadedFile file = null;
                        if (path.StartsWith("/files/", StringComparison.OrdinalIgnoreCase) && int.TryParse(path.Substring(7), out id))
                        {
                            file = s_chat.GetFile(id);
                        }
                        if (file == null)
                        {
                            Write(response, 404, "text/plain; charset=utf-8", "not found\n");
                            return;
                        }
                        response.StatusCode = 200;
                        response.ContentType = "application/octet-stream";
                        response.AppendHeader("Content-Disposition", "attachment; filename=\"" + file.Name + "\"");
                        response.ContentLength64 = file.Data.Length;
                        response.OutputStream.Write(file.Data, 0, file.Data.Length);
                        response.OutputStream.Close();
                        return;
                    }
            }
            Write(response, text.StartsWith("error") ? 404 : 200, "text/plain; charset=utf-8", text + "\n");
        }

        private static readonly byte[] Emoticon = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAABQAAAAUCAYAAACNiR0NAAAAFUlEQVR42mNgGAWjYBSMglEwCqgDAAZUAAEyx8IOAAAAAElFTkSuQmCC");

        private static string ReadBody(HttpListenerRequest request)
        {
            using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        private static string GetCookie(HttpListenerRequest request, string name)
        {
            string header = request.Headers["Cookie"];
            if (string.IsNullOrEmpty(header))
            {
                return null;
            }
            foreach (string part in header.Split(';', ','))
            {
                int eq = part.IndexOf('=');
                if (eq > 0 && part.Substring(0, eq).Trim() == name)
                {
                    return part.Substring(eq + 1).Trim();
                }
            }
            return null;
        }

        private static void Write(HttpListenerResponse response, int status, string contentType, string text)
        {
            byte[] data = Encoding.UTF8.GetBytes(text);
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = data.Length;
            response.OutputStream.Write(data, 0, data.Length);
            response.OutputStream.Close();
        }
    }
}
