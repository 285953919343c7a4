namespace DorriNix.ServiceFFFiscal {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="infoLogistica", Namespace="http://schemas.datacontract.org/2004/07/Services.ObjComprobante.v1_0")]
    public class infoLogistica : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string nroVolumenesField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string pesoCargaField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string unidadPesoTotalField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string licVehiculoCargaField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string razonSocialTransportistaField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string tipoRucTransportistaField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string rucTransportistaField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string digitoVerifRucTransportistaField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string infoLogisticaEmisorField;
        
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
        public string nroVolumenes {
            get {
                return this.nroVolumenesField;
            }
            set {
                if ((object.ReferenceEquals(this.nroVolumenesField, value) != true)) {
                    this.nroVolumenesField = value;
                    this.RaisePropertyChanged("nroVolumenes");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string pesoCarga {
            get {
                return this.pesoCargaField;
            }
            set {
                if ((object.ReferenceEquals(this.pesoCargaField, value) != true)) {
                    this.pesoCargaField = value;
                    this.RaisePropertyChanged("pesoCarga");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string unidadPesoTotal {
            get {
                return this.unidadPesoTotalField;
            }
            set {
                if ((object.ReferenceEquals(this.unidadPesoTotalField, value) != true)) {
                    this.unidadPesoTotalField = value;
                    this.RaisePropertyChanged("unidadPesoTotal");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=3)]
        public string licVehiculoCarga {
            get {
                return this.licVehiculoCargaField;
            }
            set {
                if ((object.ReferenceEquals(this.licVehiculoCargaField, value) != true)) {
                    this.licVehiculoCargaField = value;
                    this.RaisePropertyChanged("licVehiculoCarga");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=4)]
        public string razonSocialTransportista {
            get {
                return this.razonSocialTransportistaField;
            }
            set {
                if ((object.ReferenceEquals(this.razonSocialTransportistaField, value) != true)) {
                    this.razonSocialTransportistaField = value;
                    this.RaisePropertyChanged("razonSocialTransportista");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=5)]
        public string tipoRucTransportista {
            get {
                return this.tipoRucTransportistaField;
            }
            set {
                if ((object.ReferenceEquals(this.tipoRucTransportistaField, value) != true)) {
                    this.tipoRucTransportistaField = value;
                    this.RaisePropertyChanged("tipoRucTransportista");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=6)]
        public string rucTransportista {
            get {
                return this.rucTransportistaField;
            }
            set {
                if ((object.ReferenceEquals(this.rucTransportistaField, value) != true)) {
                    this.rucTransportistaField = value;
                    this.RaisePropertyChanged("rucTransportista");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=7)]
        public string digitoVerifRucTransportista {
            get {
                return this.digitoVerifRucTransportistaField;
            }
            set {
                if ((object.ReferenceEquals(this.digitoVerifRucTransportistaField, value) != true)) {
                    this.digitoVerifRucTransportistaField = value;
                    this.RaisePropertyChanged("digitoVerifRucTransportista");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=8)]
        public string infoLogisticaEmisor {
            get {
                return this.infoLogisticaEmisorField;
            }
            set {
                if ((object.ReferenceEquals(this.infoLogisticaEmisorField, value) != true)) {
                    this.infoLogisticaEmisorField = value;
                    this.RaisePropertyChanged("infoLogisticaEmisor");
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

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="infoEntrega", Namespace="http://schemas.datacontract.org/2004/07/Services.ObjComprobante.v1_0")]
    public class infoEntrega : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string tipoRucEntregaField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string numeroRucEntregaField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string digitoVerifRucEntregaField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string razonSocialEntregaField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string direccionEntregaField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string codigoUbicacionEntregaField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string provinciaEntregaField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string distritoEntregaField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string corregimientoEntregaField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string telefonoEntregaField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string telefonoEntregaAltField;
        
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
        public string tipoRucEntrega {
            get {
                return this.tipoRucEntregaField;
            }
            set {
                if ((object.ReferenceEquals(this.tipoRucEntregaField, value) != true)) {
                    this.tipoRucEntregaField = value;
                    this.RaisePropertyChanged("tipoRucEntrega");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=1)]
        public string numeroRucEntrega {
            get {
                return this.numeroRucEntregaField;
            }
            set {
                if ((object.ReferenceEquals(this.numeroRucEntregaField, value) != true)) {
                    this.numeroRucEntregaField = value;
                    this.RaisePropertyChanged("numeroRucEntrega");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public string digitoVerifRucEntrega {
            get {
                return this.digitoVerifRucEntregaField;
            }
            set {
                if ((object.ReferenceEquals(this.digitoVerifRucEntregaField, value) != true)) {
                    this.digitoVerifRucEntregaField = value;
                    this.RaisePropertyChanged("digitoVerifRucEntrega");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=3)]
        public string razonSocialEntrega {
            get {
                return this.razonSocialEntregaField;
            }
            set {
                if ((object.ReferenceEquals(this.razonSocialEntregaField, value) != true)) {
                    this.razonSocialEntregaField = value;
                    this.RaisePropertyChanged("razonSocialEntrega");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=4)]
        public string direccionEntrega {
            get {
                return this.direccionEntregaField;
            }
            set {
                if ((object.ReferenceEquals(this.direccionEntregaField, value) != true)) {
                    this.direccionEntregaField = value;
                    this.RaisePropertyChanged("direccionEntrega");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=5)]
        public string codigoUbicacionEntrega {
            get {
                return this.codigoUbicacionEntregaField;
            }
            set {
                if ((object.ReferenceEquals(this.codigoUbicacionEntregaField, value) != true)) {
                    this.codigoUbicacionEntregaField = value;
                    this.RaisePropertyChanged("codigoUbicacionEntrega");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=6)]
        public string provinciaEntrega {
            get {
                return this.provinciaEntregaField;
            }
            set {
                if ((object.ReferenceEquals(this.provinciaEntregaField, value) != true)) {
                    this.provinciaEntregaField = value;
                    this.RaisePropertyChanged("provinciaEntrega");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=7)]
        public string distritoEntrega {
            get {
                return this.distritoEntregaField;
            }
            set {
                if ((object.ReferenceEquals(this.distritoEntregaField, value) != true)) {
                    this.distritoEntregaField = value;
                    this.RaisePropertyChanged("distritoEntrega");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=8)]
        public string corregimientoEntrega {
            get {
                return this.corregimientoEntregaField;
            }
            set {
                if ((object.ReferenceEquals(this.corregimientoEntregaField, value) != true)) {
                    this.corregimientoEntregaField = value;
                    this.RaisePropertyChanged("corregimientoEntrega");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=9)]
        public string telefonoEntrega {
            get {
                return this.telefonoEntregaField;
            }
            set {
                if ((object.ReferenceEquals(this.telefonoEntregaField, value) != true)) {
                    this.telefonoEntregaField = value;
                    this.RaisePropertyChanged("telefonoEntrega");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=10)]
        public string telefonoEntregaAlt {
            get {
                return this.telefonoEntregaAltField;
            }
            set {
                if ((object.ReferenceEquals(this.telefonoEntregaAltField, value) != true)) {
                    this.telefonoEntregaAltField = value;
                    this.RaisePropertyChanged("telefonoEntregaAlt");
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

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="usoPosterior", Namespace="http://schemas.datacontract.org/2004/07/Services.ObjComprobante.v1_0")]
    public class usoPosterior : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string cufeField;
        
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
        public string cufe {
            get {
                return this.cufeField;
            }
            set {
                if ((object.ReferenceEquals(this.cufeField, value) != true)) {
                    this.cufeField = value;
                    this.RaisePropertyChanged("cufe");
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

    [System.Runtime.Serialization.CollectionDataContractAttribute(Name="listaItems", Namespace="http://schemas.datacontract.org/2004/07/Services.ObjComprobante.v1_0", ItemName="item")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    public class listaItems : System.Collections.Generic.List<Item> {
    }

    [System.Runtime.Serialization.CollectionDataContractAttribute(Name="listaExtras", Namespace="http://schemas.datacontract.org/2004/07/Services.ObjComprobante.v1_0", ItemName="extra")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    public class listaExtras : System.Collections.Generic.List<Extra> {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="cliente", Namespace="http://schemas.datacontract.org/2004/07/Services.ObjComprobante.v1_0")]
    public class cliente : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string tipoClienteFEField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string tipoContribuyenteField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string numeroRUCField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string digitoVerificadorRUCField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string razonSocialField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string direccionField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string codigoUbicacionField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string provinciaField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string distritoField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string corregimientoField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string tipoIdentificacionField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string nroIdentificacionExtranjeroField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string paisExtranjeroField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string telefono1Field;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string telefono2Field;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string telefono3Field;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string correoElectronico1Field;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string correoElectronico2Field;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string correoElectronico3Field;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string paisField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string paisOtroField;
        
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
        public string tipoClienteFE {
            get {
                return this.tipoClienteFEField;
            }
            set {
                if ((object.ReferenceEquals(this.tipoClienteFEField, value) != true)) {
                    this.tipoClienteFEField = value;
                    this.RaisePropertyChanged("tipoClienteFE");
                }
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
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public string numeroRUC {
            get {
                return this.numeroRUCField;
            }
            set {
                if ((object.ReferenceEquals(this.numeroRUCField, value) != true)) {
                    this.numeroRUCField = value;
                    this.RaisePropertyChanged("numeroRUC");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=3)]
        public string digitoVerificadorRUC {
            get {
                return this.digitoVerificadorRUCField;
            }
            set {
                if ((object.ReferenceEquals(this.digitoVerificadorRUCField, value) != true)) {
                    this.digitoVerificadorRUCField = value;
                    this.RaisePropertyChanged("digitoVerificadorRUC");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=4)]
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
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=5)]
        public string direccion {
            get {
                return this.direccionField;
            }
            set {
                if ((object.ReferenceEquals(this.direccionField, value) != true)) {
                    this.direccionField = value;
                    this.RaisePropertyChanged("direccion");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=6)]
        public string codigoUbicacion {
            get {
                return this.codigoUbicacionField;
            }
            set {
                if ((object.ReferenceEquals(this.codigoUbicacionField, value) != true)) {
                    this.codigoUbicacionField = value;
                    this.RaisePropertyChanged("codigoUbicacion");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=7)]
        public string provincia {
            get {
                return this.provinciaField;
            }
            set {
                if ((object.ReferenceEquals(this.provinciaField, value) != true)) {
                    this.provinciaField = value;
                    this.RaisePropertyChanged("provincia");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=8)]
        public string distrito {
            get {
                return this.distritoField;
            }
            set {
                if ((object.ReferenceEquals(this.distritoField, value) != true)) {
                    this.distritoField = value;
                    this.RaisePropertyChanged("distrito");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=9)]
        public string corregimiento {
            get {
                return this.corregimientoField;
            }
            set {
                if ((object.ReferenceEquals(this.corregimientoField, value) != true)) {
                    this.corregimientoField = value;
                    this.RaisePropertyChanged("corregimiento");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=10)]
        public string tipoIdentificacion {
            get {
                return this.tipoIdentificacionField;
            }
            set {
                if ((object.ReferenceEquals(this.tipoIdentificacionField, value) != true)) {
                    this.tipoIdentificacionField = value;
                    this.RaisePropertyChanged("tipoIdentificacion");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=11)]
        public string nroIdentificacionExtranjero {
            get {
                return this.nroIdentificacionExtranjeroField;
            }
            set {
                if ((object.ReferenceEquals(this.nroIdentificacionExtranjeroField, value) != true)) {
                    this.nroIdentificacionExtranjeroField = value;
                    this.RaisePropertyChanged("nroIdentificacionExtranjero");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=12)]
        public string paisExtranjero {
            get {
                return this.paisExtranjeroField;
            }
            set {
                if ((object.ReferenceEquals(this.paisExtranjeroField, value) != true)) {
                    this.paisExtranjeroField = value;
                    this.RaisePropertyChanged("paisExtranjero");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=13)]
        public string telefono1 {
            get {
                return this.telefono1Field;
            }
            set {
                if ((object.ReferenceEquals(this.telefono1Field, value) != true)) {
                    this.telefono1Field = value;
                    this.RaisePropertyChanged("telefono1");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order=14)]
        public string telefono2 {
            get {
                return this.telefono2Field;
            }
            set {
                if ((object.ReferenceEquals(this.telefono2Field, value) != true)) {
                    this.telefono2Field = value;
                    this.RaisePropertyChanged("telefono2");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order=15)]
        public string telefono3 {
            get {
                return this.telefono3Field;
            }
            set {
                if ((object.ReferenceEquals(this.telefono3Field, value) != true)) {
                    this.telefono3Field = value;
                    this.RaisePropertyChanged("telefono3");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order=16)]
        public string correoElectronico1 {
            get {
                return this.correoElectronico1Field;
            }
            set {
                if ((object.ReferenceEquals(this.correoElectronico1Field, value) != true)) {
                    this.correoElectronico1Field = value;
                    this.RaisePropertyChanged("correoElectronico1");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order=17)]
        public string correoElectronico2 {
            get {
                return this.correoElectronico2Field;
            }
            set {
                if ((object.ReferenceEquals(this.correoElectronico2Field, value) != true)) {
                    this.correoElectronico2Field = value;
                    this.RaisePropertyChanged("correoElectronico2");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order=18)]
        public string correoElectronico3 {
            get {
                return this.correoElectronico3Field;
            }
            set {
                if ((object.ReferenceEquals(this.correoElectronico3Field, value) != true)) {
                    this.correoElectronico3Field = value;
                    this.RaisePropertyChanged("correoElectronico3");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order=19)]
        public string pais {
            get {
                return this.paisField;
            }
            set {
                if ((object.ReferenceEquals(this.paisField, value) != true)) {
                    this.paisField = value;
                    this.RaisePropertyChanged("pais");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=20)]
        public string paisOtro {
            get {
                return this.paisOtroField;
            }
            set {
                if ((object.ReferenceEquals(this.paisOtroField, value) != true)) {
                    this.paisOtroField = value;
                    this.RaisePropertyChanged("paisOtro");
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

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="datosFacturaExportacion", Namespace="http://schemas.datacontract.org/2004/07/Services.ObjComprobante.v1_0")]
    public class datosFacturaExportacion : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string condicionesEntregaField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string monedaOperExportacionField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string monedaOperExportacionNonDefField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string tipoDeCambioField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string montoMonedaExtranjeraField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string puertoEmbarqueField;
        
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
        public string condicionesEntrega {
            get {
                return this.condicionesEntregaField;
            }
            set {
                if ((object.ReferenceEquals(this.condicionesEntregaField, value) != true)) {
                    this.condicionesEntregaField = value;
                    this.RaisePropertyChanged("condicionesEntrega");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string monedaOperExportacion {
            get {
                return this.monedaOperExportacionField;
            }
            set {
                if ((object.ReferenceEquals(this.monedaOperExportacionField, value) != true)) {
                    this.monedaOperExportacionField = value;
                    this.RaisePropertyChanged("monedaOperExportacion");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string monedaOperExportacionNonDef {
            get {
                return this.monedaOperExportacionNonDefField;
            }
            set {
                if ((object.ReferenceEquals(this.monedaOperExportacionNonDefField, value) != true)) {
                    this.monedaOperExportacionNonDefField = value;
                    this.RaisePropertyChanged("monedaOperExportacionNonDef");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string tipoDeCambio {
            get {
                return this.tipoDeCambioField;
            }
            set {
                if ((object.ReferenceEquals(this.tipoDeCambioField, value) != true)) {
                    this.tipoDeCambioField = value;
                    this.RaisePropertyChanged("tipoDeCambio");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=4)]
        public string montoMonedaExtranjera {
            get {
                return this.montoMonedaExtranjeraField;
            }
            set {
                if ((object.ReferenceEquals(this.montoMonedaExtranjeraField, value) != true)) {
                    this.montoMonedaExtranjeraField = value;
                    this.RaisePropertyChanged("montoMonedaExtranjera");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=5)]
        public string puertoEmbarque {
            get {
                return this.puertoEmbarqueField;
            }
            set {
                if ((object.ReferenceEquals(this.puertoEmbarqueField, value) != true)) {
                    this.puertoEmbarqueField = value;
                    this.RaisePropertyChanged("puertoEmbarque");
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

    [System.Runtime.Serialization.CollectionDataContractAttribute(Name="listaDocsFiscalReferenciados", Namespace="http://schemas.datacontract.org/2004/07/Services.ObjComprobante.v1_0", ItemName="docFiscalReferenciado")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    public class listaDocsFiscalReferenciados : System.Collections.Generic.List<docFiscalReferenciado> {
    }

    [System.Runtime.Serialization.CollectionDataContractAttribute(Name="listaAutorizadosDescargaFEyEventos", Namespace="http://schemas.datacontract.org/2004/07/Services.ObjComprobante.v1_0", ItemName="autorizadoDescargaFEyEventos")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    public class listaAutorizadosDescargaFEyEventos : System.Collections.Generic.List<AutorizadoDescargaFEyEventos> {
    }
}
