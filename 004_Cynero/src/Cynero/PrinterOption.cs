namespace Cynero
{
    /// <summary>
    /// Document kind a driver opens, reprints or counts. Drivers name the same kind differently;
    /// each kind has one value.
    /// </summary>
    enum PrinterOption
    {
        // The zero value is the Z report (FiscalPrinterBase.PrintCopy sends "RZ" for it).
        Z = 0,
        Invoice = 1, IG_BILL = Invoice, cp_Fac = Invoice, i_Invoice = Invoice, Factura = Invoice, TCF = Invoice, boleta = Invoice, Normal = Invoice,
        CreditNote = 2, IG_CREDIT_NOTE = CreditNote, cp_Acr = CreditNote, i_CredNote = CreditNote, NotaCredito = CreditNote, nota_credito = CreditNote, Credito = CreditNote, Credit = CreditNote,
        DebitNote = 3, IG_DEBIT_NOTE = DebitNote, cp_Deb = DebitNote, Debit = DebitNote,
        NonFiscal = 4,
        Duplicate = 5
    }

    /// <summary>
    /// Value read back from the printer with GetField.
    /// </summary>
    enum PrinterCommand
    {
        LastInvoice = 0, InvoiceNumber = LastInvoice, i_Invoice = LastInvoice,
        LastCreditNote = 1, CreditNoteNumber = LastCreditNote, i_CredNote = LastCreditNote,
        LastDebitNote = 2, DebitNoteNumber = LastDebitNote, i_DebNote = LastDebitNote,
        TerminalId = 3, MachineNumber = TerminalId, i_Tel = TerminalId,
        Cashier = 4, TaxId = Cashier, i_Rnc = Cashier,
        Code = 5, DailyClosureCounter = Code,
        Serial = 6, Model = Serial,
        ItemCount = 7, ArticleCount = ItemCount,
        PaymentCount = 8, PaymentsMade = PaymentCount
    }

    /// <summary>
    /// Customer kind of the document (SaveReceipt). The invoice file gives it as the tax regime
    /// code: 01-1 natural taxpayer, 01-2 legal taxpayer, 02 final consumer, 03 government,
    /// 04 foreign, 05 special.
    /// </summary>
    enum PrinterStatus
    {
        NaturalTaxpayer = 0, Ready = NaturalTaxpayer, Nat = NaturalTaxpayer, niguno = NaturalTaxpayer, Fisica = NaturalTaxpayer, Person = NaturalTaxpayer, cedula = NaturalTaxpayer, Regular = NaturalTaxpayer, Normal = NaturalTaxpayer, DOCSPOS = NaturalTaxpayer,
        LegalTaxpayer = 1, Busy = LegalTaxpayer, Jur = LegalTaxpayer, rif = LegalTaxpayer, RUC = LegalTaxpayer, Company = LegalTaxpayer, ContribuyenteJuridico = LegalTaxpayer, ruc = LegalTaxpayer, consumidorFinal = LegalTaxpayer, DOCCRED = LegalTaxpayer,
        FinalConsumer = 2, Error = FinalConsumer, Cte = FinalConsumer, cpf = FinalConsumer, DatosConsumidorFinal = FinalConsumer, ContribuyenteFinal = FinalConsumer, consumidor_final = FinalConsumer, cc = FinalConsumer, vacio = FinalConsumer, DOCNCFBScrpD = FinalConsumer,
        Government = 3, Offline = Government, Gob = Government, _rif = Government, Consumidor = Government, DOCDFStatic = Government,
        Foreign = 4, CoverOpen = Foreign, Ext = Foreign, exterior = Foreign, Extranjero = Foreign, Foreigner = Foreign, pasaporte = Foreign, DOCMisStatic = Foreign,
        Special = 5, PaperOut = Special, DOCWeb = Special
    }
}
