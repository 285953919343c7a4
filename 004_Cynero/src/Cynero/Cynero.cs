/*
 * Adapts two families of TfhkaNet fiscal printer classes, the IF.PA and IF.VE Tfhka types, to the
 * shared PrinterDriverBase contract. Each driver creates its printer object in CreatePrinter and
 * sets command prefixes and layout numbers in InitializePrinter. It answers queries from a cached
 * S1 status, which ClearPrinterData drops so that the next GetPrinterValue call reads it again.
 * The subclasses mostly change one inherited flag in their constructors. The tally driver instead
 * rewraps the inherited lines list to a configured width before handing the document to the base
 * printing routine.
 */
using System;
using System.IO.Ports;
using System.Windows.Forms;

using Iris;
using Norletia;

using Cynero;

using TfhkaNet.IF;
using TfhkaNet.IF.PA;

namespace Cynero
{
    // HKA

    class PaPrinterDriver : PrinterDriverBase
    {
        /// <summary>
        /// Clears the static shared printer reference and keeps the new PA instance in paPrinter,
        /// which every other PA call in this class goes through.
        /// </summary>
        internal override TfhkaCommon CreatePrinter()
        {
            sharedPrinter = null;
            return paPrinter = new TfhkaNet.IF.PA.Tfhka();
        }

        internal override void ClearPrinterData()
        {
            paStatus = null;
        }

        /// <summary>
        /// Reads S2 data from the printer on every call instead of using the cached S1 status, so
        /// the amount reflects the printer at the moment of the call.
        /// </summary>
        internal override decimal GetAmountPayable()
        {
            TfhkaNet.IF.PA.S2PrinterData data = paPrinter.GetS2APrinterData();
            decimal amount = (decimal)data.AmountPayable;

            return amount;
        }

        internal override object GetPrinterValue(PrinterQuery Type)
        {
            // Makes at most two attempts and stops at the first non-null status. A thrown
            // exception is logged and counts as a failed attempt. The result stays cached until
            // ClearPrinterData sets it back to null.
            if (paStatus == null)
            {
                for (int i = 0; i < 2; i++)
                {
                    try
                    {
                        paStatus = paPrinter.GetS1PrinterData();
                        if (paStatus != null) break;
                    }
                    catch (Exception ex)
                    {
                        FenviNia.ServiceHelper.Log(ex.Message);
                    }
                }
            }

            // The empty string is returned both when the status could not be read and when the
            // query type is not handled below, so callers cannot tell these cases apart by the
            // value.
            if (paStatus == null) return "";

            if (Type == PrinterQuery.FiscalNotaCredito)
            {
                return paStatus.LastCreditNoteNumber;
            }
            else if (Type == PrinterQuery.FiscalNotaDebito)
            {
                return paStatus.LastDebitNoteNumber;
            }
            else if (Type == PrinterQuery.FiscalFactura)
            {
                return paStatus.LastInvoiceNumber;
            }
            else if (Type == PrinterQuery.FiscalSerial)
            {
                return paStatus.RegisteredMachineNumber;
            }
            else if (Type == PrinterQuery.FiscalRuc)
            {
                return paStatus.RUC;
            }
            else
            {
                return "";
            }
        }

        public PaPrinterDriver()
            : base()
        {
        }

        internal override void InitializePrinter(string serialPort, PrinterCommandMode Title21, bool ForceHasa)
        {
            // Both parameters are ignored here. Only inherited command prefixes and layout numbers
            // are set, and layoutSetting2 is left as it was, unlike in the VE driver.
            clientIdCommand = "jR";
            clientNameCommand = "jS";
            infoLineCommand = "j";
            invoiceReferenceCommand = "jF";

            extendedCommands = true;
            layoutSetting1 = 1;
            layoutSetting3 = 5;
            layoutSetting4 = 9;
            layoutSetting5 = 16;
            layoutSetting6 = 12;
            layoutSetting7 = 3;
            layoutSetting8 = 4;
        }
    }

    class PaPrinterDriverAlternate : PaPrinterDriver
    {
        internal PaPrinterDriverAlternate()
            : base()
        {
            // This flag, set after the base constructor has run, is the only difference from
            // PaPrinterDriver.
            alternateMode = true;
        }
    }

    class TallyLinePrinterDriver : PaPrinterDriver
    {
        internal TallyLinePrinterDriver()
            : base()
        {
            tallyMode = true;
        }

