namespace AutoScale.DAL.MESService {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="MESService.PCServiceSoap")]
    public interface PCServiceSoap {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/CreateWorkOrderIssue", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        string CreateWorkOrderIssue(string Corp, string WorkOrderNo);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/CreateFQCPrint", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        string CreateFQCPrint(string Corp, string GroupCode, string CartonBarcode, string Date, string WorkOrderNo, decimal PackingWeight);
    }
}
