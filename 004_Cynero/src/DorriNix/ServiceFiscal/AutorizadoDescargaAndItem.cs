namespace DorriNix.ServiceFiscal {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Runtime.Serialization.DataContractAttribute(Name="AutorizadoDescargaFEyEventos", Namespace="http://schemas.datacontract.org/2004/07/Services.ObjComprobante.v1_0")]
    public partial class AutorizadoDescargaFEyEventos : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string tipoContribuyenteField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string rucReceptorField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string digitoVerifRucReceptorField;
        
        /// <remarks/>
        [System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        /// <remarks/>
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
        
        /// <remarks/>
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
        
        /// <remarks/>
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

        /// <remarks/>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <remarks/>
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Item", Namespace="http://schemas.datacontract.org/2004/07/Services.ObjComprobante.v1_0")]
    public partial class Item : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string descripcionField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string codigoField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string unidadMedidaField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string cantidadField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string fechaFabricacionField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string fechaCaducidadField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string codigoCPBSAbrevField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string codigoCPBSField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string unidadMedidaCPBSField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string infoItemField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string precioUnitarioField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string precioUnitarioDescuentoField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string precioItemField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string precioAcarreoField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string precioSeguroField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string valorTotalField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string codigoGTINField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string cantGTINComField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string codigoGTINInvField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string cantGTINComInvField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string tasaITBMSField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string valorITBMSField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string tasaISCField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string valorISCField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private listaItemOTI listaItemOTIField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private vehiculo vehiculoField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private medicina medicinaField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private pedidoComercialItem pedidoComercialItemField;
        
        /// <remarks/>
        [System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string descripcion {
            get {
                return this.descripcionField;
            }
            set {
                if ((object.ReferenceEquals(this.descripcionField, value) != true)) {
                    this.descripcionField = value;
                    this.RaisePropertyChanged("descripcion");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(Order=1)]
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
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public string unidadMedida {
            get {
                return this.unidadMedidaField;
            }
            set {
                if ((object.ReferenceEquals(this.unidadMedidaField, value) != true)) {
                    this.unidadMedidaField = value;
                    this.RaisePropertyChanged("unidadMedida");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(Order=3)]
        public string cantidad {
            get {
                return this.cantidadField;
            }
            set {
                if ((object.ReferenceEquals(this.cantidadField, value) != true)) {
                    this.cantidadField = value;
                    this.RaisePropertyChanged("cantidad");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(Order=4)]
        public string fechaFabricacion {
            get {
                return this.fechaFabricacionField;
            }
            set {
                if ((object.ReferenceEquals(this.fechaFabricacionField, value) != true)) {
                    this.fechaFabricacionField = value;
                    this.RaisePropertyChanged("fechaFabricacion");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(Order=5)]
        public string fechaCaducidad {
            get {
                return this.fechaCaducidadField;
            }
            set {
                if ((object.ReferenceEquals(this.fechaCaducidadField, value) != true)) {
                    this.fechaCaducidadField = value;
                    this.RaisePropertyChanged("fechaCaducidad");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(Order=6)]
        public string codigoCPBSAbrev {
            get {
                return this.codigoCPBSAbrevField;
            }
            set {
                if ((object.ReferenceEquals(this.codigoCPBSAbrevField, value) != true)) {
                    this.codigoCPBSAbrevField = value;
                    this.RaisePropertyChanged("codigoCPBSAbrev");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(Order=7)]
        public string codigoCPBS {
            get {
                return this.codigoCPBSField;
            }
            set {
                if ((object.ReferenceEquals(this.codigoCPBSField, value) != true)) {
                    this.codigoCPBSField = value;
                    this.RaisePropertyChanged("codigoCPBS");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(Order=8)]
        public string unidadMedidaCPBS {
            get {
                return this.unidadMedidaCPBSField;
            }
            set {
                if ((object.ReferenceEquals(this.unidadMedidaCPBSField, value) != true)) {
                    this.unidadMedidaCPBSField = value;
                    this.RaisePropertyChanged("unidadMedidaCPBS");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(Order=9)]
        public string infoItem {
            get {
                return this.infoItemField;
            }
            set {
                if ((object.ReferenceEquals(this.infoItemField, value) != true)) {
                    this.infoItemField = value;
                    this.RaisePropertyChanged("infoItem");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(Order=10)]
        public string precioUnitario {
            get {
                return this.precioUnitarioField;
            }
            set {
                if ((object.ReferenceEquals(this.precioUnitarioField, value) != true)) {
                    this.precioUnitarioField = value;
                    this.RaisePropertyChanged("precioUnitario");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(Order=11)]
        public string precioUnitarioDescuento {
            get {
                return this.precioUnitarioDescuentoField;
            }
            set {
                if ((object.ReferenceEquals(this.precioUnitarioDescuentoField, value) != true)) {
                    this.precioUnitarioDescuentoField = value;
                    this.RaisePropertyChanged("precioUnitarioDescuento");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(Order=12)]
        public string precioItem {
            get {
                return this.precioItemField;
            }
            set {
                if ((object.ReferenceEquals(this.precioItemField, value) != true)) {
                    this.precioItemField = value;
                    this.RaisePropertyChanged("precioItem");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(Order=13)]
        public string precioAcarreo {
            get {
                return this.precioAcarreoField;
            }
            set {
                if ((object.ReferenceEquals(this.precioAcarreoField, value) != true)) {
                    this.precioAcarreoField = value;
                    this.RaisePropertyChanged("precioAcarreo");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(Order=14)]
        public string precioSeguro {
            get {
                return this.precioSeguroField;
            }
            set {
                if ((object.ReferenceEquals(this.precioSeguroField, value) != true)) {
                    this.precioSeguroField = value;
                    this.RaisePropertyChanged("precioSeguro");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(Order=15)]
        public string valorTotal {
            get {
                return this.valorTotalField;
            }
            set {
                if ((object.ReferenceEquals(this.valorTotalField, value) != true)) {
                    this.valorTotalField = value;
                    this.RaisePropertyChanged("valorTotal");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(Order=16)]
        public string codigoGTIN {
            get {
                return this.codigoGTINField;
            }
            set {
                if ((object.ReferenceEquals(this.codigoGTINField, value) != true)) {
                    this.codigoGTINField = value;
                    this.RaisePropertyChanged("codigoGTIN");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(Order=17)]
        public string cantGTINCom {
            get {
                return this.cantGTINComField;
            }
            set {
                if ((object.ReferenceEquals(this.cantGTINComField, value) != true)) {
                    this.cantGTINComField = value;
                    this.RaisePropertyChanged("cantGTINCom");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(Order=18)]
        public string codigoGTINInv {
            get {
                return this.codigoGTINInvField;
            }
            set {
                if ((object.ReferenceEquals(this.codigoGTINInvField, value) != true)) {
                    this.codigoGTINInvField = value;
                    this.RaisePropertyChanged("codigoGTINInv");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(Order=19)]
        public string cantGTINComInv {
            get {
                return this.cantGTINComInvField;
            }
            set {
                if ((object.ReferenceEquals(this.cantGTINComInvField, value) != true)) {
                    this.cantGTINComInvField = value;
                    this.RaisePropertyChanged("cantGTINComInv");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(Order=20)]
        public string tasaITBMS {
            get {
                return this.tasaITBMSField;
            }
            set {
                if ((object.ReferenceEquals(this.tasaITBMSField, value) != true)) {
                    this.tasaITBMSField = value;
                    this.RaisePropertyChanged("tasaITBMS");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(Order=21)]
        public string valorITBMS {
            get {
                return this.valorITBMSField;
            }
            set {
                if ((object.ReferenceEquals(this.valorITBMSField, value) != true)) {
                    this.valorITBMSField = value;
                    this.RaisePropertyChanged("valorITBMS");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(Order=22)]
        public string tasaISC {
            get {
                return this.tasaISCField;
            }
            set {
                if ((object.ReferenceEquals(this.tasaISCField, value) != true)) {
                    this.tasaISCField = value;
                    this.RaisePropertyChanged("tasaISC");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(Order=23)]
        public string valorISC {
            get {
                return this.valorISCField;
            }
            set {
                if ((object.ReferenceEquals(this.valorISCField, value) != true)) {
                    this.valorISCField = value;
                    this.RaisePropertyChanged("valorISC");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(Order=24)]
        public listaItemOTI listaItemOTI {
            get {
                return this.listaItemOTIField;
            }
            set {
                if ((object.ReferenceEquals(this.listaItemOTIField, value) != true)) {
                    this.listaItemOTIField = value;
                    this.RaisePropertyChanged("listaItemOTI");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(Order=25)]
        public vehiculo vehiculo {
            get {
                return this.vehiculoField;
            }
            set {
                if ((object.ReferenceEquals(this.vehiculoField, value) != true)) {
                    this.vehiculoField = value;
                    this.RaisePropertyChanged("vehiculo");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(Order=26)]
        public medicina medicina {
            get {
                return this.medicinaField;
            }
            set {
                if ((object.ReferenceEquals(this.medicinaField, value) != true)) {
                    this.medicinaField = value;
                    this.RaisePropertyChanged("medicina");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(Order=27)]
        public pedidoComercialItem pedidoComercialItem {
            get {
                return this.pedidoComercialItemField;
            }
            set {
                if ((object.ReferenceEquals(this.pedidoComercialItemField, value) != true)) {
                    this.pedidoComercialItemField = value;
                    this.RaisePropertyChanged("pedidoComercialItem");
                }
            }
        }
        
        /// <remarks/>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        /// <remarks/>
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
