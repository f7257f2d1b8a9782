namespace BralaNex.Diagnostics.Quest {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void ReportExceptionCompletedEventHandler(object sender, ReportExceptionCompletedEventArgs e);
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void ReportExceptionExCompletedEventHandler(object sender, ReportExceptionExCompletedEventArgs e);
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void SubmitCustomerInformationCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    
    /// <summary>
    /// Client of the error-report web service (SOAP 1.1, document/literal). Its address is the
    /// ExceptionServiceURL setting of MIREVEX.Config.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ExceptionServiceSoap", Namespace="http://tempuri.org/")]
    public partial class ExceptionService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        public ExceptionService() {
            this.Url = global::MIREVEX.Config.Properties.Settings.Default.ExceptionServiceURL;
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/ReportExceptionEx", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int ReportExceptionEx(string serialNumber, string productVersion, string source, string osVersion, string message, string stackTrace, string innerMessage, string innerStackTrace, string licenseKey) {
            object[] results = this.Invoke("ReportExceptionEx", new object[] {
                        serialNumber,
                        productVersion,
                        source,
                        osVersion,
                        message,
                        stackTrace,
                        innerMessage,
                        innerStackTrace,
                        licenseKey});
            return ((int)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/ReportQuestion", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int ReportQuestion(string serialNumber, string productVersion, string source, string osVersion, string licenseKey, IncidenceType incidenceType) {
            object[] results = this.Invoke("ReportQuestion", new object[] {
                        serialNumber,
                        productVersion,
                        source,
                        osVersion,
                        licenseKey,
                        incidenceType});
            return ((int)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SubmitCustomerInformation", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SubmitCustomerInformation(int incidentID, string comments, string firstName, string lastName, string company, string title, string phone, string email) {
            this.Invoke("SubmitCustomerInformation", new object[] {
                        incidentID,
                        comments,
                        firstName,
                        lastName,
                        company,
                        title,
                        phone,
                        email});
        }
    }
    
    /// <summary>
    /// The kind of incident a report files (the question dialog files questions).
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public enum IncidenceType {
        
        Question,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class ReportExceptionCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        internal ReportExceptionCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class ReportExceptionExCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        internal ReportExceptionExCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
        }
    }
}
