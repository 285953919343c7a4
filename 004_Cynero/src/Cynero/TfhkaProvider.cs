/*
 * Assembles an electronic document object through the printer-style hooks of its base class and,
 * when it is closed, serializes it to XML and writes it to the log. SaveReceipt creates the
 * document and its header. PrintTicket and TryAddField append item and payment entries, and
 * IsValidRate totals the item amounts before serializing. Each step catches its own exceptions,
 * stores the message in lastError for ReadInput and returns false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Iris;
using KApplication3;
using FenviNia;
using Norletia;

namespace Cynero
{
	internal class TfhkaProvider : NoCopyReceiptPrinter
	{
		/// <summary>
		/// Created by SaveReceipt; PrintTicket, TryAddField and IsValidRate fail and return false
		/// if they are called before it.
		/// </summary>
		private DocumentoElectronicoRD document;

		internal override string ReadInput()
		{
			return this.lastError;
		}

		/// <summary>
		/// Starts a document. Credit notes get type NC and a reference block pointing at
		/// referenceNumber, and everything else gets type FAC. The issue time comes from the
		/// current clock, and documentNumber fills both ncf and serialDevice.
		/// </summary>
		internal override bool SaveReceipt(string clientName, string taxId, string checkDigit, string referenceNumber, DateTime referenceDate, string extra1, string documentNumber, string extra2, bool option1, bool option2, PrinterStatus status, decimal adjustment)
		{
			bool result;
			try
			{
				this.document = new DocumentoElectronicoRD();
				this.document.encabezado = new Encabezado();
				this.document.encabezado.identificacionDocumento = new IdentificacionDocumento();
				this.document.encabezado.identificacionDocumento.tipoDocumento = ((this.Customer == PrinterOption.CreditNote) ? "NC" : "FAC");
				this.document.encabezado.identificacionDocumento.ncf = documentNumber;
				this.document.encabezado.emisor = new Emisor();
				this.document.encabezado.emisor.rnc = ConfigForm.GetSetting("elecDigiFacTaxID");
				this.document.encabezado.emisor.razonSocial = ConfigForm.GetSetting("elecDigiFacName");
				this.document.encabezado.emisor.nombreComercial = ConfigForm.GetElecSucursal();
				this.document.encabezado.emisor.direccion = ConfigForm.GetSetting("elecDigiFacAddress");
				this.document.encabezado.emisor.fechaEmision = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
				this.document.encabezado.comprador = new Comprador();
				// Commas are stripped from the buyer name and double spaces reduced to one. Final
				// consumers get NO_APLICA instead of a tax id.
				this.document.encabezado.comprador.razonSocial = clientName.Replace(",", "").Replace("  ", " ").Trim();
				this.document.encabezado.comprador.rnc = ((status == PrinterStatus.FinalConsumer) ? "NO_APLICA" : taxId);
				this.document.encabezado.informacionesAdicionales = new InformacionesAdicionales();
				this.document.encabezado.totales = new Totales();
				this.document.detallesItems = new List<DetallesItem>();
				this.document.subtotales = new List<Subtotale>();
				this.document.descuentosORecargos = new List<DescuentosORecargo>();
				this.document.observaciones = new List<Observacione>();
				this.document.cuotas = new List<Cuota>();
				this.document.paginacion = new List<Paginacion>();
				if (this.document.encabezado.identificacionDocumento.tablaFormasPago == null)
				{
					this.document.encabezado.identificacionDocumento.tablaFormasPago = new List<TablaFormasPago>();
				}
				if (this.Customer == PrinterOption.CreditNote)
				{
					this.document.informacionReferencia = new InformacionReferencia();
					this.document.informacionReferencia.ncfModificado = referenceNumber;
					this.document.informacionReferencia.fechaNCFModificado = referenceDate.ToString("yyyy-MM-dd");
					this.document.informacionReferencia.codigoModificacion = "1";
					// The modification reason is Memo with line breaks turned into spaces, or a
					// fixed text when Memo is empty.
					this.document.informacionReferencia.razonModificacion = (string.IsNullOrEmpty(this.Memo) ? "Eliminación de Documento Anterior" : this.Memo.Replace("\r\n", " "));
				}
				// A nonzero adjustment adds one entry, of type 2 for Special status and type 4
				// otherwise.
				if (adjustment != 0m)
				{
					DescuentosORecargo item = new DescuentosORecargo();
					item.tipoAjuste = ((status == PrinterStatus.Special) ? "2" : "4");
					item.valor = InvoicePrintService.FormatCursor(adjustment);
					this.document.descuentosORecargos.Add(item);
				}
				this.document.serialDevice = documentNumber;
				result = true;
			}
			catch (Exception ex)
			{
				this.lastError = ex.Message;
				AppHelper.WriteLog("Error in openDocument: " + this.lastError);
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Appends one item numbered after the existing ones. Quantity is shown to 6 places, price
		/// to 2 and per-unit discount to 4. A zero quantity leaves the discount field unset instead
		/// of dividing by zero.
		/// </summary>
		internal override bool PrintTicket(string code, string[] descriptionLines, List<string> notes, decimal unitPrice, decimal discount, decimal quantity, string extra, decimal taxRate, decimal otherTaxAmount, decimal specialTaxAmount, bool isReferencePrice, bool isSpecialTax, decimal specialTaxRate, decimal otherTaxRate, string comment)
		{
			bool result;
			try
			{
				DetallesItem item = new DetallesItem();
				item.numeroLinea = (this.document.detallesItems.Count + 1).ToString();
				string text = string.Join(" ", descriptionLines);
				item.nombre = text;
				item.descripcion = text;
				item.cantidad = quantity.ToString("N6");
				item.precioUnitario = unitPrice.ToString("N2");
				if (quantity != 0m)
				{
					item.descuentoMonto = (discount / quantity).ToString("N4");
				}
				// The line amount is price times quantity minus discount, rounded to 4 places and
				// shown to 2, so quantity 2 at 10.125 with discount 1 gives 19.25.
				decimal num = Math.Round(unitPrice * quantity - discount, 4);
				item.monto = num.ToString("N2");
				// A nonzero tax rate is kept only as an observation named Tax_Line_ followed by
				// the line number.
				if (taxRate != 0m)
				{
					this.document.observaciones.Add(new Observacione
					{
						campo = "Tax_Line_" + item.numeroLinea,
						valor = taxRate.ToString()
					});
				}
				this.document.detallesItems.Add(item);
				result = true;
			}
			catch (Exception ex)
			{
				this.lastError = ex.Message;
				AppHelper.WriteLog("Error in addItem: " + this.lastError);
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Maps the payment kind to a form code: Credit 4, either card 3, Transfer 8, and cash and
		/// every other kind 1.
		/// </summary>
		internal override bool TryAddField(ReceiptBase.LineKind kind, string description, decimal amount)
		{
			bool result;
			try
			{
				TablaFormasPago tablaFormasPago = new TablaFormasPago();
				string text = "1";
				if (kind == ReceiptBase.LineKind.Cash)
				{
					text = "1";
				}
				else if (kind == ReceiptBase.LineKind.Credit)
				{
					text = "4";
				}
				else if (kind == ReceiptBase.LineKind.CreditCard)
				{
					text = "3";
				}
				else if (kind == ReceiptBase.LineKind.DebitCard)
				{
					text = "3";
				}
				else if (kind == ReceiptBase.LineKind.Transfer)
				{
					text = "8";
				}
				tablaFormasPago.forma = text;
				tablaFormasPago.monto = amount.ToString("N2");
				this.document.encabezado.identificacionDocumento.tablaFormasPago.Add(tablaFormasPago);
				result = true;
			}
			catch (Exception ex)
			{
				this.lastError = ex.Message;
				AppHelper.WriteLog("Error in payDocument: " + this.lastError);
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Sums the item amounts back from their N2 strings. These strings use the current
		/// culture's group separator, which TryParse also accepts, and an amount that fails to
		/// parse is skipped. Items 10.00 and 5.50 give montoTotal 15.50. The document is then
		/// serialized to XML and logged.
		/// </summary>
		internal override bool IsValidRate(decimal amount)
		{
			bool result;
			try
			{
				decimal d = 0m;
				foreach (DetallesItem detallesItem in this.document.detallesItems)
				{
					decimal d2;
					if (decimal.TryParse(detallesItem.monto, out d2))
					{
						d += d2;
					}
				}
				this.document.encabezado.totales.montoTotal = d.ToString("N2");
				XmlSerializer xmlSerializer = new XmlSerializer(typeof(DocumentoElectronicoRD));
				string text;
				using (StringWriter stringWriter = new StringWriter())
				{
					xmlSerializer.Serialize(stringWriter, this.document);
					text = stringWriter.ToString();
				}
				AppHelper.WriteLog("Documento Electronico Finalizado: " + text);
				result = true;
			}
			catch (Exception ex)
			{
				this.lastError = ex.Message;
				AppHelper.WriteLog("Error in closeDoc: " + this.lastError);
				result = false;
			}
			return result;
		}

		internal override bool IsValidCode(string code)
		{
			return true;
		}

		internal override bool CanPrintTip()
		{
			return true;
		}

		internal override string GetCashierName()
		{
			return "TFHKA_ELECTRONICA";
		}

		internal override string GetReceiptNumber()
		{
			return "TFHKA_ELECTRONICA";
		}

		/// <summary>
		/// Unlike the other identification getters, the terminal id is the configured token.
		/// </summary>
		internal override string GetTerminalId()
		{
			return ConfigForm.GetTfhkaToken();
		}

		internal override bool IsPrinterReady()
		{
			return true;
		}

		internal override int CountItems(PrinterOption option)
		{
			return 0;
		}

		internal override bool HasTaxId()
		{
			return true;
		}

		internal override bool IsOnline()
		{
			return true;
		}

		internal override bool PrintZReport()
		{
			return true;
		}

		/// <summary>
		/// Holds the message of the last caught exception, and ReadInput returns it.
		/// </summary>
		internal string lastError = "";
	}
}
