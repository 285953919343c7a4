/*
 * Tipos turns document-type enum values into two-digit code strings and holds two date-time format
 * patterns. The remaining classes are plain data holders. DigiLoginReturn2 carries a token with
 * its expiry and grantee as strings. The Nube classes form a tree rooted at NubeRoot, which holds
 * general information, a receiver, items, totals and referenced documents, each nesting further
 * holders for RUC, location, prices, tax, discounts, payments and retention. None of them
 * validates or initializes anything, so reference-typed properties start null and numeric ones
 * start at zero.
 */
using System;
using System.Collections.Generic;

namespace DorriNix
{
    public static class Tipos
    {
        /// <summary>
        /// Tipos de Transaccion Soportados por REC
        /// </summary>
        public enum TIPO_TRANSACCION : int
        {
            /// <summary>
            /// These numbers are the codes ConvertirAFormatoDGI emits: Factura gives "01" and
            /// factura_zona_franca gives "08", so renumbering a member changes the code produced.
            /// </summary>
            Factura = 1,
            factura_importacion = 2,
            factura_exportacion = 3,
            nota_credito = 4,
            nota_debito = 5,
            nota_credito_generica = 6,
            nota_debito_generica = 7,
            factura_zona_franca = 8
        }
        
        /// <summary>
        /// Utiliza un entero y lo convierte al formato string soportado por REC
        /// </summary>
        public static string ConvertirAFormatoDGI(int valor)
        {
            try
            {
                // PadLeft only widens: 4 becomes "04", while 12 stays "12", 123 stays "123" and -5
                // stays "-5".
                return ("" + valor).PadLeft(2, '0');
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Utiliza los Enum soportados por REC y los convierte a String mediante ConvertirAFormatoDGI(Int);
        /// </summary>
        public static string ConvertirAFormatoDGI(Enum valor)
        {
            // Convert.ToInt16 reads the enum's underlying value and throws OverflowException
            // beyond the Int16 range; the members above all lie between 1 and 8, so they convert
            // and widen to the int overload.
            return  Tipos.ConvertirAFormatoDGI (Convert.ToInt16(valor));
        }

        /// <summary>
        /// Formatos de fecha soportados por Nube
        /// </summary>
        internal const string UTIME = "yyyy-MM-ddTHH:mm:sszzz";
        /// <summary>
        /// The T is not a format specifier, so it is copied literally; UTIME adds the UTC offset
        /// through zzz as sign, hours and minutes, which UTIME_SHORT leaves out.
        /// </summary>
        internal const string UTIME_SHORT = "yyyy-MM-ddTHH:mm:ss";
    }
    
    public class DigiLoginReturn2
    {

        /// <summary>
        /// The expiry is kept as text, so any comparison against a time needs parsing first.
        /// </summary>
        public string Token { get; set; }
        public string expira_en { get; set; }
        public string otorgado_a { get; set; }

        public DigiLoginReturn2()
        {
        }
    }

    public class NubeCpbs{
        /// <summary>
        /// USEJSON_code is an auto-property while CpbsText uses an explicit backing field; both
        /// behave the same to callers.
        /// </summary>
        public string USEJSON_code{get;set;}
        string cpbsText;
        public string CpbsText {
            get { return cpbsText; }
            set { cpbsText = value; }
        }
        public NubeCpbs(){
        }
    }

    public class NubeDiscount{
        string discountText;
        public string DiscountText {
            get { return discountText; }
            set { discountText = value; }
        }
        /// <summary>
        /// A decimal amount, unlike NubeRetention, whose amount is an int.
        /// </summary>
        public decimal amount { get; set; }
        public NubeDiscount()
        {
        }
    }

    public class NubeForeign {
        public string number {get;set;}
        /// <summary>
        /// Codigo País
        /// </summary>
        public string country{get;set;}
        public NubeForeign()
        {
        }
    }

    public class NubeInformation {
        public string numeration{get;set;}
        public string billingPoint{get;set;}
        public string securityCode{get;set;}
        /// <summary>
        /// Null until assigned, like every other nested holder in these classes.
        /// </summary>
        public NubeCafe cafe{get;set;}
        /// <summary>
        /// Información adicional emision de FE
        /// </summary>
        public string information { get; set; }
        public string departureDate { get; set; }
        /// <summary>
        /// Naturaleza de la operación: Venta, Devolución
        /// </summary>
        public string nature{get;set;}
        /// <summary>
        /// These int settings read 0 when not set, while issueType and documentType are strings
        /// that read null.
        /// </summary>
        public int operationType { get; set; }
        public int destination { get; set; }
        public int receiverContainer { get; set; }
        public int saleType { get; set; }
        public int officeType { get; set; }
        public string issueType { get; set; }
        /// <summary>
        /// Tipo de Documento: Factura, Nota de Crédito, Nota de Débito, Factura Devolución
        /// </summary>
        public string documentType{get;set;}
        public NubeInformation()
        {
        }
    }

    public class NubeCafe{
        public int format { get; set; }
        public int delivery { get; set; }
        public NubeCafe() {
        }
    }

    public class NubeItbms{
        string itbmsText;
        public string ItbmsText {
            get { return itbmsText; }
            set { itbmsText = value; }
        }
        public NubeItbms()
        {
        }
    }

    public class NubeItem{
        public NubeCpbs cpbs {get;set;}
        public NubePrices prices {get;set;}
        public NubeItbms itbms{get;set;}
        /// <summary>
        /// Item number and code are strings, while ItemAmount is a decimal.
        /// </summary>
        public string number{get;set;}
        string itemCode;
        public string ItemCode {
            get { return itemCode; }
            set { itemCode = value; }
        }
        public string USEJSON_code{get;set;}
        string itemLabel;
        public string ItemLabel {
            get { return itemLabel; }
            set { itemLabel = value; }
        }
        decimal itemAmount;
        public decimal ItemAmount {
            get { return itemAmount; }
            set { itemAmount = value; }
        }
        public string elaborationDate{get;set;}
        public string expirationDate{get;set;}
        public string information{get;set;}
        public NubeItem()
        {
        }
    }

    public class NubeLocation{
        /// <summary>
        /// Codigos Provincia/Comarca: 
        /// </summary>
        public string USEJSON_code{get;set;}
        public NubeLocation()
        {
        }
    }
    
    public class NubePaymentMethod{
        /// <summary>
        /// Kept alongside the payment text and a decimal amount.
        /// </summary>
        public string otherType {get;set;}
        string paymentText;
        public string PaymentText {
            get { return paymentText; }
            set { paymentText = value; }
        }
        public decimal amount { get; set; }
        public NubePaymentMethod() {
        }
    }

    public class NubePrices{
        decimal priceValue;
        public decimal PriceValue {
            get { return priceValue; }
            set { priceValue = value; }
        }
        public decimal discount{get;set;}
        /// <summary>
        /// Transport and insurance are whole numbers, while the price and discount are decimals.
        /// </summary>
        public int transport { get; set; }
        public int insurance { get; set; }
        public NubePrices() {
        }
    }

    public class NubeReceiver{
        public NubeRuc ruc{get;set;}
        /// <summary>
        /// Codigos Provincia/Comarca
        /// </summary>
        public NubeLocation location{get;set;}
        public NubeForeign foreign{get;set;}
        /// <summary>
        /// Both lists start null, so callers must create them before adding entries.
        /// </summary>
        public List<string> telephones { get; set; }
        List<string> contacts;
        public List<string> Contacts {
            get { return contacts; }
            set { contacts = value; }
        }
        string receiverNumber;
        public string ReceiverNumber {
            get { return receiverNumber; }
            set { receiverNumber = value; }
        }
        string receiverAddress;
        public string ReceiverAddress {
            get { return receiverAddress; }
            set { receiverAddress = value; }
        }
        string receiverEmail;
        public string ReceiverEmail {
            get { return receiverEmail; }
            set { receiverEmail = value; }
        }
        public string country{get;set;}
        public string otherCountry{get;set;}
        public NubeReceiver()
        {
        }
    }

    public class NubeReferencedDocuments{
        public string emissionType { get; set; }
        string documentText;
        public string DocumentText {
            get { return documentText; }
            set { documentText = value; }
        }
        public string cufeIdentification{get;set;}
        public string otherIdentification{get;set;}
        public NubeReferencedDocuments()
        {
        }
    }

    public class NubeRetention{
        /// <summary>
        /// Both the amount and USEJSON_code are ints, so fractional amounts cannot be held here.
        /// </summary>
        public int amount { get; set; }
        public int USEJSON_code { get; set; }
        public NubeRetention() {
        }
    }

    public class NubeRoot{
        /// <summary>
        /// Backing list for Items; starts null like the other collections.
        /// </summary>
        List<NubeItem> items;
        public NubeInformation information { get; set; }
        public NubeReceiver receiver { get; set; }
        public List<NubeItem> Items {
            get { return items; }
            set { items = value; }
        }
        public NubeTotals totals { get; set; }
        public List<NubeReferencedDocuments> referencedDocuments { get; set; }
        public string idOffice{get;set;}
        public NubeRoot()
        {
        }
    }

    public class NubeRuc{
        public string ruc{get;set;}
        int rucType;
        public int RucType {
            get { return rucType; }
            set { rucType = value; }
        }
        public NubeRuc() {
        }
    }

    public class NubeTotals{
        public List<NubeDiscount> discounts {get;set;}
        public List<NubePaymentMethod> paymentMethods{get;set;}
        public NubeRetention retention{get;set;}
        /// <summary>
        /// paymentTime is an int and reads 0 when not set.
        /// </summary>
        public int paymentTime { get; set; }
        public NubeTotals() {
        }
    }
}
