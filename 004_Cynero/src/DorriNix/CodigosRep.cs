/*
 * Defines the object model that XmlSerializer reads and writes for an electronic invoice document,
 * with FeDocument as the root element. FeDocument holds one header (rFEGDGen), a repeated item
 * list, totals, two commercial-order blocks, log and delivery blocks, and a signature in the XML
 * digital-signature namespace. The header in turn holds receiver, original-document and
 * authorized-XML blocks. Taxpayer identifiers and locations each use one shared type wherever they
 * appear. Properties only pass values to their backing fields, so nothing is checked or derived
 * here; RepresentacionGraficaBuilder fills an instance in memory and reads it back to render it.
 */
namespace DorriNix {
    using System.Xml.Serialization;

    /// <summary>
    /// Serialized as the document's root element, in the same namespace as its children;
    /// IsNullable=false declares that root as not nillable, and AnonymousType=true keeps the type
    /// from appearing as a named complex type in a generated schema.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://dgi-fep.mef.gob.pa")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://dgi-fep.mef.gob.pa", IsNullable=false)]
    public class FeDocument {
        
        /// <summary>
        /// A value type, so XmlSerializer always writes it; an instance that never had it set emits
        /// 0.
        /// </summary>
        private decimal dVerFormField;
        
        private string dIdField;
        
        /// <summary>
        /// Backs myHeader; addHeader in RepresentacionGraficaBuilder assigns a fresh rFEGDGen on
        /// each call, replacing any earlier header.
        /// </summary>
        private rFEGDGen gDGenField;
        
        /// <summary>
        /// Stays null until the first AddItem call creates it; CrearHtml treats null as an empty
        /// list.
        /// </summary>
        private System.Collections.Generic.List<rFEGItem> gItemField;
        
        /// <summary>
        /// Backs myTotals; addTotals creates it and addPayment dereferences it, so payments can
        /// only be recorded after totals exist.
        /// </summary>
        private DocumentTotals gTotField;
        
        private CommercialOrderIr gPedComIrField;
        
        private CommercialOrderGl gPedComGlField;
        
        private rFEGInfoLog gInfoLogField;
        
        private rFEGLcEntr gLcEntrField;
        
        /// <summary>
        /// Backs Signature, the one member written in a different XML namespace from the rest of
        /// the document.
        /// </summary>
        private Signature signatureField;
        
        private rFEGNoFirm gNoFirmField;

        public decimal dVerForm {
            get {
                return this.dVerFormField;
            }
            set {
                this.dVerFormField = value;
            }
        }

        /// <summary>
        /// With no XmlElement attribute the serializer names the element after the property, so the
        /// header is written as myHeader, not after its backing field.
        /// </summary>
        public rFEGDGen myHeader {
            get {
                return this.gDGenField;
            }
            set {
                this.gDGenField = value;
            }
        }

        /// <summary>
        /// XmlElement on a list makes each entry a sibling gItem element directly under the root,
        /// with no wrapper element: three items give three gItem elements, and a null list writes
        /// none.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("gItem")]
        public System.Collections.Generic.List<rFEGItem> gItem {
            get {
                return this.gItemField;
            }
            set {
                this.gItemField = value;
            }
        }

        /// <summary>
        /// Holds the item count, amounts, payments and the running change value that addTotals and
        /// addPayment keep.
        /// </summary>
        public DocumentTotals myTotals {
            get {
                return this.gTotField;
            }
            set {
                this.gTotField = value;
            }
        }

        public CommercialOrderIr CommercialOrderIr {
            get {
                return this.gPedComIrField;
            }
            set {
                this.gPedComIrField = value;
            }
        }

        public CommercialOrderGl CommercialOrderGl {
            get {
                return this.gPedComGlField;
            }
            set {
                this.gPedComGlField = value;
            }
        }

        public rFEGInfoLog gInfoLog {
            get {
                return this.gInfoLogField;
            }
            set {
                this.gInfoLogField = value;
            }
        }

        public rFEGLcEntr gLcEntr {
            get {
                return this.gLcEntrField;
            }
            set {
                this.gLcEntrField = value;
            }
        }

        /// <summary>
        /// Only this member overrides the namespace, placing the signature element in the XML
        /// digital-signature namespace while its siblings stay in the document namespace.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.w3.org/2000/09/xmldsig#")]
        public Signature Signature {
            get {
                return this.signatureField;
            }
            set {
                this.signatureField = value;
            }
        }

