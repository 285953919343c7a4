namespace DorriNix.ServiceEBIFiscal {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="datosTransaccion", Namespace="http://schemas.datacontract.org/2004/07/Services.ObjComprobante.v1_0")]
    public class datosTransaccion : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

        [System.Runtime.Serialization.OptionalField]
        private string tipoEmisionField;
        
        [System.Runtime.Serialization.OptionalField]
        private string fechaInicioContingenciaField;
        
        [System.Runtime.Serialization.OptionalField]
        private string motivoContingenciaField;
        
        [System.Runtime.Serialization.OptionalField]
        private string tipoDocumentoField;
        
        [System.Runtime.Serialization.OptionalField]
        private string numeroDocumentoFiscalField;
        
        [System.Runtime.Serialization.OptionalField]
        private string puntoFacturacionFiscalField;
        
        [System.Runtime.Serialization.OptionalField]
        private string fechaEmisionField;
        
        [System.Runtime.Serialization.OptionalField]
        private string fechaSalidaField;
        
        [System.Runtime.Serialization.OptionalField]
        private string naturalezaOperacionField;
        
        [System.Runtime.Serialization.OptionalField]
        private string tipoOperacionField;
        
        [System.Runtime.Serialization.OptionalField]
        private string destinoOperacionField;
        
        [System.Runtime.Serialization.OptionalField]
        private string formatoCAFEField;
        
        [System.Runtime.Serialization.OptionalField]
        private string entregaCAFEField;
        
        [System.Runtime.Serialization.OptionalField]
        private string envioContenedorField;
        
        [System.Runtime.Serialization.OptionalField]
        private string procesoGeneracionField;
        
        [System.Runtime.Serialization.OptionalField]
        private string tipoVentaField;
        
        [System.Runtime.Serialization.OptionalField]
        private string informacionInteresField;
        
        [System.Runtime.Serialization.OptionalField]
        private cliente clienteField;
        
        [System.Runtime.Serialization.OptionalField]
        private datosFacturaExportacion datosFacturaExportacionField;
        
        [System.Runtime.Serialization.OptionalField]
        private listaDocsFiscalReferenciados listaDocsFiscalReferenciadosField;
        
        [System.Runtime.Serialization.OptionalField]
        private listaAutorizadosDescargaFEyEventos listaAutorizadosDescargaFEyEventosField;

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
        public string tipoEmision {
            get {
                return this.tipoEmisionField;
            }
            set {
                if ((object.ReferenceEquals(this.tipoEmisionField, value) != true)) {
                    this.tipoEmisionField = value;
                    this.RaisePropertyChanged("tipoEmision");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=1)]
        public string fechaInicioContingencia {
            get {
                return this.fechaInicioContingenciaField;
            }
            set {
                if ((object.ReferenceEquals(this.fechaInicioContingenciaField, value) != true)) {
                    this.fechaInicioContingenciaField = value;
                    this.RaisePropertyChanged("fechaInicioContingencia");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public string motivoContingencia {
            get {
                return this.motivoContingenciaField;
            }
            set {
                if ((object.ReferenceEquals(this.motivoContingenciaField, value) != true)) {
                    this.motivoContingenciaField = value;
                    this.RaisePropertyChanged("motivoContingencia");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=3)]
        public string tipoDocumento {
            get {
                return this.tipoDocumentoField;
            }
            set {
                if ((object.ReferenceEquals(this.tipoDocumentoField, value) != true)) {
                    this.tipoDocumentoField = value;
                    this.RaisePropertyChanged("tipoDocumento");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=4)]
        public string numeroDocumentoFiscal {
            get {
                return this.numeroDocumentoFiscalField;
            }
            set {
                if ((object.ReferenceEquals(this.numeroDocumentoFiscalField, value) != true)) {
                    this.numeroDocumentoFiscalField = value;
                    this.RaisePropertyChanged("numeroDocumentoFiscal");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=5)]
        public string puntoFacturacionFiscal {
            get {
                return this.puntoFacturacionFiscalField;
            }
            set {
                if ((object.ReferenceEquals(this.puntoFacturacionFiscalField, value) != true)) {
                    this.puntoFacturacionFiscalField = value;
                    this.RaisePropertyChanged("puntoFacturacionFiscal");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=6)]
        public string fechaEmision {
            get {
                return this.fechaEmisionField;
            }
            set {
                if ((object.ReferenceEquals(this.fechaEmisionField, value) != true)) {
                    this.fechaEmisionField = value;
                    this.RaisePropertyChanged("fechaEmision");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=7)]
        public string fechaSalida {
            get {
                return this.fechaSalidaField;
            }
            set {
                if ((object.ReferenceEquals(this.fechaSalidaField, value) != true)) {
                    this.fechaSalidaField = value;
                    this.RaisePropertyChanged("fechaSalida");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=8)]
        public string naturalezaOperacion {
            get {
                return this.naturalezaOperacionField;
            }
            set {
                if ((object.ReferenceEquals(this.naturalezaOperacionField, value) != true)) {
                    this.naturalezaOperacionField = value;
                    this.RaisePropertyChanged("naturalezaOperacion");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=9)]
        public string tipoOperacion {
            get {
                return this.tipoOperacionField;
            }
            set {
                if ((object.ReferenceEquals(this.tipoOperacionField, value) != true)) {
                    this.tipoOperacionField = value;
                    this.RaisePropertyChanged("tipoOperacion");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=10)]
        public string destinoOperacion {
            get {
                return this.destinoOperacionField;
            }
            set {
                if ((object.ReferenceEquals(this.destinoOperacionField, value) != true)) {
                    this.destinoOperacionField = value;
                    this.RaisePropertyChanged("destinoOperacion");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=11)]
        public string formatoCAFE {
            get {
                return this.formatoCAFEField;
            }
            set {
                if ((object.ReferenceEquals(this.formatoCAFEField, value) != true)) {
                    this.formatoCAFEField = value;
                    this.RaisePropertyChanged("formatoCAFE");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=12)]
        public string entregaCAFE {
            get {
                return this.entregaCAFEField;
            }
            set {
                if ((object.ReferenceEquals(this.entregaCAFEField, value) != true)) {
                    this.entregaCAFEField = value;
                    this.RaisePropertyChanged("entregaCAFE");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=13)]
        public string envioContenedor {
            get {
                return this.envioContenedorField;
            }
            set {
                if ((object.ReferenceEquals(this.envioContenedorField, value) != true)) {
                    this.envioContenedorField = value;
                    this.RaisePropertyChanged("envioContenedor");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=14)]
        public string procesoGeneracion {
            get {
                return this.procesoGeneracionField;
            }
            set {
                if ((object.ReferenceEquals(this.procesoGeneracionField, value) != true)) {
                    this.procesoGeneracionField = value;
                    this.RaisePropertyChanged("procesoGeneracion");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=15)]
        public string tipoVenta {
            get {
                return this.tipoVentaField;
            }
            set {
                if ((object.ReferenceEquals(this.tipoVentaField, value) != true)) {
                    this.tipoVentaField = value;
                    this.RaisePropertyChanged("tipoVenta");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=16)]
        public string informacionInteres {
            get {
                return this.informacionInteresField;
            }
            set {
                if ((object.ReferenceEquals(this.informacionInteresField, value) != true)) {
                    this.informacionInteresField = value;
                    this.RaisePropertyChanged("informacionInteres");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=17)]
        public cliente cliente {
            get {
                return this.clienteField;
            }
            set {
                if ((object.ReferenceEquals(this.clienteField, value) != true)) {
                    this.clienteField = value;
                    this.RaisePropertyChanged("cliente");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=18)]
        public datosFacturaExportacion datosFacturaExportacion {
            get {
                return this.datosFacturaExportacionField;
            }
            set {
                if ((object.ReferenceEquals(this.datosFacturaExportacionField, value) != true)) {
                    this.datosFacturaExportacionField = value;
                    this.RaisePropertyChanged("datosFacturaExportacion");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=19)]
        public listaDocsFiscalReferenciados listaDocsFiscalReferenciados {
            get {
                return this.listaDocsFiscalReferenciadosField;
            }
            set {
                if ((object.ReferenceEquals(this.listaDocsFiscalReferenciadosField, value) != true)) {
                    this.listaDocsFiscalReferenciadosField = value;
                    this.RaisePropertyChanged("listaDocsFiscalReferenciados");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=20)]
        public listaAutorizadosDescargaFEyEventos listaAutorizadosDescargaFEyEventos {
            get {
                return this.listaAutorizadosDescargaFEyEventosField;
            }
            set {
                if ((object.ReferenceEquals(this.listaAutorizadosDescargaFEyEventosField, value) != true)) {
                    this.listaAutorizadosDescargaFEyEventosField = value;
                    this.RaisePropertyChanged("listaAutorizadosDescargaFEyEventos");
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
    [System.Runtime.Serialization.DataContractAttribute(Name="totalesSubTotales", Namespace="http://schemas.datacontract.org/2004/07/Services.ObjComprobante.v1_0")]
    public class totalesSubTotales : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalField]
        private string totalPrecioNetoField;
        
        [System.Runtime.Serialization.OptionalField]
        private string totalITBMSField;
        
        [System.Runtime.Serialization.OptionalField]
        private string totalISCField;
        
        [System.Runtime.Serialization.OptionalField]
        private string totalMontoGravadoField;
        
        [System.Runtime.Serialization.OptionalField]
        private string totalDescuentoField;
        
        [System.Runtime.Serialization.OptionalField]
        private string totalAcarreoCobradoField;
        
        [System.Runtime.Serialization.OptionalField]
        private string valorSeguroCobradoField;
        
        [System.Runtime.Serialization.OptionalField]
        private string totalFacturaField;
        
        [System.Runtime.Serialization.OptionalField]
        private string totalValorRecibidoField;
        
        [System.Runtime.Serialization.OptionalField]
        private string vueltoField;
        
        [System.Runtime.Serialization.OptionalField]
        private string tiempoPagoField;
        
        [System.Runtime.Serialization.OptionalField]
        private string nroItemsField;
        
        [System.Runtime.Serialization.OptionalField]
        private string totalTodosItemsField;
        
        [System.Runtime.Serialization.OptionalField]
        private listaDescBonificacion listaDescBonificacionField;
        
        [System.Runtime.Serialization.OptionalField]
        private listaFormaPago listaFormaPagoField;
        
        [System.Runtime.Serialization.OptionalField]
        private retencion retencionField;
        
        [System.Runtime.Serialization.OptionalField]
        private listaPagoPlazo listaPagoPlazoField;
        
        [System.Runtime.Serialization.OptionalField]
        private listaTotalOTI listaTotalOTIField;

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
        public string totalPrecioNeto {
            get {
                return this.totalPrecioNetoField;
            }
            set {
                if ((object.ReferenceEquals(this.totalPrecioNetoField, value) != true)) {
                    this.totalPrecioNetoField = value;
                    this.RaisePropertyChanged("totalPrecioNeto");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=1)]
        public string totalITBMS {
            get {
                return this.totalITBMSField;
            }
            set {
                if ((object.ReferenceEquals(this.totalITBMSField, value) != true)) {
                    this.totalITBMSField = value;
                    this.RaisePropertyChanged("totalITBMS");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public string totalISC {
            get {
                return this.totalISCField;
            }
            set {
                if ((object.ReferenceEquals(this.totalISCField, value) != true)) {
                    this.totalISCField = value;
                    this.RaisePropertyChanged("totalISC");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=3)]
        public string totalMontoGravado {
            get {
                return this.totalMontoGravadoField;
            }
            set {
                if ((object.ReferenceEquals(this.totalMontoGravadoField, value) != true)) {
                    this.totalMontoGravadoField = value;
                    this.RaisePropertyChanged("totalMontoGravado");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=4)]
        public string totalDescuento {
            get {
                return this.totalDescuentoField;
            }
            set {
                if ((object.ReferenceEquals(this.totalDescuentoField, value) != true)) {
                    this.totalDescuentoField = value;
                    this.RaisePropertyChanged("totalDescuento");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=5)]
        public string totalAcarreoCobrado {
            get {
                return this.totalAcarreoCobradoField;
            }
            set {
                if ((object.ReferenceEquals(this.totalAcarreoCobradoField, value) != true)) {
                    this.totalAcarreoCobradoField = value;
                    this.RaisePropertyChanged("totalAcarreoCobrado");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=6)]
        public string valorSeguroCobrado {
            get {
                return this.valorSeguroCobradoField;
            }
            set {
                if ((object.ReferenceEquals(this.valorSeguroCobradoField, value) != true)) {
                    this.valorSeguroCobradoField = value;
                    this.RaisePropertyChanged("valorSeguroCobrado");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=7)]
        public string totalFactura {
            get {
                return this.totalFacturaField;
            }
            set {
                if ((object.ReferenceEquals(this.totalFacturaField, value) != true)) {
                    this.totalFacturaField = value;
                    this.RaisePropertyChanged("totalFactura");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=8)]
        public string totalValorRecibido {
            get {
                return this.totalValorRecibidoField;
            }
            set {
                if ((object.ReferenceEquals(this.totalValorRecibidoField, value) != true)) {
                    this.totalValorRecibidoField = value;
                    this.RaisePropertyChanged("totalValorRecibido");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=9)]
        public string vuelto {
            get {
                return this.vueltoField;
            }
            set {
                if ((object.ReferenceEquals(this.vueltoField, value) != true)) {
                    this.vueltoField = value;
                    this.RaisePropertyChanged("vuelto");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=10)]
        public string tiempoPago {
            get {
                return this.tiempoPagoField;
            }
            set {
                if ((object.ReferenceEquals(this.tiempoPagoField, value) != true)) {
                    this.tiempoPagoField = value;
                    this.RaisePropertyChanged("tiempoPago");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=11)]
        public string nroItems {
            get {
                return this.nroItemsField;
            }
            set {
                if ((object.ReferenceEquals(this.nroItemsField, value) != true)) {
                    this.nroItemsField = value;
                    this.RaisePropertyChanged("nroItems");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=12)]
        public string totalTodosItems {
            get {
                return this.totalTodosItemsField;
            }
            set {
                if ((object.ReferenceEquals(this.totalTodosItemsField, value) != true)) {
                    this.totalTodosItemsField = value;
                    this.RaisePropertyChanged("totalTodosItems");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=13)]
        public listaDescBonificacion listaDescBonificacion {
            get {
                return this.listaDescBonificacionField;
            }
            set {
                if ((object.ReferenceEquals(this.listaDescBonificacionField, value) != true)) {
                    this.listaDescBonificacionField = value;
                    this.RaisePropertyChanged("listaDescBonificacion");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=14)]
        public listaFormaPago listaFormaPago {
            get {
                return this.listaFormaPagoField;
            }
            set {
                if ((object.ReferenceEquals(this.listaFormaPagoField, value) != true)) {
                    this.listaFormaPagoField = value;
                    this.RaisePropertyChanged("listaFormaPago");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=15)]
        public retencion retencion {
            get {
                return this.retencionField;
            }
            set {
                if ((object.ReferenceEquals(this.retencionField, value) != true)) {
                    this.retencionField = value;
                    this.RaisePropertyChanged("retencion");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=16)]
        public listaPagoPlazo listaPagoPlazo {
            get {
                return this.listaPagoPlazoField;
            }
            set {
                if ((object.ReferenceEquals(this.listaPagoPlazoField, value) != true)) {
                    this.listaPagoPlazoField = value;
                    this.RaisePropertyChanged("listaPagoPlazo");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=17)]
        public listaTotalOTI listaTotalOTI {
            get {
                return this.listaTotalOTIField;
            }
            set {
                if ((object.ReferenceEquals(this.listaTotalOTIField, value) != true)) {
                    this.listaTotalOTIField = value;
                    this.RaisePropertyChanged("listaTotalOTI");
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
    [System.Runtime.Serialization.DataContractAttribute(Name="pedidoComercialGlobal", Namespace="http://schemas.datacontract.org/2004/07/Services.ObjComprobante.v1_0")]
    public class pedidoComercialGlobal : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalField]
        private string nroPedidoCompraGlobalField;
        
        [System.Runtime.Serialization.OptionalField]
        private listaNumeroAceptacion listaNroAceptacionField;
        
        [System.Runtime.Serialization.OptionalField]
        private string codigoReceptorField;
        
        [System.Runtime.Serialization.OptionalField]
        private string codigoSistemaEmisorField;
        
        [System.Runtime.Serialization.OptionalField]
        private string infoPedidoField;
        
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
        public string nroPedidoCompraGlobal {
            get {
                return this.nroPedidoCompraGlobalField;
            }
            set {
                if ((object.ReferenceEquals(this.nroPedidoCompraGlobalField, value) != true)) {
                    this.nroPedidoCompraGlobalField = value;
                    this.RaisePropertyChanged("nroPedidoCompraGlobal");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=1)]
        public listaNumeroAceptacion listaNroAceptacion {
            get {
                return this.listaNroAceptacionField;
            }
            set {
                if ((object.ReferenceEquals(this.listaNroAceptacionField, value) != true)) {
                    this.listaNroAceptacionField = value;
                    this.RaisePropertyChanged("listaNroAceptacion");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public string codigoReceptor {
            get {
                return this.codigoReceptorField;
            }
            set {
                if ((object.ReferenceEquals(this.codigoReceptorField, value) != true)) {
                    this.codigoReceptorField = value;
                    this.RaisePropertyChanged("codigoReceptor");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=3)]
        public string codigoSistemaEmisor {
            get {
                return this.codigoSistemaEmisorField;
            }
            set {
                if ((object.ReferenceEquals(this.codigoSistemaEmisorField, value) != true)) {
                    this.codigoSistemaEmisorField = value;
                    this.RaisePropertyChanged("codigoSistemaEmisor");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=4)]
        public string infoPedido {
            get {
                return this.infoPedidoField;
            }
            set {
                if ((object.ReferenceEquals(this.infoPedidoField, value) != true)) {
                    this.infoPedidoField = value;
                    this.RaisePropertyChanged("infoPedido");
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
    [System.Runtime.Serialization.DataContractAttribute(Name="infoLogistica", Namespace="http://schemas.datacontract.org/2004/07/Services.ObjComprobante.v1_0")]
    public class infoLogistica : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalField]
        private string nroVolumenesField;
        
        [System.Runtime.Serialization.OptionalField]
        private string pesoCargaField;
        
        [System.Runtime.Serialization.OptionalField]
        private string unidadPesoTotalField;
        
        [System.Runtime.Serialization.OptionalField]
        private string licVehiculoCargaField;
        
        [System.Runtime.Serialization.OptionalField]
        private string razonSocialTransportistaField;
        
        [System.Runtime.Serialization.OptionalField]
        private string tipoRucTransportistaField;
        
        [System.Runtime.Serialization.OptionalField]
        private string rucTransportistaField;
        
        [System.Runtime.Serialization.OptionalField]
        private string digitoVerifRucTransportistaField;
        
        [System.Runtime.Serialization.OptionalField]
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
}
