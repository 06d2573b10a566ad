using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace EWSBraveLor.ch.caldavan.service360.searchplus {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="SearchPlusServiceBinding", Namespace="http://searchplus.caldavan.ch")]
    public partial class SearchPlus : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public SearchPlus() {
            this.Url = System.Configuration.ConfigurationManager.AppSettings["SearchPlusUrl"];
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://searchplus.caldavan.ch", ResponseNamespace="http://searchplus.caldavan.ch", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string SearchAustria(string inputXml) {
            object[] results = this.Invoke("SearchAustria", new object[] {
                        inputXml});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://searchplus.caldavan.ch", ResponseNamespace="http://searchplus.caldavan.ch", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string SearchFrance(string inputXml) {
            object[] results = this.Invoke("SearchFrance", new object[] {
                        inputXml});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://searchplus.caldavan.ch", ResponseNamespace="http://searchplus.caldavan.ch", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string SearchGermany(string inputXml) {
            object[] results = this.Invoke("SearchGermany", new object[] {
                        inputXml});
            return ((string)(results[0]));
        }
    }
}
