/*
 * Splits one receipt across several ReceiptPrinter parts of at most ticketsPerPart tickets each.
 * SaveReceipt only stores the header fields, and lines printed before the first ticket are
 * buffered. The first PrintTicket, and every ticketsPerPart-th one after it, calls Rollover to
 * open a new part and replay that header onto it. TryAddField and ComputeTotal then spread amounts
 * and the payment over the parts in order.
 */
using System;
using System.Collections.Generic;
using KApplication3;

namespace Cynero
{
	class MultiPartDocument : ReceiptBase
	{

		string				headerKind, headerNumber, internalNumber, headerName, headerTaxId, headerReference, headerExtra;
		DateTime			headerDate;
		string				headerAddress;
		/// <summary>
		/// -1 means no part exists yet. The first PrintTicket makes ticketCount 0, and 0 %
		/// ticketsPerPart is 0, so that ticket always opens part 0.
		/// </summary>
		int					currentPart = -1, ticketCount = -1;
		List<ReceiptPrinter>	parts = new List<ReceiptPrinter>();
		/// <summary>
		/// PrintTicket uses this as a modulus, so it must be positive; SaveReceipt may replace this
		/// default with a configured value.
		/// </summary>
		int					ticketsPerPart = 2300;

		internal override void	CutPaper()
		{

		}

		internal override string	ToPrintableText(string text)
		{
			return "";
		}

		internal override void	PrintHeader()
		{

		}

		internal override void	OpenCashDrawer()
		{

		}

		internal override string	ReadInput()
		{

			return "";

		}

		internal override string	GetRateLabel(int number)
		{

			return number.ToString();

		}

		internal override bool	CanPrintTip()
		{

			return true;

		}

		internal override bool	IsValidCode(string code)
		{
			return true;
		}

		internal override bool	HasPaper()
		{
			return true;
		}

		internal override void	PrintRawLine(string text)
		{

		}

		internal override void	OpenDrawer()
		{

		}

		internal override bool SaveReceipt(string kind, string numbers, string name, string taxId, DateTime date, string address, string reference, string extra, bool flag1, bool flag2, PrinterStatus status, decimal amount)
		{

			if (!Iris.InvoicePrintService.IsLegacyMode) {
				ticketsPerPart	= Norletia.ConfigForm.ReadIntSetting(1000, Norletia.ConfigForm.SettingsConnection);
			}

			headerKind		= kind;

			// These values are only stored, so that Rollover can repeat them on every part. When
			// there is a single field, the internal number becomes the literal ERROR.
			string[]	fields	= FenviNia.AppHelper.SplitNonEmpty(numbers, ":");

			headerNumber	= fields[0];
			internalNumber	= (fields.Length == 1) ? "ERROR" : fields[1];
			headerName	= name;
			headerTaxId	= taxId;
			headerDate	= date;
			headerAddress	= address;
			headerReference	= reference;
			headerExtra	= extra;

			return true;

		}

		/// <summary>
		/// The stored header, the internal-number line and the buffered lines go onto the new part
		/// first. A fresh TaxAccumulator follows, so each part's taxes start at zero.
		/// </summary>
		internal void	Rollover()
		{

			currentPart++;
			parts.Add(new ReceiptPrinter());
			
			parts[currentPart].SaveReceipt(headerKind, headerNumber, headerName, headerTaxId, headerDate, headerAddress, headerReference, headerExtra, false, false, PrinterStatus.Normal, 0);

            parts[currentPart].PrintLine("CORRELATIVO INTERNO: " + internalNumber);

			foreach (string line in headerLines) {
				parts[currentPart].PrintLine(line);
			}

			parts[currentPart].Settings	= new TaxAccumulator();

		}

		internal override void	PrintLine(string text)
		{


			// Lines sent before any part exists become header lines repeated at the top of every
			// part; later lines reach only the current part.
			if (currentPart == -1) {

				headerLines.Add(text);

			} else {

				parts[currentPart].PrintLine(text);

			}

		}

