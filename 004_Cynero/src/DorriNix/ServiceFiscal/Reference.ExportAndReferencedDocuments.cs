using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace DorriNix.ServiceFiscal
{
    [Serializable]
    [DataContract(Name = "datosFacturaExportacion", Namespace = "http://schemas.datacontract.org/2004/07/Services.ObjComprobante.v1_0")]
    [DebuggerStepThrough]
    [GeneratedCode("System.Runtime.Serialization", "3.0.0.0")]
    public class datosFacturaExportacion : IExtensibleDataObject, INotifyPropertyChanged
    {
        [NonSerialized]
        private ExtensionDataObject extensionDataField;

        [OptionalField]
        private string condicionesEntregaField;

        [OptionalField]
        private string monedaOperExportacionField;

        [OptionalField]
        private string monedaOperExportacionNonDefField;

        [OptionalField]
        private string tipoDeCambioField;

        [OptionalField]
        private string montoMonedaExtranjeraField;

        [OptionalField]
        private string puertoEmbarqueField;

        [Browsable(false)]
        public ExtensionDataObject ExtensionData
        {
            get { return this.extensionDataField; }
            set { this.extensionDataField = value; }
        }

        [DataMember]
        public string condicionesEntrega
        {
            get { return this.condicionesEntregaField; }
            set
            {
                if (!object.ReferenceEquals(this.condicionesEntregaField, value))
                {
                    this.condicionesEntregaField = value;
                    this.RaisePropertyChanged("condicionesEntrega");
                }
            }
        }

        [DataMember]
        public string monedaOperExportacion
        {
            get { return this.monedaOperExportacionField; }
            set
            {
                if (!object.ReferenceEquals(this.monedaOperExportacionField, value))
                {
                    this.monedaOperExportacionField = value;
                    this.RaisePropertyChanged("monedaOperExportacion");
                }
            }
        }

        [DataMember]
        public string monedaOperExportacionNonDef
        {
            get { return this.monedaOperExportacionNonDefField; }
            set
            {
                if (!object.ReferenceEquals(this.monedaOperExportacionNonDefField, value))
                {
                    this.monedaOperExportacionNonDefField = value;
                    this.RaisePropertyChanged("monedaOperExportacionNonDef");
                }
            }
        }

        [DataMember]
        public string tipoDeCambio
        {
            get { return this.tipoDeCambioField; }
            set
            {
                if (!object.ReferenceEquals(this.tipoDeCambioField, value))
                {
                    this.tipoDeCambioField = value;
                    this.RaisePropertyChanged("tipoDeCambio");
                }
            }
        }

        [DataMember(Order = 4)]
        public string montoMonedaExtranjera
        {
            get { return this.montoMonedaExtranjeraField; }
            set
            {
                if (!object.ReferenceEquals(this.montoMonedaExtranjeraField, value))
                {
                    this.montoMonedaExtranjeraField = value;
                    this.RaisePropertyChanged("montoMonedaExtranjera");
                }
            }
        }

        [DataMember(Order = 5)]
        public string puertoEmbarque
        {
            get { return this.puertoEmbarqueField; }
            set
            {
                if (!object.ReferenceEquals(this.puertoEmbarqueField, value))
                {
                    this.puertoEmbarqueField = value;
                    this.RaisePropertyChanged("puertoEmbarque");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [Serializable]
    [CollectionDataContract(Name = "listaDocsFiscalReferenciados", Namespace = "http://schemas.datacontract.org/2004/07/Services.ObjComprobante.v1_0", ItemName = "docFiscalReferenciado")]
    [DebuggerStepThrough]
    [GeneratedCode("System.Runtime.Serialization", "3.0.0.0")]
    public class listaDocsFiscalReferenciados : List<docFiscalReferenciado>
    {
    }

    [Serializable]
    [CollectionDataContract(Name = "listaAutorizadosDescargaFEyEventos", Namespace = "http://schemas.datacontract.org/2004/07/Services.ObjComprobante.v1_0", ItemName = "autorizadoDescargaFEyEventos")]
    [DebuggerStepThrough]
    [GeneratedCode("System.Runtime.Serialization", "3.0.0.0")]
    public class listaAutorizadosDescargaFEyEventos : List<AutorizadoDescargaFEyEventos>
    {
    }

    [Serializable]
    [GeneratedCode("System.Runtime.Serialization", "3.0.0.0")]
    [DebuggerStepThrough]
    [DataContract(Name = "docFiscalReferenciado", Namespace = "http://schemas.datacontract.org/2004/07/Services.ObjComprobante.v1_0")]
    public class docFiscalReferenciado : IExtensibleDataObject, INotifyPropertyChanged
    {
        [NonSerialized]
        private ExtensionDataObject extensionDataField;

        [OptionalField]
        private string fechaEmisionDocFiscalReferenciadoField;

        [OptionalField]
        private string cufeFEReferenciadaField;

        [OptionalField]
        private string nroFacturaPapelField;

        [OptionalField]
        private string nroFacturaImpFiscalField;

        [Browsable(false)]
        public ExtensionDataObject ExtensionData
        {
            get { return this.extensionDataField; }
            set { this.extensionDataField = value; }
        }

        [DataMember]
        public string fechaEmisionDocFiscalReferenciado
        {
            get { return this.fechaEmisionDocFiscalReferenciadoField; }
            set
            {
                if (!object.ReferenceEquals(this.fechaEmisionDocFiscalReferenciadoField, value))
                {
                    this.fechaEmisionDocFiscalReferenciadoField = value;
                    this.RaisePropertyChanged("fechaEmisionDocFiscalReferenciado");
                }
            }
        }

        [DataMember(Order = 1)]
        public string cufeFEReferenciada
        {
            get { return this.cufeFEReferenciadaField; }
            set
            {
                if (!object.ReferenceEquals(this.cufeFEReferenciadaField, value))
                {
                    this.cufeFEReferenciadaField = value;
                    this.RaisePropertyChanged("cufeFEReferenciada");
                }
            }
        }

        [DataMember(Order = 2)]
        public string nroFacturaPapel
        {
            get { return this.nroFacturaPapelField; }
            set
            {
                if (!object.ReferenceEquals(this.nroFacturaPapelField, value))
                {
                    this.nroFacturaPapelField = value;
                    this.RaisePropertyChanged("nroFacturaPapel");
                }
            }
        }

        [DataMember(Order = 3)]
        public string nroFacturaImpFiscal
        {
            get { return this.nroFacturaImpFiscalField; }
            set
            {
                if (!object.ReferenceEquals(this.nroFacturaImpFiscalField, value))
                {
                    this.nroFacturaImpFiscalField = value;
                    this.RaisePropertyChanged("nroFacturaImpFiscal");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