        internal override bool PrintTallyDocument(
            string debitOrCredit,
            string numeroFactura,
            string numeroControl,
            string rifCliente,
            DateTime fechaFactura,
            string modelo,
            string descripcion,
            string cantidad,
            bool exento,
            bool descuento,
            PrintRequest VATRate,
            decimal montoDescuento
        )
        {
            // The body width comes from the tallyLen setting, and an empty value falls back to 39.
            // int.Parse throws on a non-numeric setting.
            string tl = Norletia.ConfigReader.GetSetting("tallyLen");
            if (tl == "") tl = "39";

            tallyLineLength = int.Parse(tl);

            tl = Norletia.ConfigReader.GetSetting("tallyLenHeader");
            if (tl == "") tl = "39";
            // The header width also falls back to 39, and the extraTallyHeader flag replaces any
            // configured value with 64.
            if (Norletia.ConfigReader.GetFlag("extraTallyHeader")) tl = "64";

            tallyHeaderLength = int.Parse(tl);

            int j = 0;
            // Splits each line longer than the header width in place. The first tallyHeaderLength
            // characters, trimmed, stay where they are, and the rest is inserted as a new line
            // right after. Because j is reset to i on each pass, the inserted remainder is checked
            // on the next pass and split again if it is still too long. Example with width 39: a
            // 50-character line becomes its 39-character head followed by an 11-character line,
            // and every later line moves down one place.
            for (int i = 0; i < lines.Count; i++)
            {
                j = i;
                bool tooLarge = lines[i].Length > tallyHeaderLength;

                if (!tooLarge)
                {
                    lines[j] = lines[i];
                    j++;
                }
                else
                {
                    string cut = Iris.TextUtility.Left(lines[j], tallyHeaderLength).Trim();
                    // The remainder is produced by replacing the head text with nothing, not by
                    // taking a positional substring.
                    string overflow = FenviNia.ServiceHelper.ReplaceText(lines[i], cut, "");

                    // Grows the list by one slot, then shifts the entries from the end down to j
                    // so the remainder can be written at j.
                    lines.Add("");

                    lines[j] = cut;
                    j++;

                    if (j >= lines.Count) break;

                    for (int z = lines.Count - 1; z >= j; z--) lines[z] = lines[z - 1];

                    lines[j] = overflow;
                    j++;
                }

                if (j >= lines.Count) break;
            }

            // Clears the inherited valid flag before delegating, and the base routine then works
            // on the rewrapped lines.
            valid = false;
            return base.PrintTallyDocument(
                debitOrCredit,
                numeroFactura,
                numeroControl,
                rifCliente,
                fechaFactura,
                modelo,
                descripcion,
                cantidad,
                exento,
                descuento,
                VATRate,
                montoDescuento
            );
        }
    }

    class VePrinterDriver : PrinterDriverBase
    {
        internal override TfhkaCommon CreatePrinter()
        {
            useHasa = false;
            // useNewDriver is forced on just before it is tested, so a fresh VE Tfhka is always
            // created and the sharedPrinter cast branch is not taken.
            Iris.TextUtility.useNewDriver = true;

            return theHasa = Iris.TextUtility.useNewDriver ? new TfhkaNet.IF.VE.Tfhka() : (TfhkaNet.IF.VE.Tfhka)PrinterDriverBase.sharedPrinter;
        }

        internal override void ClearPrinterData()
        {
            veStatus = null;
        }

        internal override decimal GetAmountPayable()
        {
            // The result of GetS21PrinterData is cast to the VE S2PrinterData type, so a different
            // runtime type would throw InvalidCastException.
            TfhkaNet.IF.VE.S2PrinterData data = (TfhkaNet.IF.VE.S2PrinterData)theHasa.GetS21PrinterData();
            decimal amount = (decimal)data.AmountPayable;

            return amount;
        }

        internal override object GetPrinterValue(PrinterQuery Type)
        {
            if (veStatus == null)
            {
                for (int i = 0; i < 2; i++)
                {
                    // Uses the same two-attempt cached read as the PA driver, but exceptions are
                    // swallowed without being logged.
                    try { veStatus = theHasa.GetS1PrinterData(); if (veStatus != null) break; } catch { }
                }
            }

            if (veStatus == null) return "";

            if (Type == PrinterQuery.FiscalNotaCredito)
            {
                return veStatus.LastCreditNoteNumber;
            }
            else if (Type == PrinterQuery.FiscalNotaDebito)
            {
                return veStatus.LastDebitNoteNumber;
            }
            else if (Type == PrinterQuery.FiscalFactura)
            {
                return veStatus.LastInvoiceNumber;
            }
            else if (Type == PrinterQuery.FiscalSerial)
            {
                return veStatus.RegisteredMachineNumber;
            }
            else if (Type == PrinterQuery.FiscalRuc)
            {
                // The tax identifier comes from RIF, where the PA driver reads RUC.
                return veStatus.RIF;
            }
            else
            {
                return "";
            }
        }

        public VePrinterDriver()
            : base()
        {
        }

        internal override void InitializePrinter(string serialPort, PrinterCommandMode Title21, bool ForceHasa)
        {
            // Because forceStarCommands is set true here, eastern is true whatever Title21 is, and
            // every suffixed command below ends in "*". serialPort and ForceHasa are not used.
            forceStarCommands = true;

            bool eastern = forceStarCommands || Title21 == PrinterCommandMode.ECF2;

            veMode = true;

            clientIdCommand = "iR" + (eastern ? "*" : "0");
            clientNameCommand = "iS" + (eastern ? "*" : "0");
            infoLineCommand = "i0";
            invoiceReferenceCommand = "iF" + (eastern ? "*" : "0");

            extendedCommands = true;

            documentCode = "199";
            
            layoutSetting1 = 1;
            layoutSetting3 = 7;
            layoutSetting8 = 9;
            layoutSetting2 = 20;
            layoutSetting4 = 13;
            layoutSetting5 = 16;
            layoutSetting7 = 8;
        }
    }

    class VePrinterDriverOptionR : VePrinterDriver
    {
        internal VePrinterDriverOptionR()
            : base()
        {
            // Each Option subclass differs from VePrinterDriver only by the single inherited flag
            // it sets after the base constructor has run.
            optionR = true;
        }
    }

    class VePrinterDriverOptionS : VePrinterDriver
    {
        internal VePrinterDriverOptionS()
            : base()
        {
            optionS = true;
        }
    }

    class VePrinterDriverOptionT : VePrinterDriver
    {
        internal VePrinterDriverOptionT()
            : base()
        {
            optionT = true;
        }
    }

    class VePrinterDriverOptionU : VePrinterDriver
    {
        internal VePrinterDriverOptionU()
            : base()
        {
            optionU = true;
        }
    }
}