        public rFEGNoFirm gNoFirm {
            get {
                return this.gNoFirmField;
            }
            set {
                this.gNoFirmField = value;
            }
        }
    }

    /// <summary>
    /// Header block, reached through FeDocument.myHeader; addHeader sets only the document type,
    /// date, number, receiver, comments, document letter and, when given, the original CUFE and
    /// receiver RUC.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://dgi-fep.mef.gob.pa")]
    public class rFEGDGen {
        
        /// <summary>
        /// Exposed as Environment; as a byte it is always serialized and reads 0 when left unset.
        /// </summary>
        private byte iAmbField;
        
        private string iTpEmisField;
        
        /// <summary>
        /// This contingency date and the departure date below are strings, so they are written
        /// exactly as stored, unlike myFechaEm, which the serializer formats as an xs:dateTime
        /// value.
        /// </summary>
        private string dFechaContField;
        
        private string dMotContField;
        
        /// <summary>
        /// Holds the two-digit document-type code from Tipos.ConvertirAFormatoDGI; addHeader stores
        /// "04" for a credit note and "01" otherwise.
        /// </summary>
        private string iDocField;
        
        private string dNroDFField;
        
        private string dPtoFacDFField;
        
        /// <summary>
        /// Backs SecurityCode; addHeader does not set it, so it stays null unless another caller
        /// fills it.
        /// </summary>
        private string dSegField;
        
        /// <summary>
        /// CrearHtml renders this value with the pattern dd/MM/yyyy HH:mm:ss.
        /// </summary>
        private System.DateTime dFechaEmField;
        
        private string dFechaSalidaField;
        
        private string iNatOpField;
        
        /// <summary>
        /// This and the following byte fields are value types, so each is written on every
        /// serialization and reads 0 when left unset.
        /// </summary>
        private byte iTipoOpField;
        
        private byte iDestField;
        
        private byte iFormCAFEField;
        
        private byte iEntCAFEField;
        
        private byte dEnvFEField;
        
        private byte iProGenField;
        
        private byte iTipoTranVentaField;
        
        private string dInfEmFEField;
        
        private rFEGDGenGEmis gEmisField;
        
        private rFEGDGenGDatRec gDatRecField;
        
        private rFEGDGenGAutXML gAutXMLField;
        
        private rFEGDGenGDFRef gDFRefField;
        
        /// <summary>
        /// A public field rather than a property; XmlSerializer still writes public fields, so this
        /// value is serialized as its own element. addHeader copies the caller's document letter
        /// here.
        /// </summary>
        public string myDocumentLetter;

        public byte Environment {
            get {
                return this.iAmbField;
            }
            set {
                this.iAmbField = value;
            }
        }

        public string iTpEmis {
            get {
                return this.iTpEmisField;
            }
            set {
                this.iTpEmisField = value;
            }
        }

        public string dFechaCont {
            get {
                return this.dFechaContField;
            }
            set {
                this.dFechaContField = value;
            }
        }

        public string dMotCont {
            get {
                return this.dMotContField;
            }
            set {
                this.dMotContField = value;
            }
        }

        public string myDoc {
            get {
                return this.iDocField;
            }
            set {
                this.iDocField = value;
            }
        }

        /// <summary>
        /// Document number, rendered unchanged into the #numero placeholder by CrearHtml.
        /// </summary>
        public string myNumberFac {
            get {
                return this.dNroDFField;
            }
            set {
                this.dNroDFField = value;
            }
        }

        public string InvoicePoint {
            get {
                return this.dPtoFacDFField;
            }
            set {
                this.dPtoFacDFField = value;
            }
        }

        public string SecurityCode {
            get {
                return this.dSegField;
            }
            set {
                this.dSegField = value;
            }
        }

        public System.DateTime myFechaEm {
            get {
                return this.dFechaEmField;
            }
            set {
                this.dFechaEmField = value;
            }
        }

        public string dFechaSalida {
            get {
                return this.dFechaSalidaField;
            }
            set {
                this.dFechaSalidaField = value;
            }
        }

        public string OperationNature {
            get {
                return this.iNatOpField;
            }
            set {
                this.iNatOpField = value;
            }
        }

        public byte iTipoOp {
            get {
                return this.iTipoOpField;
            }
            set {
                this.iTipoOpField = value;
            }
        }

        public byte iDest {
            get {
                return this.iDestField;
            }
            set {
                this.iDestField = value;
            }
        }

