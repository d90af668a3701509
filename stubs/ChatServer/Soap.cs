// Stand-in for the support site's server: Services/SupportService.asmx, SOAP 1.1 document/literal
// wrapped in the namespace http://tempuri.org/, as the program's SupportService proxy sends it.
using System;
using System.Xml;

namespace LiveSupport.ChatServer
{
    public class Soap
    {
        public const string Namespace = "http://tempuri.org/";
        private const string EnvelopeNamespace = "http://schemas.xmlsoap.org/soap/envelope/";
        public const string SessionCookie = "ASP.NET_SessionId";

        private readonly Store m_store;

        public Soap(Store store)
        {
            m_store = store;
        }

        /// <summary>
        /// Handles one SOAP request. Returns the response envelope; sets newSession when a login
        /// succeeded (the caller sends it as a cookie) and status 500 for a fault.
        /// </summary>
        public string Handle(string body, string session, out string newSession, out int status)
        {
            newSession = null;
            status = 200;
            string method;
            XmlElement call;
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(body);
                XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
                ns.AddNamespace("soap", EnvelopeNamespace);
                // The method is taken from the first element inside soap:Body, and the SOAPAction
                // HTTP header is never read here, whereas an ASP.NET .asmx service by default
                // chooses the method from SOAPAction.
                call = (XmlElement)doc.SelectSingleNode("/soap:Envelope/soap:Body/*", ns);
                method = call.LocalName;
            }
            catch (Exception ex)
            {
                status = 500;
                return Fault("soap:Client", "Bad request: " + ex.Message);
            }

            lock (m_store)
            {
                Account account = null;
                if (session != null)
                {
                    m_store.SoapSessions.TryGetValue(session, out account);
                }
                switch (method)
                {
                    case "SupportLogin":
                        {
                            int code = Login(Param(call, "userName"), Param(call, "password"), out newSession);
                            return Response(method, code.ToString());
                        }
                    case "SupportIsLogon":
                        return Response(method, account != null ? "true" : "false");
                    case "SupportInit":
                        return Response(method, null);
                    case "GetServerTime":
                        return Response(method, XmlConvert.ToString(DateTime.Now, XmlDateTimeSerializationMode.RoundtripKind));
                    default:
                        status = 500;
                        return Fault("soap:Client", "Unknown method " + method);
                }
            }
        }

        /// <summary>
        /// 0 ok, 2 unknown user, 3 wrong password, 4 not an agent, 5 agent disabled.
        /// </summary>
        private int Login(string userName, string password, out string newSession)
        {
            newSession = null;
            Account a = m_store.FindAccount(userName);
            if (a == null)
            {
                return 2;
            }
            if (a.Password != password)
            {
                return 3;
            }
            if (!a.IsAgent)
            {
                return 4;
            }
            if (a.Disabled)
            {
                return 5;
            }
            // The session id is a Guid written as 32 hex digits and kept only in SoapSessions,
            // whereas ASP.NET session state issues 24-character ids for its ASP.NET_SessionId
            // cookie.
            newSession = Guid.NewGuid().ToString("N");
            m_store.SoapSessions[newSession] = a;
            Console.WriteLine("SOAP login: " + a.UserId);
            return 0;
        }

        private static string Param(XmlElement call, string name)
        {
            foreach (XmlNode node in call.ChildNodes)
            {
                if (node.NodeType == XmlNodeType.Element && node.LocalName == name)
                {
                    return node.InnerText;
                }
            }
            return null;
        }

        private static string Response(string method, string result)
        {
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
            XmlElement env = doc.CreateElement("soap", "Envelope", EnvelopeNamespace);
            env.SetAttribute("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
            env.SetAttribute("xmlns:xsd", "http://www.w3.org/2001/XMLSchema");
            doc.AppendChild(env);
            XmlElement body = doc.CreateElement("soap", "Body", EnvelopeNamespace);
            env.AppendChild(body);
            XmlElement response = doc.CreateElement(method + "Response", Namespace);
            body.AppendChild(response);
            if (result != null)
            {
                XmlElement value = doc.CreateElement(method + "Result", Namespace);
                value.InnerText = result;
                response.AppendChild(value);
            }
            return doc.OuterXml;
        }

        private static string Fault(string code, string text)
        {
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
            XmlElement env = doc.CreateElement("soap", "Envelope", EnvelopeNamespace);
            doc.AppendChild(env);
            XmlElement body = doc.CreateElement("soap", "Body", EnvelopeNamespace);
            env.AppendChild(body);
            XmlElement fault = doc.CreateElement("soap", "Fault", EnvelopeNamespace);
            body.AppendChild(fault);
            XmlElement faultcode = doc.CreateElement("faultcode");
            faultcode.InnerText = code;
            fault.AppendChild(faultcode);
            XmlElement faultstring = doc.CreateElement("faultstring");
            faultstring.InnerText = text;
            fault.AppendChild(faultstring);
            return doc.OuterXml;
        }
    }
}
