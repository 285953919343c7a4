#region

using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.Serialization;

#endregion

namespace DorriNix.ServiceFFFiscal {
	[GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
	[SerializableAttribute()]
	[DebuggerStepThroughAttribute()]
	[DataContractAttribute(Name="medicina", Namespace="http://schemas.datacontract.org/2004/07/Services.ObjComprobante.v1_0")]
	public class medicina : IExtensibleDataObject, INotifyPropertyChanged {
		[NonSerialized]
		private ExtensionDataObject extensionDataField;
		
		[OptionalField()]
		private string nroLoteField;
		
		[OptionalField()]
		private string cantProductosLoteField;
		
		[global::System.ComponentModel.BrowsableAttribute(false)]
		public ExtensionDataObject ExtensionData {
			get {
				return this.extensionDataField;
			}
			set {
				this.extensionDataField = value;
			}
		}
		
		[DataMemberAttribute()]
		public string nroLote {
			get {
				return this.nroLoteField;
			}
			set {
				if ((object.ReferenceEquals(this.nroLoteField, value) != true)) {
					this.nroLoteField = value;
					this.RaisePropertyChanged("nroLote");
				}
			}
		}
		
		[DataMemberAttribute(Order=1)]
		public string cantProductosLote {
			get {
				return this.cantProductosLoteField;
			}
			set {
				if ((object.ReferenceEquals(this.cantProductosLoteField, value) != true)) {
					this.cantProductosLoteField = value;
					this.RaisePropertyChanged("cantProductosLote");
				}
			}
		}
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected void RaisePropertyChanged(string propertyName) {
			PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
			if ((propertyChanged != null)) {
				propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
	
	[GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
	[SerializableAttribute()]
	[DebuggerStepThroughAttribute()]
	[DataContractAttribute(Name="pedidoComercialItem", Namespace="http://schemas.datacontract.org/2004/07/Services.ObjComprobante.v1_0")]
	public class pedidoComercialItem : IExtensibleDataObject, INotifyPropertyChanged {
		[NonSerialized]
		private ExtensionDataObject extensionDataField;
		
		[OptionalField()]
		private string nroPedidoCompraItemField;
		
		[OptionalField()]
		private string nroItemField;
		
		[OptionalField()]
		private string infoItemField;
		
		[global::System.ComponentModel.BrowsableAttribute(false)]
		public ExtensionDataObject ExtensionData {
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
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected void RaisePropertyChanged(string propertyName) {
			PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
			if ((propertyChanged != null)) {
				propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
	
	[GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
	[SerializableAttribute()]
	[DebuggerStepThroughAttribute()]
	[CollectionDataContractAttribute(Name="listaItemOTI", Namespace="http://schemas.datacontract.org/2004/07/Services.ObjComprobante.v1_0", ItemName="oti")]
	public class listaItemOTI : System.Collections.Generic.List<OtiRate> {
	}
}
