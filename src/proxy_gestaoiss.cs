// The municipal web service's SOAP 1.2 client, as a web reference makes it, with the one operation
// that plugin_gestaoiss calls.
namespace proxy_gestaoiss {
    using System.Web.Services;
    using System.Web.Services.Description;
    using System.Web.Services.Protocols;
    using System.Xml.Schema;
    using System.Xml.Serialization;

    [WebServiceBinding(Name = "NfseWSServiceSoapBinding", Namespace = "http://nfse.abrasf.org.br")]
    public class NfseWSService : SoapHttpClientProtocol {

        /// <summary>
        /// The constructor sets only the SOAP version and no Url, so the caller assigns Url before
        /// the first call.
        /// </summary>
        public NfseWSService() {
            this.SoapVersion = SoapProtocolVersion.Soap12;
        }

        [SoapDocumentMethod("http://nfse.abrasf.org.br/ConsultarNfsePorFaixa", RequestElementName = "ConsultarNfsePorFaixaRequest", RequestNamespace = "http://nfse.abrasf.org.br", ResponseElementName = "ConsultarNfsePorFaixaResponse", ResponseNamespace = "http://nfse.abrasf.org.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML")]
        public string ConsultarNfsePorFaixa([XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseCabecMsg, [XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseDadosMsg) {
            // Invoke sends both strings as unqualified children of ConsultarNfsePorFaixaRequest
            // and returns outputXML as results[0]. The ABRASF XML travels as escaped text inside
            // these strings, so the caller serializes the request itself and parses the returned
            // string itself.
            object[] results = this.Invoke("ConsultarNfsePorFaixa", new object[] { nfseCabecMsg, nfseDadosMsg });
            return (string)results[0];
        }
    }
}
