namespace CydaVia {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://webservice.example/", ConfigurationName="CydaVia.BriveriaServiceSoap")]
    public interface BriveriaServiceSoap {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservice.example/call", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        callResponse call(callRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservice.example/call", ReplyAction="*")]
        System.Threading.Tasks.Task<callResponse> callAsync(callRequest request);
    }
}
