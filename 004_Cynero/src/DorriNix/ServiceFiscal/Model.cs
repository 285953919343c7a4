namespace DorriNix.ServiceFiscal
{
    using System;
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.Runtime.Serialization;
    
    
    /// <summary>
    /// <remarks/>
    /// Clase para tipos complejos generados automáticamente.
    /// </summary>
    [GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DataContractAttribute(Name="pedidoComercialItem", Namespace="http://schemas.datacontract.org/2004/07/Services.ObjComprobante.v1_0")]
    public class pedidoComercialItem : global::System.Runtime.Serialization.IExtensibleDataObject, global::System.ComponentModel.INotifyPropertyChanged
    {
        
        [NonSerializedAttribute()]
        private global::System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [OptionalField()]
        private string nroPedidoCompraItemField;
        
        [OptionalField()]
        private string nroItemField;
        
        [OptionalField()]
        private string infoItemField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public global::System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [DataMemberAttribute()]
        public string nroPedidoCompraItem {
            get {
                return this.nroPedidoCompraItemField;
            }
            set {
                if ((object.ReferenceEquals(this.nroPedidoCompraItemField, value) != true)) {
                    this.nroPedidoCompraItemField = value;
                    this.RaisePropertyChanged("nroPedidoCompraItem");
                }
            }
        }
        
        [DataMemberAttribute(Order=1)]
        public string nroItem {
            get {
                return this.nroItemField;
            }
            set {
                if ((object.ReferenceEquals(this.nroItemField, value) != true)) {
                    this.nroItemField = value;
                    this.RaisePropertyChanged("nroItem");
                }
            }
        }
        
        [DataMemberAttribute(Order=2)]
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
        
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1030:UseEventsWhereAppropriate")]
        protected void RaisePropertyChanged(string propertyName) {
            global::System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [CollectionDataContractAttribute(Name="listaItemOTI", Namespace="http://schemas.datacontract.org/2004/07/Services.ObjComprobante.v1_0", ItemName="oti")]
    public class listaItemOTI : global::System.Collections.Generic.List<Oti> {
    }
    
    /// <remarks/>
    [GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DataContractAttribute(Name="Oti", Namespace="http://schemas.datacontract.org/2004/07/Services.ObjComprobante.v1_0")]
    public class Oti : global::System.Runtime.Serialization.IExtensibleDataObject, global::System.ComponentModel.INotifyPropertyChanged
    {
        
        [NonSerializedAttribute()]
        private global::System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [OptionalField()]
        private string tasaOTIField;
        
        [OptionalField()]
        private string valorTasaField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public global::System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [DataMemberAttribute()]
        public string tasaOTI {
            get {
                return this.tasaOTIField;
            }
            set {
                if ((object.ReferenceEquals(this.tasaOTIField, value) != true)) {
                    this.tasaOTIField = value;
                    this.RaisePropertyChanged("tasaOTI");
                }
            }
        }
        
        [DataMemberAttribute()]
        public string valorTasa {
            get {
                return this.valorTasaField;
            }
            set {
                if ((object.ReferenceEquals(this.valorTasaField, value) != true)) {
                    this.valorTasaField = value;
                    this.RaisePropertyChanged("valorTasa");
                }
            }
        }
        
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1030:UseEventsWhereAppropriate")]
        protected void RaisePropertyChanged(string propertyName) {
            global::System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DataContractAttribute(Name="retencion", Namespace="http://schemas.datacontract.org/2004/07/Services.ObjComprobante.v1_0")]
    public class retencion : global::System.Runtime.Serialization.IExtensibleDataObject, global::System.ComponentModel.INotifyPropertyChanged
    {
        
        [NonSerializedAttribute()]
        private global::System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [OptionalField()]
        private string codigoRetencionField;
        
        [OptionalField()]
        private string montoRetencionField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public global::System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [DataMemberAttribute()]
        public string codigoRetencion {
            get {
                return this.codigoRetencionField;
            }
            set {
                if ((object.ReferenceEquals(this.codigoRetencionField, value) != true)) {
                    this.codigoRetencionField = value;
                    this.RaisePropertyChanged("codigoRetencion");
                }
            }
        }
        
        [DataMemberAttribute()]
        public string montoRetencion {
            get {
                return this.montoRetencionField;
            }
            set {
                if ((object.ReferenceEquals(this.montoRetencionField, value) != true)) {
                    this.montoRetencionField = value;
                    this.RaisePropertyChanged("montoRetencion");
                }
            }
        }
        
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1030:UseEventsWhereAppropriate")]
        protected void RaisePropertyChanged(string propertyName) {
            global::System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [CollectionDataContractAttribute(Name="listaDescBonificacion", Namespace="http://schemas.datacontract.org/2004/07/Services.ObjComprobante.v1_0", ItemName="descuentoBonificacion")]
    public class listaDescBonificacion : global::System.Collections.Generic.List<DescuentoBonificacion> {
    }
    
    /// <remarks/>
    [GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [CollectionDataContractAttribute(Name="listaFormaPago", Namespace="http://schemas.datacontract.org/2004/07/Services.ObjComprobante.v1_0", ItemName="formaPago")]
    public class listaFormaPago : global::System.Collections.Generic.List<FormaPago> {
    }
    
    /// <remarks/>
    [GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [CollectionDataContractAttribute(Name="listaPagoPlazo", Namespace="http://schemas.datacontract.org/2004/07/Services.ObjComprobante.v1_0", ItemName="pagoPlazo")]
    public class listaPagoPlazo : global::System.Collections.Generic.List<pagoPlazo> {
    }
    
    /// <remarks/>
    [GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [CollectionDataContractAttribute(Name="listaTotalOTI", Namespace="http://schemas.datacontract.org/2004/07/Services.ObjComprobante.v1_0", ItemName="totalOti")]
    public class listaTotalOTI : global::System.Collections.Generic.List<TotalOTI> {
    }
    
    /// <remarks/>
    [GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DataContractAttribute(Name="DescuentoBonificacion", Namespace="http://schemas.datacontract.org/2004/07/Services.ObjComprobante.v1_0")]
    public class DescuentoBonificacion : global::System.Runtime.Serialization.IExtensibleDataObject, global::System.ComponentModel.INotifyPropertyChanged
    {
        
        [NonSerializedAttribute()]
        private global::System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [OptionalField()]
        private string descDescuentoField;
        
        [OptionalField()]
        private string montoDescuentoField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public global::System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [DataMemberAttribute()]
        public string descDescuento {
            get {
                return this.descDescuentoField;
            }
            set {
                if ((object.ReferenceEquals(this.descDescuentoField, value) != true)) {
                    this.descDescuentoField = value;
                    this.RaisePropertyChanged("descDescuento");
                }
            }
        }
        
        [DataMemberAttribute()]
        public string montoDescuento {
            get {
                return this.montoDescuentoField;
            }
            set {
                if ((object.ReferenceEquals(this.montoDescuentoField, value) != true)) {
                    this.montoDescuentoField = value;
                    this.RaisePropertyChanged("montoDescuento");
                }
            }
        }
        
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1030:UseEventsWhereAppropriate")]
        protected void RaisePropertyChanged(string propertyName) {
            global::System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    /// <remarks/>
    [GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DataContractAttribute(Name="FormaPago", Namespace="http://schemas.datacontract.org/2004/07/Services.ObjComprobante.v1_0")]
    public class FormaPago : global::System.Runtime.Serialization.IExtensibleDataObject, global::System.ComponentModel.INotifyPropertyChanged
    {
        
        [NonSerializedAttribute()]
        private global::System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [OptionalField()]
        private string formaPagoFactField;
        
        [OptionalField()]
        private string descFormaPagoField;
        
        [OptionalField()]
        private string valorCuotaPagadaField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public global::System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [DataMemberAttribute()]
        public string formaPagoFact {
            get {
                return this.formaPagoFactField;
            }
            set {
                if ((object.ReferenceEquals(this.formaPagoFactField, value) != true)) {
                    this.formaPagoFactField = value;
                    this.RaisePropertyChanged("formaPagoFact");
                }
            }
        }
        
        [DataMemberAttribute(Order=1)]
        public string descFormaPago {
            get {
                return this.descFormaPagoField;
            }
            set {
                if ((object.ReferenceEquals(this.descFormaPagoField, value) != true)) {
                    this.descFormaPagoField = value;
                    this.RaisePropertyChanged("descFormaPago");
                }
            }
        }
        
        [DataMemberAttribute(Order=2)]
        public string valorCuotaPagada {
            get {
                return this.valorCuotaPagadaField;
            }
            set {
                if ((object.ReferenceEquals(this.valorCuotaPagadaField, value) != true)) {
                    this.valorCuotaPagadaField = value;
                    this.RaisePropertyChanged("valorCuotaPagada");
                }
            }
        }
        
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1030:UseEventsWhereAppropriate")]
        protected void RaisePropertyChanged(string propertyName) {
            global::System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
