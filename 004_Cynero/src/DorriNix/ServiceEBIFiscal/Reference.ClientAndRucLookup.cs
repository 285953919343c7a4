namespace DorriNix.ServiceEBIFiscal {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="AnulacionDocumentoResponse", Namespace="http://schemas.datacontract.org/2004/07/Services.Response")]
    [System.SerializableAttribute()]
    public class AnulacionDocumentoResponse : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string codigoField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string resultadoField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string mensajeField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string codigo {
            get {
                return this.codigoField;
            }
            set {
                if ((object.ReferenceEquals(this.codigoField, value) != true)) {
                    this.codigoField = value;
                    this.RaisePropertyChanged("codigo");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string resultado {
            get {
                return this.resultadoField;
            }
            set {
                if ((object.ReferenceEquals(this.resultadoField, value) != true)) {
                    this.resultadoField = value;
                    this.RaisePropertyChanged("resultado");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public string mensaje {
            get {
                return this.mensajeField;
            }
            set {
                if ((object.ReferenceEquals(this.mensajeField, value) != true)) {
                    this.mensajeField = value;
                    this.RaisePropertyChanged("mensaje");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="consultarRucDVRequest", Namespace="http://schemas.datacontract.org/2004/07/Services.ApiRest")]
    [System.SerializableAttribute()]
    public class consultarRucDVRequest : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string tokenEmpresaField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string tokenPasswordField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string tipoRucField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string rucField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string tokenEmpresa {
            get {
                return this.tokenEmpresaField;
            }
            set {
                if ((object.ReferenceEquals(this.tokenEmpresaField, value) != true)) {
                    this.tokenEmpresaField = value;
                    this.RaisePropertyChanged("tokenEmpresa");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string tokenPassword {
            get {
                return this.tokenPasswordField;
            }
            set {
                if ((object.ReferenceEquals(this.tokenPasswordField, value) != true)) {
                    this.tokenPasswordField = value;
                    this.RaisePropertyChanged("tokenPassword");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public string tipoRuc {
            get {
                return this.tipoRucField;
            }
            set {
                if ((object.ReferenceEquals(this.tipoRucField, value) != true)) {
                    this.tipoRucField = value;
                    this.RaisePropertyChanged("tipoRuc");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=3)]
        public string ruc {
            get {
                return this.rucField;
            }
            set {
                if ((object.ReferenceEquals(this.rucField, value) != true)) {
                    this.rucField = value;
                    this.RaisePropertyChanged("ruc");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ConsultarRucDVResponse", Namespace="http://schemas.datacontract.org/2004/07/Services.Response")]
    [System.SerializableAttribute()]
    public class ConsultarRucDVResponse : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string codigoField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private infoRuc infoRucField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string mensajeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string resultadoField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string codigo {
            get {
                return this.codigoField;
            }
            set {
                if ((object.ReferenceEquals(this.codigoField, value) != true)) {
                    this.codigoField = value;
                    this.RaisePropertyChanged("codigo");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public infoRuc infoRuc {
            get {
                return this.infoRucField;
            }
            set {
                if ((object.ReferenceEquals(this.infoRucField, value) != true)) {
                    this.infoRucField = value;
                    this.RaisePropertyChanged("infoRuc");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string mensaje {
            get {
                return this.mensajeField;
            }
            set {
                if ((object.ReferenceEquals(this.mensajeField, value) != true)) {
                    this.mensajeField = value;
                    this.RaisePropertyChanged("mensaje");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string resultado {
            get {
                return this.resultadoField;
            }
            set {
                if ((object.ReferenceEquals(this.resultadoField, value) != true)) {
                    this.resultadoField = value;
                    this.RaisePropertyChanged("resultado");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="infoRuc", Namespace="http://schemas.datacontract.org/2004/07/Services.Response")]
    [System.SerializableAttribute()]
    public class infoRuc : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string tipoRucField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string rucField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string dvField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string razonSocialField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string afiliadoFEField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string tipoRuc {
            get {
                return this.tipoRucField;
            }
            set {
                if ((object.ReferenceEquals(this.tipoRucField, value) != true)) {
                    this.tipoRucField = value;
                    this.RaisePropertyChanged("tipoRuc");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=1)]
        public string ruc {
            get {
                return this.rucField;
            }
            set {
                if ((object.ReferenceEquals(this.rucField, value) != true)) {
                    this.rucField = value;
                    this.RaisePropertyChanged("ruc");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public string dv {
            get {
                return this.dvField;
            }
            set {
                if ((object.ReferenceEquals(this.dvField, value) != true)) {
                    this.dvField = value;
                    this.RaisePropertyChanged("dv");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=3)]
        public string razonSocial {
            get {
                return this.razonSocialField;
            }
            set {
                if ((object.ReferenceEquals(this.razonSocialField, value) != true)) {
                    this.razonSocialField = value;
                    this.RaisePropertyChanged("razonSocial");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=4)]
        public string afiliadoFE {
            get {
                return this.afiliadoFEField;
            }
            set {
                if ((object.ReferenceEquals(this.afiliadoFEField, value) != true)) {
                    this.afiliadoFEField = value;
                    this.RaisePropertyChanged("afiliadoFE");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class ServiceClient : System.ServiceModel.ClientBase<DorriNix.ServiceEBIFiscal.IService>, DorriNix.ServiceEBIFiscal.IService {
        
        public ServiceClient() {
        }
        
        public ServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public ServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public DorriNix.ServiceEBIFiscal.EnviarResponse Enviar(string tokenEmpresa, string tokenPassword, DorriNix.ServiceEBIFiscal.DocumentoElectronico documento) {
            return base.Channel.Enviar(tokenEmpresa, tokenPassword, documento);
        }
        
        public DorriNix.ServiceEBIFiscal.FoliosRestantesResponse FoliosRestantes(string tokenEmpresa, string tokenPassword) {
            return base.Channel.FoliosRestantes(tokenEmpresa, tokenPassword);
        }
        
        public DorriNix.ServiceEBIFiscal.DescargaXMLResponse DescargaXML(string tokenEmpresa, string tokenPassword, DorriNix.ServiceEBIFiscal.DatosDocumento datosDocumento) {
            return base.Channel.DescargaXML(tokenEmpresa, tokenPassword, datosDocumento);
        }
        
        public DorriNix.ServiceEBIFiscal.DescargaPDFResponse DescargaPDF(string tokenEmpresa, string tokenPassword, DorriNix.ServiceEBIFiscal.DatosDocumento datosDocumento) {
            return base.Channel.DescargaPDF(tokenEmpresa, tokenPassword, datosDocumento);
        }
        
        public DorriNix.ServiceEBIFiscal.EnvioCorreoResponse EnvioCorreo(string tokenEmpresa, string tokenPassword, DorriNix.ServiceEBIFiscal.DatosDocumento datosDocumento, string correo) {
            return base.Channel.EnvioCorreo(tokenEmpresa, tokenPassword, datosDocumento, correo);
        }
        
        public DorriNix.ServiceEBIFiscal.RastreoCorreoResponse RastreoCorreo(string tokenEmpresa, string tokenPassword, string cufe) {
            return base.Channel.RastreoCorreo(tokenEmpresa, tokenPassword, cufe);
        }
        
        public DorriNix.ServiceEBIFiscal.EstadoDocumentoResponse EstadoDocumento(string tokenEmpresa, string tokenPassword, DorriNix.ServiceEBIFiscal.DatosDocumento datosDocumento) {
            return base.Channel.EstadoDocumento(tokenEmpresa, tokenPassword, datosDocumento);
        }
        
        public DorriNix.ServiceEBIFiscal.AnulacionDocumentoResponse AnulacionDocumento(string tokenEmpresa, string tokenPassword, string motivoAnulacion, DorriNix.ServiceEBIFiscal.DatosDocumento datosDocumento) {
            return base.Channel.AnulacionDocumento(tokenEmpresa, tokenPassword, motivoAnulacion, datosDocumento);
        }
        
        public DorriNix.ServiceEBIFiscal.ConsultarRucDVResponse ConsultarRucDV(DorriNix.ServiceEBIFiscal.consultarRucDVRequest consultarRucDVRequest) {
            return base.Channel.ConsultarRucDV(consultarRucDVRequest);
        }
    }
}
