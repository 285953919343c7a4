namespace DorriNix.ServiceFFFiscal
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Runtime.Serialization.DataContractAttribute(Name="docFiscalReferenciado", Namespace="http://schemas.datacontract.org/2004/07/Services.ObjComprobante.v1_0")]
    public class docFiscalReferenciado : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string fechaEmisionDocFiscalReferenciadoField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string cufeFEReferenciadaField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string nroFacturaPapelField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string nroFacturaImpFiscalField;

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
        public string fechaEmisionDocFiscalReferenciado {
            get {
                return this.fechaEmisionDocFiscalReferenciadoField;
            }
            set {
                if ((object.ReferenceEquals(this.fechaEmisionDocFiscalReferenciadoField, value) != true)) {
                    this.fechaEmisionDocFiscalReferenciadoField = value;
                    this.RaisePropertyChanged("fechaEmisionDocFiscalReferenciado");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=1)]
        public string cufeFEReferenciada {
            get {
                return this.cufeFEReferenciadaField;
            }
            set {
                if ((object.ReferenceEquals(this.cufeFEReferenciadaField, value) != true)) {
                    this.cufeFEReferenciadaField = value;
                    this.RaisePropertyChanged("cufeFEReferenciada");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public string nroFacturaPapel {
            get {
                return this.nroFacturaPapelField;
            }
            set {
                if ((object.ReferenceEquals(this.nroFacturaPapelField, value) != true)) {
                    this.nroFacturaPapelField = value;
                    this.RaisePropertyChanged("nroFacturaPapel");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=3)]
        public string nroFacturaImpFiscal {
            get {
                return this.nroFacturaImpFiscalField;
            }
            set {
                if ((object.ReferenceEquals(this.nroFacturaImpFiscalField, value) != true)) {
                    this.nroFacturaImpFiscalField = value;
                    this.RaisePropertyChanged("nroFacturaImpFiscal");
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
