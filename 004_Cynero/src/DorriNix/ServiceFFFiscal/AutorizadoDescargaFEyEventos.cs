namespace DorriNix.ServiceFFFiscal
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Runtime.Serialization.DataContractAttribute(Name="AutorizadoDescargaFEyEventos", Namespace="http://schemas.datacontract.org/2004/07/Services.ObjComprobante.v1_0")]
    public class AutorizadoDescargaFEyEventos : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string tipoContribuyenteField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string rucReceptorField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string digitoVerifRucReceptorField;

        private System.ComponentModel.PropertyChangedEventHandler propertyChangedHandler;

        [System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string tipoContribuyente {
            get {
                return this.tipoContribuyenteField;
            }
            set {
                if ((object.ReferenceEquals(this.tipoContribuyenteField, value) != true)) {
                    this.tipoContribuyenteField = value;
                    this.RaisePropertyChanged("tipoContribuyente");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=1)]
        public string rucReceptor {
            get {
                return this.rucReceptorField;
            }
            set {
                if ((object.ReferenceEquals(this.rucReceptorField, value) != true)) {
                    this.rucReceptorField = value;
                    this.RaisePropertyChanged("rucReceptor");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public string digitoVerifRucReceptor {
            get {
                return this.digitoVerifRucReceptorField;
            }
            set {
                if ((object.ReferenceEquals(this.digitoVerifRucReceptorField, value) != true)) {
                    this.digitoVerifRucReceptorField = value;
                    this.RaisePropertyChanged("digitoVerifRucReceptor");
                }
            }
        }
    
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this.propertyChangedHandler += value;
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this.propertyChangedHandler -= value;
            }
        }
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.propertyChangedHandler;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
