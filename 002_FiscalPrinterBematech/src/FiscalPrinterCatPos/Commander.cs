namespace FiscalPrinterCatPos{
	/// <summary>
	/// Single-byte command codes. The enum is int-backed, but every value fits in a byte, so a cast
	/// to byte loses nothing. The values are not contiguous, so check a received code with
	/// Enum.IsDefined rather than by range.
	/// </summary>
	public enum Commander : int {

       /// <summary>
       /// No member is 0, so default(Commander) is not a valid command.
       /// </summary>
       ClearDisplay               = 0x21, /*!<Clear display */
       ShowLowerLine              = 0x23, /*!<Show lower display line */
       OpenNonFisReceipt          = 0x26, /*!<Open a non-fiscal receipt */
       CloseNonFisReceipt         = 0x27, /*!<Close a non-fiscal receipt */
       PrintNonFisFreeText        = 0x2A, /*!<Print a non-fiscal text line */
       ProgramTail                = 0x2B, /*!<Program print at the end of the receipt */
       FaperFeed                  = 0x2C, /*!<Paper feed */
       CutPaper                   = 0x2E, /*!<Cut paper */
       ShowUpperLine              = 0x2F, /*!<Show upper display line */
       OpenFiscalReceipt          = 0x30, /*!<Open a fiscal receipt */
       SaleDepart                 = 0x31, /*!<Fiscal receipt line */
       ActiveVatRates             = 0x32, /*!<Active VAT rates */
       Subtotal                   = 0x33, /*!<Subtotal */
       Payment                    = 0x35, /*!<Payment command */
       PrintFreeFiscalText        = 0x36, /*!<Print free text on the fiscal receipt*/
       /// <summary>
       /// EC and CloseFiscalReceipt share a description but are separate codes, so choose by value.
       /// </summary>
       EC                         = 0x37, /*!<Close Fiscal receipt */
       CloseFiscalReceipt         = 0x38, /*!<Close Fiscal receipt */
       SalePlu                    = 0x3A, /*!<Sale order for PLU*/
       AllVoid                    = 0x3C, /*!<Cancel Fiscal receipt */
       SetDateTime                = 0x3D, /*!<Set date & time */
       ReadDateTime               = 0x3E, /*!<Read date & time */
       LastFiscalEntryInfo        = 0x40, /*!<Read last fiscal entry information */
       DailyTaxTurnover           = 0x41, /*!<Report on daily VAT turnover*/
       FMFreeEntry                = 0x44, /*!<Fiscal memory free entry */
       PrintReports               = 0x45, /*!<Print reports */
       CashInOut                  = 0x46, /*!<Cash In/Out */
       PrintDiagnInfo             = 0x47, /*!<Print diagnostic information */
       Fiscalization              = 0x48, /*!<Fiscalization */
       OperateDepart              = 0x49, /*!<Operate department */
       ReadStatus                 = 0x4A, /*!<Read Status of printer*/
       OperateCustomer            = 0x4B, /*!<Operate customer */
       FiscalReceiptStatus        = 0x4C, /*!<Fiscal Receipt status */
       RegisterEJ                 = 0x4D, /*!<Read Electronic Journal status*/
       PlaySound                  = 0x50, /*!<Play a sound */
       Clear                      = 0x52, /*!<Clear a printer status word */
       ReadLastFiscalDate         = 0x56, /*!<Read last fiscal date */
       ReadDepTurnover            = 0x58, /*!<Report on department turnover */
       FMTest                     = 0x59, /*!<Fiscal memory test */
       ReadDiagnInfo              = 0x5A, /*!<Read diagnostic information */
       ProgramRIFNumber           = 0x5B, /*!<Program RIF No*/
       PrintDivideLine            = 0x5C, /*!<Print a divide line */
       FMRepByDate                = 0x5E, /*!<Fiscal memory read by date */
       FMRepByNo                  = 0x5F, /*!<Fiscal memory read by z report range */
       ProgramVatRate             = 0x60, /*!<Program VAT rates*/
       ReadVatRate                = 0x61, /*!<Read VAT Rates*/
       ReadFiscalNumber           = 0x63, /*!<Read fiscal number */
       ProgramClerkPasswd         = 0x65, /*!<Program clerk password */
       ClerkLogin                 = 0x66, /*!<Login clerk*/
       CurReceiptInfo             = 0x67, /*!<Current receipt information */
       OpenDrawer                 = 0x6A, /*!<Cash-drawer open */
       OperatePlu                 = 0x6B, /*!<Operate PLU */
       OtherDailyInfo             = 0x6E, /*!<Read other information for day */
       PrintPluReport             = 0x6F, /*!<Print PLU report*/
       ReadClerkTurnover          = 0x70, /*!<Read clerk activity for report*/
       ReadFMBlock                = 0x74, /*!<Read data in fiscal memory on daily base*/
       ReadDeviceInfo             = 0x7B, /*!<Read device information */
       StampOperations            = 0x7F, /*!<Stamp operations */
       /// <summary>
       /// The last three values are above 0x7F and would turn negative as sbyte, so cast them to
       /// byte.
       /// </summary>
       ProgramLogo                = 0xcb,
       Discount                   = 0xFC, /*!<Discount */
       ReadWritePara              = 0xFF, /*!<Read/Write parameter*/

       // Names the CatPos driver uses for the same commands.
       CAT_CbOpenDrawer           = OpenDrawer,
       CAT_CbCancel               = AllVoid,
       CAT_CbOpenNonFiscalDoc     = OpenNonFisReceipt,
       CAT_CbPrintNonFiscalText   = PrintNonFisFreeText,
       CAT_CbCloseNonFiscalDoc    = CloseNonFisReceipt,
       CAT_CbGetInformation       = ReadDeviceInfo,
       CAT_CbOpenFiscalDoc        = OpenFiscalReceipt,
       CAT_CbAddTextLine          = PrintFreeFiscalText,
       CAT_CbAddItem              = SaleDepart,
       CAT_CbMAssociatedInvoices  = Subtotal,
       CAT_CbGlobalAdjustment     = Discount,
       CAT_CbClosePayment         = Payment,
       CAT_CbCloseFiscalDoc       = CloseFiscalReceipt,
       CAT_CbPrintZReport         = PrintReports,
   }
}
