/*
 * Client proxy for a SOAP 1.1 service that uses document/literal, wrapped calls. Each public
 * method sends one operation through SoapHttpClientProtocol.Invoke, passing the operation name and
 * an argument array, then casts the first element of the returned array to the method's return
 * type. The empty constructor sets no Url, so a caller has to set one before the first call.
 */
namespace LiveSupport.ZalroRioService {
    using System.Diagnostics;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    
    
    /// <summary>
    /// SOAP 1.1 proxy of the site's SupportService.asmx (agent login and server time).
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="SupportServiceSoap", Namespace="http://tempuri.org/")]
    public partial class SupportService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public SupportService() {
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SupportInit", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SupportInit() {
            // The reply is discarded. A SOAP fault from the server surfaces as a SoapException
            // thrown by Invoke.
            this.Invoke("SupportInit", new object[0]);
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SupportIsLogon", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool SupportIsLogon() {
            // Invoke returns the response's values in order, so the operation's return element is
            // results[0].
            object[] results = this.Invoke("SupportIsLogon", new object[0]);
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SupportLogin", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int SupportLogin(string userName, string password) {
            // Invoke maps the array to the method's parameters by position, so this order has to
            // stay userName, then password.
            object[] results = this.Invoke("SupportLogin", new object[] {
                        userName,
                        password});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetServerTime", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.DateTime GetServerTime() {
            // The server's time comes back as the XML dateTime it sent, deserialized into a
            // DateTime.
            object[] results = this.Invoke("GetServerTime", new object[0]);
            return ((System.DateTime)(results[0]));
        }
    }
}
