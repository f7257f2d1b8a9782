namespace BralaNex.Diagnostics.Quest {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void ReportExceptionCompletedEventHandler(object sender, ReportExceptionCompletedEventArgs e);
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void ReportExceptionExCompletedEventHandler(object sender, ReportExceptionExCompletedEventArgs e);
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void SubmitCustomerInformationCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
}
