namespace CydaVia {
    using System.Diagnostics.CodeAnalysis;
    using System.ServiceModel;
    using System;
    using System.Xml.Serialization;
    using System.Xml.Schema;
    using System.Threading.Tasks;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.briveria.com/", ConfigurationName="CydaVia.BriveriaServiceSoap")]
    public interface BriveriaServiceSoap {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.briveria.com/call", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        callResponse call(callRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.briveria.com/call", ReplyAction="*")]
        System.Threading.Tasks.Task<callResponse> callAsync(callRequest request);
    }
}