        public byte iFormCAFE {
            get {
                return this.iFormCAFEField;
            }
            set {
                this.iFormCAFEField = value;
            }
        }

        public byte iEntCAFE {
            get {
                return this.iEntCAFEField;
            }
            set {
                this.iEntCAFEField = value;
            }
        }

        public byte dEnvFE {
            get {
                return this.dEnvFEField;
            }
            set {
                this.dEnvFEField = value;
            }
        }

        public byte iProGen {
            get {
                return this.iProGenField;
            }
            set {
                this.iProGenField = value;
            }
        }

        public byte iTipoTranVenta {
            get {
                return this.iTipoTranVentaField;
            }
            set {
                this.iTipoTranVentaField = value;
            }
        }

        /// <summary>
        /// Free-text comments; CrearHtml passes them with a width of 40 so they are broken into
        /// several lines joined by line breaks.
        /// </summary>
        public string myComentarios {
            get {
                return this.dInfEmFEField;
            }
            set {
                this.dInfEmFEField = value;
            }
        }

        /// <summary>
        /// addHeader always creates this receiver, so CrearHtml can read its name without a null
        /// check.
        /// </summary>
        public rFEGDGenGDatRec myClient {
            get {
                return this.gDatRecField;
            }
            set {
                this.gDatRecField = value;
            }
        }

        /// <summary>
        /// Null unless addHeader gets a non-empty original CUFE; a null value makes CrearHtml drop
        /// the origen area of the template.
        /// </summary>
        public rFEGDGenGDFRef myOrigFact {
            get {
                return this.gDFRefField;
            }
            set {
                this.gDFRefField = value;
            }
        }

        public rFEGDGenGAutXML gAutXML {
            get {
                return this.gAutXMLField;
            }
            set {
                this.gAutXMLField = value;
            }
        }
    }

    /// <summary>
    /// Issuer block: RUC, name, branch, coordinates, address, location, phone and email, each a
    /// plain stored value.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://dgi-fep.mef.gob.pa")]
    public class rFEGDGenGEmis {
        private rFEGDGenGDatRecGRucRec gRucEmiField;
        
        private string dNombEmField;
        
        private string dSucEmField;
        
        private string dCoordEmField;
        
        private string dDirecEmField;
        
        private rFEGDGenGEmisGUbiEm gUbiEmField;
        
        private string dTfnEmField;
        
        private string dCorElectEmiField;

        /// <summary>
        /// Uses the same identifier type as the receiver and the authorized-XML block.
        /// </summary>
        public rFEGDGenGDatRecGRucRec IssuerRuc {
            get {
                return this.gRucEmiField;
            }
            set {
                this.gRucEmiField = value;
            }
        }

        public string dNombEm {
            get {
                return this.dNombEmField;
            }
            set {
                this.dNombEmField = value;
            }
        }

        public string IssuerBranch {
            get {
                return this.dSucEmField;
            }
            set {
                this.dSucEmField = value;
            }
        }

        public string dCoordEm {
            get {
                return this.dCoordEmField;
            }
            set {
                this.dCoordEmField = value;
            }
        }

        public string dDirecEm {
            get {
                return this.dDirecEmField;
            }
            set {
                this.dDirecEmField = value;
            }
        }

        /// <summary>
        /// Shares rFEGDGenGEmisGUbiEm with the receiver's location, so both serialize with the same
        /// child elements.
        /// </summary>
        public rFEGDGenGEmisGUbiEm IssuerLocationInfo {
            get {
                return this.gUbiEmField;
            }
            set {
                this.gUbiEmField = value;
            }
        }

        public string IssuerPhone {
            get {
                return this.dTfnEmField;
            }
            set {
                this.dTfnEmField = value;
            }
        }

        public string dCorElectEmi {
            get {
                return this.dCorElectEmiField;
            }
            set {
                this.dCorElectEmiField = value;
            }
        }
    }

    /// <summary>
    /// Wraps a single external identifier so it serializes as a nested element with its own child
    /// rather than as a plain string.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://dgi-fep.mef.gob.pa")]
    public class gIdExtType {
        
        private string dIdExtField;

        public string ExternalId {
            get {
                return this.dIdExtField;
            }
            set {
                this.dIdExtField = value;
            }
        }
    }

    /// <summary>
    /// A location code plus three further text fields, all kept as strings so codes keep any
    /// leading zeros.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://dgi-fep.mef.gob.pa")]
    public class rFEGDGenGEmisGUbiEm {
        
