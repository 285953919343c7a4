/*
 * Data contracts that WCF's DataContractSerializer maps to the service's XML. The Name and
 * Namespace on each attribute, not the C# names, must match the elements the service sends.
 * Answers and document parts sit under two different namespaces. Every member is a string, so
 * numbers and dates pass as text and any parsing is left to the reader.
 */
namespace DorriNix.ServiceFiscal {
    using System.Runtime.Serialization;

    // Answers of IService that no file of the service reference held, and the element types of
    // its lists. Only EnviarResponse is read by the providers.

    [DataContract(Name="EnviarResponse", Namespace="http://schemas.datacontract.org/2004/07/Services.Response")]
    public class EnviarResponse {
        /// <summary>
        /// Without an Order on DataMember, members are expected in alphabetical order of their
        /// names. An element that arrives out of that order, or under another name, is skipped and
        /// leaves its property null.
        /// </summary>
        [DataMember] public string codigo { get; set; }
        [DataMember] public string resultado { get; set; }
        [DataMember] public string mensaje { get; set; }
        [DataMember] public string cufe { get; set; }
        [DataMember] public string qr { get; set; }
        /// <summary>
        /// The reception date is kept as the text received; no date conversion happens here.
        /// </summary>
        [DataMember] public string fechaRecepcionDGI { get; set; }
        [DataMember] public string nroProtocoloAutorizacion { get; set; }
    }

    [DataContract(Name="FoliosRestantesResponse", Namespace="http://schemas.datacontract.org/2004/07/Services.Response")]
    public class FoliosRestantesResponse {
        [DataMember] public string codigo { get; set; }
        [DataMember] public string mensaje { get; set; }
    }

    [DataContract(Name="DescargaXMLResponse", Namespace="http://schemas.datacontract.org/2004/07/Services.Response")]
    public class DescargaXMLResponse {
        [DataMember] public string codigo { get; set; }
        [DataMember] public string mensaje { get; set; }
    }

    [DataContract(Name="DescargaPDFResponse", Namespace="http://schemas.datacontract.org/2004/07/Services.Response")]
    public class DescargaPDFResponse {
        [DataMember] public string codigo { get; set; }
        [DataMember] public string mensaje { get; set; }
    }

    [DataContract(Name="EnvioCorreoResponse", Namespace="http://schemas.datacontract.org/2004/07/Services.Response")]
    public class EnvioCorreoResponse {
        [DataMember] public string codigo { get; set; }
        [DataMember] public string mensaje { get; set; }
    }

    [DataContract(Name="RastreoCorreoResponse", Namespace="http://schemas.datacontract.org/2004/07/Services.Response")]
    public class RastreoCorreoResponse {
        [DataMember] public string codigo { get; set; }
        [DataMember] public string mensaje { get; set; }
    }

    /// <summary>
    /// All five identifying values are strings, so a number with leading zeros keeps them exactly
    /// as sent.
    /// </summary>
    [DataContract(Name="DatosDocumento", Namespace="http://schemas.datacontract.org/2004/07/Services.ObjComprobante.v1_0")]
    public class DatosDocumento {
        [DataMember] public string codigoSucursalEmisor { get; set; }
        [DataMember] public string numeroDocumentoFiscal { get; set; }
        [DataMember] public string puntoFacturacionFiscal { get; set; }
        [DataMember] public string tipoDocumento { get; set; }
        [DataMember] public string tipoEmision { get; set; }
    }

    /// <summary>
    /// Has no members, so whatever the element contains is not kept after deserialization.
    /// </summary>
    [DataContract(Name="Extra", Namespace="http://schemas.datacontract.org/2004/07/Services.ObjComprobante.v1_0")]
    public class Extra {
    }

    /// <summary>
    /// Serializes as a listaNumeroAceptacion element with one nroAceptacion child per string, in
    /// list order.
    /// </summary>
    [CollectionDataContract(Name="listaNumeroAceptacion", Namespace="http://schemas.datacontract.org/2004/07/Services.ObjComprobante.v1_0", ItemName="nroAceptacion")]
    public class listaNumeroAceptacion : System.Collections.Generic.List<string> {
    }

    [DataContract(Name="pagoPlazo", Namespace="http://schemas.datacontract.org/2004/07/Services.ObjComprobante.v1_0")]
    public class pagoPlazo {
        [DataMember] public string fechaVence { get; set; }
        /// <summary>
        /// The due date and amount are plain text, so their format is set by whoever fills the
        /// object.
        /// </summary>
        [DataMember] public string valor { get; set; }
    }

    [DataContract(Name="TotalOTI", Namespace="http://schemas.datacontract.org/2004/07/Services.ObjComprobante.v1_0")]
    public class TotalOTI {
        [DataMember] public string codigoTotalOTI { get; set; }
        [DataMember] public string valorTotalOTI { get; set; }
    }
}
