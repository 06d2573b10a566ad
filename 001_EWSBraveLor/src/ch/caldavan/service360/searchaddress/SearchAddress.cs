using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace EWSBraveLor.ch.caldavan.service360.searchaddress {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="SearchAddressServiceBinding", Namespace="http://searchaddress.caldavan.ch")]
    public partial class SearchAddress : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public SearchAddress() {
            this.Url = System.Configuration.ConfigurationManager.AppSettings["SearchAddressUrl"];
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://searchaddress.caldavan.ch", ResponseNamespace="http://searchaddress.caldavan.ch", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string CallSearchAddress(string inputXml) {
            object[] results = this.Invoke("CallSearchAddress", new object[] {
                        inputXml});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://searchaddress.caldavan.ch", ResponseNamespace="http://searchaddress.caldavan.ch", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string SearchService(string inputXml) {
            object[] results = this.Invoke("SearchService", new object[] {
                        inputXml});
            return ((string)(results[0]));
        }
    }
}