        private string dCodUbiField;
        
        private string dCorregField;
        
        private string dDistrField;
        
        private string dProvField;

        public string LocationCode {
            get {
                return this.dCodUbiField;
            }
            set {
                this.dCodUbiField = value;
            }
        }

        public string dCorreg {
            get {
                return this.dCorregField;
            }
            set {
                this.dCorregField = value;
            }
        }

        public string dDistr {
            get {
                return this.dDistrField;
            }
            set {
                this.dDistrField = value;
            }
        }

        public string dProv {
            get {
                return this.dProvField;
            }
            set {
                this.dProvField = value;
            }
        }
    }

    /// <summary>
    /// Receiver block; addHeader sets only its name and, when given, its RUC.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://dgi-fep.mef.gob.pa")]
    public class rFEGDGenGDatRec {
        
        private string iTipoRecField;
        
        private rFEGDGenGDatRecGRucRec gRucRecField;
        
        private string dNombRecField;
        
        private string dDirecRecField;
        
        private string dTfnRecField;
        
        private string dCorElectRecField;
        
        private string cPaisRecField;
        
        private rFEGDGenGEmisGUbiEm gUbiRecField;
        
        private gIdExtType gIdExtField;

        public string iTipoRec {
            get {
                return this.iTipoRecField;
            }
            set {
                this.iTipoRecField = value;
            }
        }

        /// <summary>
        /// Created by addHeader only when the client RUC is not the empty string; a null RUC still
        /// passes that test, while a null object here makes CrearHtml remove the ruc area.
        /// </summary>
        public rFEGDGenGDatRecGRucRec myRUCObj {
            get {
                return this.gRucRecField;
            }
            set {
                this.gRucRecField = value;
            }
        }

        public string myName {
            get {
                return this.dNombRecField;
            }
            set {
                this.dNombRecField = value;
            }
        }

        public string dDirecRec {
            get {
                return this.dDirecRecField;
            }
            set {
                this.dDirecRecField = value;
            }
        }

        public rFEGDGenGEmisGUbiEm gUbiRec {
            get {
                return this.gUbiRecField;
            }
            set {
                this.gUbiRecField = value;
            }
        }

        /// <summary>
        /// Serializes as an ExternalId element wrapping gIdExtType's own ExternalId element.
        /// </summary>
        public gIdExtType ExternalId {
            get {
                return this.gIdExtField;
            }
            set {
                this.gIdExtField = value;
            }
        }

        public string ReceiverPhone {
            get {
                return this.dTfnRecField;
            }
            set {
                this.dTfnRecField = value;
            }
        }

        public string dCorElectRec {
            get {
                return this.dCorElectRecField;
            }
            set {
                this.dCorElectRecField = value;
            }
        }

        public string cPaisRec {
            get {
                return this.cPaisRecField;
            }
            set {
                this.cPaisRecField = value;
            }
        }
    }

    /// <summary>
    /// One identifier type reused for issuer, receiver and authorized-XML RUCs, so a change here
    /// alters all three.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://dgi-fep.mef.gob.pa")]
    public class rFEGDGenGDatRecGRucRec {
        
        /// <summary>
        /// addHeader leaves this at 0; as a byte it is written either way.
        /// </summary>
        private byte dTipoRucField;
        
        private string dRucField;
        
        private string dDVField;

        public byte dTipoRuc {
            get {
                return this.dTipoRucField;
            }
            set {
                this.dTipoRucField = value;
            }
        }

        /// <summary>
        /// Kept as a string so the number is written verbatim, including any hyphens or leading
        /// zeros.
        /// </summary>
        public string RucNumber {
            get {
                return this.dRucField;
            }
            set {
                this.dRucField = value;
            }
        }

        public string VerifierDigit {
            get {
                return this.dDVField;
            }
            set {
                this.dDVField = value;
            }
        }
    }

    /// <summary>
    /// Wraps one RUC for the authorized-XML block, reached through rFEGDGen.gAutXML.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://dgi-fep.mef.gob.pa")]
    public class rFEGDGenGAutXML {
        
        private rFEGDGenGDatRecGRucRec gRucAutXMLField;

        public rFEGDGenGDatRecGRucRec gRucAutXML {
            get {
                return this.gRucAutXMLField;
            }
            set {
                this.gRucAutXMLField = value;
            }
        }
    }
}
