using System;
using System.IO;
using KApplication3;

namespace Cynero
{
	class PrintLogger : ReceiptPrinter
	{

		StreamWriter		writer;

		internal PrintLogger() {
			
		}

		internal override bool	InitializePrinter()
		{

			// File.CreateText replaces any earlier log. This must run before PrintLine or HasTaxId,
			// which use writer.
			writer	= File.CreateText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Cynero.Print.txt"));

			return true;

		}

		// A control file (X, Z) opens no document, so there may be no writer to close.
		internal override bool HasTaxId()
		{

			writer?.Close();

			return true;

		}

		// The receipt is written line by line as it is built; there is no PrintDocument to print.
		internal override bool	PrintReceipt()
		{

			return true;

		}

		internal override void	PrintLine(string text)
		{

			writer.WriteLine(text);

		}

	}
}