		internal override decimal	ComputeTotal(decimal amount1, decimal amount2, decimal payment, decimal balance, decimal taxTotal, decimal amount6, decimal amount7, bool flag1, decimal amount9, bool flag2, bool flag3, decimal amount12, decimal amount13, decimal amount14, decimal amount15)
		{

            int			index		= 0,
						remaining;
			decimal		share;

			// Each share follows the part's runningTotal over balance + payment, rounded to 2
			// places, and the last part takes the rest, so the shares sum to payment. Example:
			// parts of 60 and 40, payment 50, balance 50: part 1 gets 30, leaving payment 20 and
			// balance 20; part 2 gets 20.
			foreach (ReceiptPrinter part in parts) {

				remaining	= parts.Count - index;

				share			= (remaining == 1) ? payment : FenviNia.AppHelper.RoundAwayFromZeroTo(payment * part.runningTotal / (balance + payment), 2);
				payment	= payment - share;
				balance	= balance - (part.runningTotal - share);

				part.Settings.ApplyPayment(share, part.runningTotal - share);
				part.ComputeTotal(amount1, amount2, share, part.runningTotal - share, part.Settings.GetTaxTotal(), amount6, amount7, flag1, amount9, flag2, flag3, amount12, amount13, amount14, amount15);

				index++;
			}

			return 0;

		}

		internal override bool	PrintTicket(string code, string[] lines, List<string> notes, decimal amount, decimal taxAmount, decimal discount, string unit, decimal taxRate, decimal value1, decimal value2, bool flag1, bool flag2, decimal value3, decimal value4, string reference)
		{

			ticketCount++;

            // With the default 2300, tickets 0 to 2299 go to part 0 and ticket 2300 opens part 1.
            if (ticketCount % ticketsPerPart == 0) {
				Rollover();
			}

			parts[currentPart].PrintTicket(code, lines, notes, amount, taxAmount, discount, unit, taxRate, value1, value2, flag1, flag2, value3, value4, reference);

			List<decimal>	rates	= new List<decimal>() { taxRate };
			parts[currentPart].Settings.Accumulate(amount, discount, taxAmount, false, rates);

			return true;

		}

		internal override bool	TryAddField(ReceiptBase.LineKind kind, string text, decimal	amount)
		{

			int		index		= 0;
			int		remaining;

			// Parts are taken in order, and each takes at most its runningTotal; the last part
			// takes whatever remains. Parts with no positive total are skipped unless they are
			// last. Example: totals 60 and 40 with amount 70 give 60, then 10.
			foreach (ReceiptPrinter part in parts) {

				remaining	= parts.Count - index;

				if (amount > 0) {

					if (part.runningTotal > 0 || remaining == 1) {

						decimal	share	= (part.runningTotal > amount || remaining == 1) ? amount : part.runningTotal;

						amount	= amount - share;

						if (share > 0) {
							part.TryAddField(kind, text, share);
						}

					}

				}

				index++;

			}

			return true;

		}

		internal override bool	IsValidRate(decimal rate)
		{

			bool	valid = true;

			// The result is true only if every part accepts the rate, and it is also true when
			// there are no parts.
			foreach (ReceiptPrinter part in parts) {
				valid	= valid && part.IsValidRate(rate);
			}

			return valid;

		}

		internal override bool	IsPrinterReady()
		{

			return true;

		}

		internal override bool	PrintCopy(PrinterOption option, string value)
		{
			return true;
		}

		internal override int	CountItems(PrinterOption option)
		{
			return 0;
		}

		internal override bool	HasTaxId()
		{
			return true;
		}

		internal override bool	IsOnline()
		{

			return true;

		}

		internal override bool PrintZReport()
		{

			return true;

		}

		internal override string	GetReceiptNumber()
		{
			return "";
		}

		internal override string	GetCashierName()
		{
			return "";
		}

		internal override string	GetTerminalId()
		{
			return "";
		}

		List<string>	headerLines = new List<string>();

	}
}
