// The account service's WCF client (the project's own proxy), written from the contract in
// BriveriaServiceSoap.cs and the calls BriveriaAccountHelper makes: call(AuthHeader, code, data)
// answers a WSResult with ResultCode and ReturnData. The service itself is not part of the project.
namespace CydaVia {
    using System;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.Threading.Tasks;
    using System.Xml.Serialization;

    /// <summary>
    /// The app id and key sent in the SOAP header of every call.
    /// </summary>
    [XmlType(Namespace="http://www.briveria.com/")]
    public partial class AuthHeader {
        [XmlElement(Order=0)]
        public string AppID { get; set; }

        [XmlElement(Order=1)]
        public string AppKey { get; set; }
    }

    /// <summary>
    /// The service's answer: ResultCode 0 is success, ReturnData holds the reply (XML text).
    /// </summary>
    [XmlType(Namespace="http://www.briveria.com/")]
    public partial class WSResult {
        [XmlElement(Order=0)]
        public int ResultCode { get; set; }

        [XmlElement(Order=1)]
        public string ReturnData { get; set; }
    }

    [MessageContract(WrapperName="call", WrapperNamespace="http://www.briveria.com/", IsWrapped=true)]
    public partial class callRequest {
        [MessageHeader(Namespace="http://www.briveria.com/")]
        public AuthHeader AuthHeader;

        [MessageBodyMember(Namespace="http://www.briveria.com/", Order=0)]
        public string code;

        [MessageBodyMember(Namespace="http://www.briveria.com/", Order=1)]
        public string data;

        public callRequest() {
        }

        public callRequest(AuthHeader AuthHeader, string code, string data) {
            this.AuthHeader = AuthHeader;
            this.code = code;
            this.data = data;
        }
    }

    [MessageContract(WrapperName="callResponse", WrapperNamespace="http://www.briveria.com/", IsWrapped=true)]
    public partial class callResponse {
        [MessageBodyMember(Namespace="http://www.briveria.com/", Order=0)]
        public WSResult callResult;

        public callResponse() {
        }

        public callResponse(WSResult callResult) {
            this.callResult = callResult;
        }
    }

    public partial class BriveriaServiceSoapClient : ClientBase<BriveriaServiceSoap>, BriveriaServiceSoap {
        // Placeholder address: the real service address is not known.
        private const string ServiceAddress = "https://account.displaywidget.example/BriveriaService.asmx";

        public enum EndpointConfiguration {
            BriveriaServiceSoap,
            BriveriaServiceSoap12,
        }

        public BriveriaServiceSoapClient(EndpointConfiguration endpointConfiguration) :
                this(endpointConfiguration, ServiceAddress) {
        }

        public BriveriaServiceSoapClient(EndpointConfiguration endpointConfiguration, string remoteAddress) :
                base(GetBindingForEndpoint(endpointConfiguration, new Uri(remoteAddress)), new EndpointAddress(remoteAddress)) {
        }

        callResponse BriveriaServiceSoap.call(callRequest request) {
            return Channel.call(request);
        }

        public WSResult call(AuthHeader AuthHeader, string code, string data) {
            return ((BriveriaServiceSoap)this).call(new callRequest(AuthHeader, code, data)).callResult;
        }

        Task<callResponse> BriveriaServiceSoap.callAsync(callRequest request) {
            return Channel.callAsync(request);
        }

        /// <summary>
        /// SOAP 1.1 or 1.2 text, over HTTPS or HTTP as the address says.
        /// </summary>
        private static Binding GetBindingForEndpoint(EndpointConfiguration endpointConfiguration, Uri address) {
            MessageVersion version = endpointConfiguration == EndpointConfiguration.BriveriaServiceSoap12
                ? MessageVersion.Soap12 : MessageVersion.Soap11;
            HttpTransportBindingElement transport = address.Scheme == Uri.UriSchemeHttps
                ? new HttpsTransportBindingElement() : new HttpTransportBindingElement();
            transport.MaxReceivedMessageSize = int.MaxValue;
            return new CustomBinding(new TextMessageEncodingBindingElement(version, System.Text.Encoding.UTF8), transport);
        }
    }
}
