using System;
using System.ServiceModel;

namespace DorriNix.ServiceFFFiscal
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name = "Item", Namespace = "http://schemas.datacontract.org/2004/07/Services.ObjComprobante.v1_0")]

    public class Item : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged
    {
        [System.NonSerialized()]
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

        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData
        {
            get
            {
                return this.extensionDataField;
            }
            set
            {
                this.extensionDataField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]


        public string descripcion
        {
            get
            {
                return this.descripcionField;
            }
            set
            {
                if ((object.ReferenceEquals(this.descripcionField, value) != true))
                {
                    this.descripcionField = value;
                    this.RaisePropertyChanged("descripcion");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order = 1)]


        public string codigo
        {
            get
            {
                return this.codigoField;
            }
            set
            {
                if ((object.ReferenceEquals(this.codigoField, value) != true))
                {
                    this.codigoField = value;
                    this.RaisePropertyChanged("codigo");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order = 2)]


        public string unidadMedida
        {
            get
            {
                return this.unidadMedidaField;
            }
            set
            {
                if ((object.ReferenceEquals(this.unidadMedidaField, value) != true))
                {
                    this.unidadMedidaField = value;
                    this.RaisePropertyChanged("unidadMedida");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order = 3)]


        public string cantidad
        {
            get
            {
                return this.cantidadField;
            }
            set
            {
                if ((object.ReferenceEquals(this.cantidadField, value) != true))
                {
                    this.cantidadField = value;
                    this.RaisePropertyChanged("cantidad");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order = 4)]


        public string fechaFabricacion
        {
            get
            {
                return this.fechaFabricacionField;
            }
            set
            {
                if ((object.ReferenceEquals(this.fechaFabricacionField, value) != true))
                {
                    this.fechaFabricacionField = value;
                    this.RaisePropertyChanged("fechaFabricacion");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order = 5)]


        public string fechaCaducidad
        {
            get
            {
                return this.fechaCaducidadField;
            }
            set
            {
                if ((object.ReferenceEquals(this.fechaCaducidadField, value) != true))
                {
                    this.fechaCaducidadField = value;
                    this.RaisePropertyChanged("fechaCaducidad");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order = 6)]


        public string codigoCPBSAbrev
        {
            get
            {
                return this.codigoCPBSAbrevField;
            }
            set
            {
                if ((object.ReferenceEquals(this.codigoCPBSAbrevField, value) != true))
                {
                    this.codigoCPBSAbrevField = value;
                    this.RaisePropertyChanged("codigoCPBSAbrev");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order = 7)]


        public string codigoCPBS
        {
            get
            {
                return this.codigoCPBSField;
            }
            set
            {
                if ((object.ReferenceEquals(this.codigoCPBSField, value) != true))
                {
                    this.codigoCPBSField = value;
                    this.RaisePropertyChanged("codigoCPBS");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order = 8)]


        public string unidadMedidaCPBS
        {
            get
            {
                return this.unidadMedidaCPBSField;
            }
            set
            {
                if ((object.ReferenceEquals(this.unidadMedidaCPBSField, value) != true))
                {
                    this.unidadMedidaCPBSField = value;
                    this.RaisePropertyChanged("unidadMedidaCPBS");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order = 9)]


        public string infoItem
        {
            get
            {
                return this.infoItemField;
            }
            set
            {
                if ((object.ReferenceEquals(this.infoItemField, value) != true))
                {
                    this.infoItemField = value;
                    this.RaisePropertyChanged("infoItem");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order = 10)]


        public string precioUnitario
        {
            get
            {
                return this.precioUnitarioField;
            }
            set
            {
                if ((object.ReferenceEquals(this.precioUnitarioField, value) != true))
                {
                    this.precioUnitarioField = value;
                    this.RaisePropertyChanged("precioUnitario");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order = 11)]


        public string precioUnitarioDescuento
        {
            get
            {
                return this.precioUnitarioDescuentoField;
            }
            set
            {
                if ((object.ReferenceEquals(this.precioUnitarioDescuentoField, value) != true))
                {
                    this.precioUnitarioDescuentoField = value;
                    this.RaisePropertyChanged("precioUnitarioDescuento");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order = 12)]


        public string precioItem
        {
            get
            {
                return this.precioItemField;
            }
            set
            {
                if ((object.ReferenceEquals(this.precioItemField, value) != true))
                {
                    this.precioItemField = value;
                    this.RaisePropertyChanged("precioItem");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order = 13)]


        public string precioAcarreo
        {
            get
            {
                return this.precioAcarreoField;
            }
            set
            {
                if ((object.ReferenceEquals(this.precioAcarreoField, value) != true))
                {
                    this.precioAcarreoField = value;
                    this.RaisePropertyChanged("precioAcarreo");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order = 14)]


        public string precioSeguro
        {
            get
            {
                return this.precioSeguroField;
            }
            set
            {
                if ((object.ReferenceEquals(this.precioSeguroField, value) != true))
                {
                    this.precioSeguroField = value;
                    this.RaisePropertyChanged("precioSeguro");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order = 15)]


        public string valorTotal
        {
            get
            {
                return this.valorTotalField;
            }
            set
            {
                if ((object.ReferenceEquals(this.valorTotalField, value) != true))
                {
                    this.valorTotalField = value;
                    this.RaisePropertyChanged("valorTotal");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order = 16)]


        public string codigoGTIN
        {
            get
            {
                return this.codigoGTINField;
            }
            set
            {
                if ((object.ReferenceEquals(this.codigoGTINField, value) != true))
                {
                    this.codigoGTINField = value;
                    this.RaisePropertyChanged("codigoGTIN");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order = 17)]


        public string cantGTINCom
        {
            get
            {
                return this.cantGTINComField;
            }
            set
            {
                if ((object.ReferenceEquals(this.cantGTINComField, value) != true))
                {
                    this.cantGTINComField = value;
                    this.RaisePropertyChanged("cantGTINCom");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order = 18)]


        public string codigoGTINInv
        {
            get
            {
                return this.codigoGTINInvField;
            }
            set
            {
                if ((object.ReferenceEquals(this.codigoGTINInvField, value) != true))
                {
                    this.codigoGTINInvField = value;
                    this.RaisePropertyChanged("codigoGTINInv");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order = 19)]


        public string cantGTINComInv
        {
            get
            {
                return this.cantGTINComInvField;
            }
            set
            {
                if ((object.ReferenceEquals(this.cantGTINComInvField, value) != true))
                {
                    this.cantGTINComInvField = value;
                    this.RaisePropertyChanged("cantGTINComInv");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order = 20)]


        public string tasaITBMS
        {
            get
            {
                return this.tasaITBMSField;
            }
            set
            {
                if ((object.ReferenceEquals(this.tasaITBMSField, value) != true))
                {
                    this.tasaITBMSField = value;
                    this.RaisePropertyChanged("tasaITBMS");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order = 21)]


        public string valorITBMS
        {
            get
            {
                return this.valorITBMSField;
            }
            set
            {
                if ((object.ReferenceEquals(this.valorITBMSField, value) != true))
                {
                    this.valorITBMSField = value;
                    this.RaisePropertyChanged("valorITBMS");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order = 22)]


        public string tasaISC
        {
            get
            {
                return this.tasaISCField;
            }
            set
            {
                if ((object.ReferenceEquals(this.tasaISCField, value) != true))
                {
                    this.tasaISCField = value;
                    this.RaisePropertyChanged("tasaISC");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order = 23)]


        public string valorISC
        {
            get
            {
                return this.valorISCField;
            }
            set
            {
                if ((object.ReferenceEquals(this.valorISCField, value) != true))
                {
                    this.valorISCField = value;
                    this.RaisePropertyChanged("valorISC");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order = 24)]


        public listaItemOTI listaItemOTI
        {
            get
            {
                return this.listaItemOTIField;
            }
            set
            {
                if ((object.ReferenceEquals(this.listaItemOTIField, value) != true))
                {
                    this.listaItemOTIField = value;
                    this.RaisePropertyChanged("listaItemOTI");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order = 25)]


        public vehiculo vehiculo
        {
            get
            {
                return this.vehiculoField;
            }
            set
            {
                if ((object.ReferenceEquals(this.vehiculoField, value) != true))
                {
                    this.vehiculoField = value;
                    this.RaisePropertyChanged("vehiculo");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order = 26)]


        public medicina medicina
        {
            get
            {
                return this.medicinaField;
            }
            set
            {
                if ((object.ReferenceEquals(this.medicinaField, value) != true))
                {
                    this.medicinaField = value;
                    this.RaisePropertyChanged("medicina");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order = 27)]


        public pedidoComercialItem pedidoComercialItem
        {
            get
            {
                return this.pedidoComercialItemField;
            }
            set
            {
                if ((object.ReferenceEquals(this.pedidoComercialItemField, value) != true))
                {
                    this.pedidoComercialItemField = value;
                    this.RaisePropertyChanged("pedidoComercialItem");
                }
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name = "vehiculo", Namespace = "http://schemas.datacontract.org/2004/07/Services.ObjComprobante.v1_0")]

    public class vehiculo : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged
    {
        [System.NonSerialized()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string modalidadOperacionVentaField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string modalidadOperacionVentaNoDefField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string chasisField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string codigoColorField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string colorNombreField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string potenciaMotorField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string capacidadMotorField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string pesoNetoField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string pesoBrutoField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string tipoCombustibleField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string tipoCombustibleNoDefField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string numeroMotorField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string capacidadTraccionField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string distanciaEjesField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string anoModeloField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string anoFabricacionField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string tipoPinturaField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string tipoPinturaNodefField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string tipoVehiculoField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string usoVehiculoField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string condicionVehiculoField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string capacidadPasajerosField;

        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData
        {
            get
            {
                return this.extensionDataField;
            }
            set
            {
                this.extensionDataField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]


        public string modalidadOperacionVenta
        {
            get
            {
                return this.modalidadOperacionVentaField;
            }
            set
            {
                if ((object.ReferenceEquals(this.modalidadOperacionVentaField, value) != true))
                {
                    this.modalidadOperacionVentaField = value;
                    this.RaisePropertyChanged("modalidadOperacionVenta");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]


        public string modalidadOperacionVentaNoDef
        {
            get
            {
                return this.modalidadOperacionVentaNoDefField;
            }
            set
            {
                if ((object.ReferenceEquals(this.modalidadOperacionVentaNoDefField, value) != true))
                {
                    this.modalidadOperacionVentaNoDefField = value;
                    this.RaisePropertyChanged("modalidadOperacionVentaNoDef");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order = 2)]


        public string chasis
        {
            get
            {
                return this.chasisField;
            }
            set
            {
                if ((object.ReferenceEquals(this.chasisField, value) != true))
                {
                    this.chasisField = value;
                    this.RaisePropertyChanged("chasis");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order = 3)]


        public string codigoColor
        {
            get
            {
                return this.codigoColorField;
            }
            set
            {
                if ((object.ReferenceEquals(this.codigoColorField, value) != true))
                {
                    this.codigoColorField = value;
                    this.RaisePropertyChanged("codigoColor");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order = 4)]


        public string colorNombre
        {
            get
            {
                return this.colorNombreField;
            }
            set
            {
                if ((object.ReferenceEquals(this.colorNombreField, value) != true))
                {
                    this.colorNombreField = value;
                    this.RaisePropertyChanged("colorNombre");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order = 5)]


        public string potenciaMotor
        {
            get
            {
                return this.potenciaMotorField;
            }
            set
            {
                if ((object.ReferenceEquals(this.potenciaMotorField, value) != true))
                {
                    this.potenciaMotorField = value;
                    this.RaisePropertyChanged("potenciaMotor");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order = 6)]


        public string capacidadMotor
        {
            get
            {
                return this.capacidadMotorField;
            }
            set
            {
                if ((object.ReferenceEquals(this.capacidadMotorField, value) != true))
                {
                    this.capacidadMotorField = value;
                    this.RaisePropertyChanged("capacidadMotor");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order = 7)]


        public string pesoNeto
        {
            get
            {
                return this.pesoNetoField;
            }
            set
            {
                if ((object.ReferenceEquals(this.pesoNetoField, value) != true))
                {
                    this.pesoNetoField = value;
                    this.RaisePropertyChanged("pesoNeto");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order = 8)]


        public string pesoBruto
        {
            get
            {
                return this.pesoBrutoField;
            }
            set
            {
                if ((object.ReferenceEquals(this.pesoBrutoField, value) != true))
                {
                    this.pesoBrutoField = value;
                    this.RaisePropertyChanged("pesoBruto");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order = 9)]


        public string tipoCombustible
        {
            get
            {
                return this.tipoCombustibleField;
            }
            set
            {
                if ((object.ReferenceEquals(this.tipoCombustibleField, value) != true))
                {
                    this.tipoCombustibleField = value;
                    this.RaisePropertyChanged("tipoCombustible");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order = 10)]


        public string tipoCombustibleNoDef
        {
            get
            {
                return this.tipoCombustibleNoDefField;
            }
            set
            {
                if ((object.ReferenceEquals(this.tipoCombustibleNoDefField, value) != true))
                {
                    this.tipoCombustibleNoDefField = value;
                    this.RaisePropertyChanged("tipoCombustibleNoDef");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order = 11)]


        public string numeroMotor
        {
            get
            {
                return this.numeroMotorField;
            }
            set
            {
                if ((object.ReferenceEquals(this.numeroMotorField, value) != true))
                {
                    this.numeroMotorField = value;
                    this.RaisePropertyChanged("numeroMotor");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order = 12)]


        public string capacidadTraccion
        {
            get
            {
                return this.capacidadTraccionField;
            }
            set
            {
                if ((object.ReferenceEquals(this.capacidadTraccionField, value) != true))
                {
                    this.capacidadTraccionField = value;
                    this.RaisePropertyChanged("capacidadTraccion");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order = 13)]


        public string distanciaEjes
        {
            get
            {
                return this.distanciaEjesField;
            }
            set
            {
                if ((object.ReferenceEquals(this.distanciaEjesField, value) != true))
                {
                    this.distanciaEjesField = value;
                    this.RaisePropertyChanged("distanciaEjes");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order = 14)]


        public string anoModelo
        {
            get
            {
                return this.anoModeloField;
            }
            set
            {
                if ((object.ReferenceEquals(this.anoModeloField, value) != true))
                {
                    this.anoModeloField = value;
                    this.RaisePropertyChanged("anoModelo");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order = 15)]


        public string anoFabricacion
        {
            get
            {
                return this.anoFabricacionField;
            }
            set
            {
                if ((object.ReferenceEquals(this.anoFabricacionField, value) != true))
                {
                    this.anoFabricacionField = value;
                    this.RaisePropertyChanged("anoFabricacion");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order = 16)]


        public string tipoPintura
        {
            get
            {
                return this.tipoPinturaField;
            }
            set
            {
                if ((object.ReferenceEquals(this.tipoPinturaField, value) != true))
                {
                    this.tipoPinturaField = value;
                    this.RaisePropertyChanged("tipoPintura");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order = 17)]


        public string tipoPinturaNodef
        {
            get
            {
                return this.tipoPinturaNodefField;
            }
            set
            {
                if ((object.ReferenceEquals(this.tipoPinturaNodefField, value) != true))
                {
                    this.tipoPinturaNodefField = value;
                    this.RaisePropertyChanged("tipoPinturaNodef");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order = 18)]


        public string tipoVehiculo
        {
            get
            {
                return this.tipoVehiculoField;
            }
            set
            {
                if ((object.ReferenceEquals(this.tipoVehiculoField, value) != true))
                {
                    this.tipoVehiculoField = value;
                    this.RaisePropertyChanged("tipoVehiculo");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order = 19)]


        public string usoVehiculo
        {
            get
            {
                return this.usoVehiculoField;
            }
            set
            {
                if ((object.ReferenceEquals(this.usoVehiculoField, value) != true))
                {
                    this.usoVehiculoField = value;
                    this.RaisePropertyChanged("usoVehiculo");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order = 20)]


        public string condicionVehiculo
        {
            get
            {
                return this.condicionVehiculoField;
            }
            set
            {
                if ((object.ReferenceEquals(this.condicionVehiculoField, value) != true))
                {
                    this.condicionVehiculoField = value;
                    this.RaisePropertyChanged("condicionVehiculo");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order = 21)]


        public string capacidadPasajeros
        {
            get
            {
                return this.capacidadPasajerosField;
            }
            set
            {
                if ((object.ReferenceEquals(this.capacidadPasajerosField, value) != true))
                {
                    this.capacidadPasajerosField = value;
                    this.RaisePropertyChanged("capacidadPasajeros");
                }
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
