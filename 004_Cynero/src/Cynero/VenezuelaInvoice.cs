/*
 * Builds an electronic invoice or credit note as an object tree and then submits it to a web
 * service for authorization. SaveReceipt resets the state and fills the header and buyer.
 * PrintTicket then adds each item line and adds its amount to a per-tax-code base. ComputeTotal
 * scales those bases for the overall discount, fills the totals and resets the payment counters.
 * TryAddField records each payment and adds the IGTF surcharge for foreign-currency payments.
 * IsValidRate completes the document, authenticates, sends each document and stores the returned
 * numbers, so the methods must be called in that order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Iris;
using DorriNix;
using FenviNia;
using Norletia;

namespace Cynero
{
	internal class VenezuelaInvoice : NoCopyReceiptPrinter
	{
		/// <summary>
		/// Root of the document tree that IsValidRate sends; SaveReceipt replaces it for each new
		/// document.
		/// </summary>
		private TKVenRoot root;
		private TKVenDocumentoElectronico document;
		private TKVenEncabezado header;
		/// <summary>
		/// Running taxable amount per tax code (E, G, R, A), added to by PrintTicket and rescaled
		/// once by ComputeTotal.
		/// </summary>
		private Dictionary<string, decimal> taxBases = new Dictionary<string, decimal>();
		/// <summary>
		/// Static, so the rate is shared by every instance; IsValidRate builds the USD totals block
		/// only when it is nonzero.
		/// </summary>
		internal static decimal exchangeRateUsd;
		/// <summary>
		/// The same object as the IGTF entry in the totals list, so TryAddField's updates show up
		/// in the document.
		/// </summary>
		private TKVenImpuestosSubtotal igtfSubtotal;
		/// <summary>
		/// Total of foreign-currency payment amounts, capped at totalToPay; ComputeTotal resets it
		/// to zero.
		/// </summary>
		private decimal foreignPaid;
		/// <summary>
		/// Amount due before any IGTF surcharge, set by ComputeTotal and used by TryAddField to cap
		/// foreignPaid.
		/// </summary>
		private decimal totalToPay;

		internal VenezuelaInvoice()
		{
		}

		internal override bool SaveReceipt(string buyerName, string buyerId, string text1, string affectedInvoice, DateTime issueDate, string text2, string documentNumber, string text3, bool flag1, bool flag2, PrinterStatus idType, decimal value)
		{
			// Each call starts a fresh document and clears the tax bases, so nothing from the
			// previous receipt is carried over.
			root = new TKVenRoot();
			taxBases.Clear();
			document = (root.documentoElectronico = new TKVenDocumentoElectronico());
			header = new TKVenEncabezado();
			// The time uses the 12-hour clock with a designator, and the designator is normalized:
			// "02:05:09 p. m." becomes "02:05:09 p.m." and then "02:05:09 pm", while "PM" becomes
			// "pm".
			header.identificacionDocumento = new TKVenIdentificacionDocumento
			{
				tipoDocumento = ((Customer == PrinterOption.Invoice) ? "01" : "02"),
				numeroDocumento = documentNumber,
				serie = " ",
				USEJSON_moneda = "VES",
				tipoDeVenta = "interna",
				fechaEmision = issueDate.ToString("dd/MM/yyyy"),
				horaEmision = issueDate.ToString("hh:mm:ss tt").Replace(". ", ".").Replace("\u00A0", "")
					.Replace(".", "")
					.ToLower()
			};
			// The condition is also true when "::" is absent (IndexOf returns -1). It is false
			// only when the reference begins with "::".
			if (Customer == PrinterOption.CreditNote && affectedInvoice.IndexOf("::") != 0)
			{
				header.identificacionDocumento.serieFacturaAfectada = " ";
				if (affectedInvoice != "")
				{
					// Takes the part after the first "::", so "N0001::F123" gives "F123".
					header.identificacionDocumento.numeroFacturaAfectada = AppHelper.SplitByString(affectedInvoice, "::")[1];
				}
				// The affected-invoice date is set to this document's own issue date.
				header.identificacionDocumento.fechaFacturaAfectada = issueDate.ToString("dd/MM/yyyy");
				header.identificacionDocumento.comentarioFacturaAfectada = "Devolución";
			}
			string patientName = AppHelper.ExtractBetween(Memo, "Paciente:", "\r");
			string patientId = AppHelper.ExtractBetween(Memo, "Ipaciente:", "\r");
			// Both the patient name and the patient id must be found in Memo before either is
			// added.
			if (patientName != "" && patientId != "")
			{
				root.documentoElectronico.infoAdicional = new List<TKVenInfoAdicional>();
				root.documentoElectronico.infoAdicional.Add(new TKVenInfoAdicional
				{
					campo = "Paciente",
					valor = patientName
				});
				root.documentoElectronico.infoAdicional.Add(new TKVenInfoAdicional
				{
					campo = "Ipaciente",
					valor = patientId
				});
			}
			header.comprador = new TKVenComprador();
			// Foreign maps to "E", Company to "J", Government to "G", and every other type to "V".
			header.comprador.tipoIdentificacion = ((idType != PrinterStatus.Foreign) ? ((idType == PrinterStatus.Company) ? "J" : ((idType != PrinterStatus.Government) ? "V" : "G")) : "E");
			header.comprador.numeroIdentificacion = buyerId;
			header.comprador.razonSocial = buyerName;
			header.comprador.pais = "VE";
			header.comprador.direccion = ClientName;
			if (ClientId != "")
			{
				header.comprador.telefono = new List<string>();
				header.comprador.telefono.Add(ClientId);
			}
			// An address here is also flagged for notification.
			if (Terminal != "")
			{
				header.comprador.correo = new List<string>();
				header.comprador.correo.Add(AppHelper.RemoveControlCharacters(Terminal));
				header.comprador.notificar = "Si";
			}
			header.totales = new TKVenTotales();
			header.totales.formasPago = new List<TKVenFormasPago>();
			document.encabezado = header;
			document.detallesItems = new List<TKVenDetallesItem>();
			document.detallesRetencion = new List<TKVenDetallesRetencion>();
			// Starts at "0", and PrintTicket adds one per line.
			header.totales.nroItems = "0";
			return true;
		}

		internal override bool PrintTicket(string code, string[] descriptionLines, List<string> notes, decimal unitPrice, decimal discount, decimal quantity, string text, decimal taxRate, decimal value1, decimal value2, bool flag1, bool flag2, decimal value3, decimal value4, string text2)
		{
			decimal lineAmount = new decimal(0);
			TKVenDetallesItem item = new TKVenDetallesItem();
			// Line numbers count from 1 in the order the lines are added.
			int lineNumber = document.detallesItems.Count + 1;
			item.numeroLinea = lineNumber.ToString();
			item.codigoPLU = code;
			item.descripcion = string.Join(" ", descriptionLines);
			item.cantidad = InvoicePrintService.FormatCursor(quantity);
			item.precioUnitario = InvoicePrintService.FormatCursor(unitPrice);
			// Example: price 10, quantity 3, discount 2 gives 28. This net amount is what goes
			// into the tax base.
			lineAmount = unitPrice * quantity - discount;
			item.precioItem = lineAmount.ToString("N2");
			// 8 maps to R, 16 to G and 31 to A. Every other rate, zero included, maps to E, which
			// ComputeTotal treats as exempt.
			item.codigoImpuesto = ((taxRate == new decimal(8)) ? "R" : ((taxRate == new decimal(16)) ? "G" : ((taxRate != new decimal(31)) ? "E" : "A")));
			item.tasaIVA = InvoicePrintService.FitText(string.Concat((int)taxRate), 2) + ".00";
			decimal taxAmount = lineAmount * taxRate / new decimal(100);
			item.valorIVA = taxAmount.ToString("N2");
			// Parses the two formatted strings back, so the total uses the rounded values: 28.00 +
			// 4.48 (16% of 28) = 32.48.
			item.valorTotalItem = InvoicePrintService.FormatCursor(decimal.Parse(item.precioItem) + decimal.Parse(item.valorIVA));
			if (!taxBases.ContainsKey(item.codigoImpuesto))
			{
				taxBases.Add(item.codigoImpuesto, new decimal(0));
			}
			taxBases[item.codigoImpuesto] += lineAmount;
			if (discount != new decimal(0))
			{
				// Per-unit discount, e.g. 2 / 3 shown as 0.67.
				decimal precioUnitarioDescuento = discount / quantity;
				item.precioAntesDescuento = item.precioUnitario ?? "";
				item.precioUnitarioDescuento = precioUnitarioDescuento.ToString("N2");
				item.descuentoMonto = discount.ToString("N2");
			}
			document.detallesItems.Add(item);
			header.totales.nroItems = (int.Parse(header.totales.nroItems) + 1).ToString();
			return true;
		}

		internal override decimal ComputeTotal(decimal total, decimal gross, decimal discount, decimal subtotal, decimal tax, decimal value1, decimal value2, bool flag1, decimal value3, bool flag2, bool flag3, decimal value4, decimal foreignAmount, decimal value5, decimal tip)
		{
			// Only the discount is rounded here. tip is forced to zero, so the tip argument never
			// affects the totals.
			discount = Math.Round(discount, 2);
			tip = new decimal(0);
			// Gap between gross and total; it is subtracted from tax to give totalIVA. Example:
			// gross 160, total 156.60, tax 21.60 gives 3.40 and totalIVA 18.20.
			decimal num = gross - (total - tip);
			decimal d = subtotal + discount;
			decimal d2 = new decimal(0);
			decimal d3 = new decimal(0);
			header.totales.totalDescuento = discount.ToString("N2");
			if (discount != new decimal(0))
			{
				header.totales.subtotalAntesDescuento = InvoicePrintService.FormatCursor(subtotal + discount);
			}
			List<string> list = taxBases.Keys.ToList();
			for (int i = 0; i < list.Count; i++)
			{
				string text = list[i];
				// Scales each base by subtotal / (subtotal + discount). With G=100, E=50, discount
				// 15 and subtotal 135, the factor is 0.9, so G becomes 90 and E becomes 45. A sum
				// of zero makes the division throw.
				taxBases[text] = taxBases[text] * subtotal / d;
				// Every code except E counts as taxed.
				if (text != "E")
				{
					d2 += taxBases[text];
				}
				else
				{
					d3 += taxBases[text];
				}
			}
			header.totales.montoGravadoTotal = d2.ToString("N2");
			header.totales.montoExentoTotal = d3.ToString("N2");
			header.totales.totalIVA = (tax - num).ToString("N2");
			header.totales.USEJSON_subtotal = subtotal.ToString("N2");
			header.totales.montoTotalConIVA = (subtotal + decimal.Parse(header.totales.totalIVA)).ToString("N2");
			// Entries are added in the fixed order E, G, R, A, followed by IGTF when it applies.
			header.totales.impuestosSubtotal = new List<TKVenImpuestosSubtotal>();
			if (taxBases.ContainsKey("E"))
			{
				header.totales.impuestosSubtotal.Add(new TKVenImpuestosSubtotal
				{
					codigoTotalImp = "E",
					alicuotaImp = "00.00",
					baseImponibleImp = taxBases["E"].ToString("N2"),
					valorTotalImp = "0.00"
				});
			}
			if (taxBases.ContainsKey("G"))
			{
				header.totales.impuestosSubtotal.Add(new TKVenImpuestosSubtotal
				{
					codigoTotalImp = "G",
					alicuotaImp = "16.00",
					baseImponibleImp = taxBases["G"].ToString("N2"),
					valorTotalImp = (taxBases["G"] * new decimal(16, 0, 0, isNegative: false, 2)).ToString("N2")
				});
			}
			if (taxBases.ContainsKey("R"))
			{
				header.totales.impuestosSubtotal.Add(new TKVenImpuestosSubtotal
				{
					codigoTotalImp = "R",
					alicuotaImp = "08.00",
					baseImponibleImp = taxBases["R"].ToString("N2"),
					valorTotalImp = (taxBases["R"] * new decimal(8, 0, 0, isNegative: false, 2)).ToString("N2")
				});
			}
			if (taxBases.ContainsKey("A"))
			{
				header.totales.impuestosSubtotal.Add(new TKVenImpuestosSubtotal
				{
					codigoTotalImp = "A",
					alicuotaImp = "31.00",
					baseImponibleImp = taxBases["A"].ToString("N2"),
					valorTotalImp = (taxBases["A"] * new decimal(31, 0, 0, isNegative: false, 2)).ToString("N2")
				});
			}
			// The IGTF entry starts at zero and TryAddField adds to it. If this entry is not
			// created, igtfSubtotal is still null or holds the previous receipt's object.
			if (!ConfigForm.HasVersionedCore() && foreignAmount != new decimal(0))
			{
				header.totales.impuestosSubtotal.Add(igtfSubtotal = new TKVenImpuestosSubtotal
				{
					codigoTotalImp = "IGTF",
					alicuotaImp = "3.00",
					baseImponibleImp = "0",
					valorTotalImp = "0"
				});
			}
			// This is the amount before IGTF; later foreign payments raise totalAPagar but leave
			// this value unchanged.
			totalToPay = total - tip;
			foreignPaid = new decimal(0);
			header.totales.totalAPagar = (total - tip).ToString("N2");
			return totalToPay;
		}

		/// <summary>
		/// Gives a copy of the totals in another currency by dividing each amount by rate. Amounts
		/// are rounded half away from zero and written with invariant "0.00". Example: totalAPagar
		/// "365.00" at rate 36.5 gives "10.00".
		/// </summary>
		public static TKVenTotalesOtraMoneda BuildForeignCurrencyTotals(TKVenTotales totals, string currency, decimal rate)
		{
			if (totals == null)
			{
				throw new ArgumentNullException("totales");
			}
			if (rate <= new decimal(0))
			{
				throw new ArgumentException("tipo_cambio must be > 0", "tipo_cambio");
			}
			TKVenTotalesOtraMoneda result = new TKVenTotalesOtraMoneda();
			result.USEJSON_moneda = currency;
			// The rate keeps four decimals, e.g. 36.5 becomes "36.5000".
			result.tipoCambio = rate.ToString("0.0000", CultureInfo.InvariantCulture);
			// The discount is computed separately because the discount list may hold the detail
			// instead of totalDescuento.
			decimal d = GetTotalDiscount(totals);
			result.montoGravadoTotal = FormatAmount(ConvertAmount(totals.montoGravadoTotal, rate));
			result.montoExentoTotal = FormatAmount(ConvertAmount(totals.montoExentoTotal, rate));
			result.USEJSON_subtotal = FormatAmount(ConvertAmount(totals.USEJSON_subtotal, rate));
			result.totalIVA = FormatAmount(ConvertAmount(totals.totalIVA, rate));
			result.montoTotalConIVA = FormatAmount(ConvertAmount(totals.montoTotalConIVA, rate));
			result.totalAPagar = FormatAmount(ConvertAmount(totals.totalAPagar, rate));
			result.totalDescuento = FormatAmount(RoundAmount(d / rate));
			if (totals.subtotalAntesDescuento != null)
			{
				result.subtotalAntesDescuento = FormatAmount(RoundAmount(decimal.Parse(totals.subtotalAntesDescuento) / rate));
			}
			if (totals.listaDescBonificacion != null && totals.listaDescBonificacion.Count > 0)
			{
				result.listaDescBonificacion = new List<TKVenListaDescBonificacion>();
				for (int i = 0; i < totals.listaDescBonificacion.Count; i++)
				{
					TKVenListaDescBonificacion source = totals.listaDescBonificacion[i];
					TKVenListaDescBonificacion target = new TKVenListaDescBonificacion();
					target.descDescuento = EmptyIfNull(source?.descDescuento);
					target.montoDescuento = FormatAmount(ConvertAmount(source?.montoDescuento, rate));
					result.listaDescBonificacion.Add(target);
				}
			}
			else
			{
				// Empty or missing source lists become null rather than empty lists.
				result.listaDescBonificacion = null;
			}
			if (totals.impuestosSubtotal != null && totals.impuestosSubtotal.Count > 0)
			{
				result.impuestosSubtotal = new List<TKVenImpuestosSubtotal>();
				for (int j = 0; j < totals.impuestosSubtotal.Count; j++)
				{
					TKVenImpuestosSubtotal source = totals.impuestosSubtotal[j];
					TKVenImpuestosSubtotal target = new TKVenImpuestosSubtotal();
					target.codigoTotalImp = EmptyIfNull(source?.codigoTotalImp);
					target.alicuotaImp = EmptyIfNull(source?.alicuotaImp);
					decimal d2 = ConvertAmount(source?.baseImponibleImp, rate);
					decimal d3 = ConvertAmount(source?.valorTotalImp, rate);
					target.baseImponibleImp = FormatAmount(d2);
					target.valorTotalImp = FormatAmount(d3);
					result.impuestosSubtotal.Add(target);
				}
			}
			else
			{
				result.impuestosSubtotal = null;
			}
			// The amount in words is always left empty.
			result.montoEnLetras = string.Empty;
			return result;
		}

		private static decimal GetTotalDiscount(TKVenTotales totals)
		{
			decimal num = new decimal(0);
			if (totals.listaDescBonificacion != null && totals.listaDescBonificacion.Count > 0)
			{
				for (int i = 0; i < totals.listaDescBonificacion.Count; i++)
				{
					TKVenListaDescBonificacion entry = totals.listaDescBonificacion[i];
					num += ParseAmount(entry?.montoDescuento);
				}
			}
			// Falls back to totalDescuento when the list is missing, empty, or sums to zero or
			// less.
			if (num <= new decimal(0))
			{
				return RoundAmount(ParseAmount(totals.totalDescuento));
			}
			return RoundAmount(num);
		}

		private static decimal ConvertAmount(string value, decimal rate)
		{
			decimal d = ParseAmount(value);
			// Missing or unparseable text becomes 0, so it converts to 0.00 instead of throwing.
			return RoundAmount(d / rate);
		}

		/// <summary>
		/// Tries the current culture, then commas as the decimal point, then the invariant culture.
		/// Null, blank or unparseable text gives 0.
		/// </summary>
		private static decimal ParseAmount(string value)
		{
			if (value == null)
			{
				return new decimal(0);
			}
			value = value.Trim();
			if (value.Length == 0)
			{
				return new decimal(0);
			}
			if (decimal.TryParse(value, NumberStyles.Any, CultureInfo.CurrentCulture, out var result))
			{
				return result;
			}
			string text = value.Replace(" ", string.Empty).Replace(",", ".");
			if (decimal.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
			{
				return result;
			}
			if (decimal.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
			{
				return result;
			}
			return new decimal(0);
		}

		private static string FormatAmount(decimal value)
		{
			return value.ToString("0.00", CultureInfo.InvariantCulture);
		}

		private static string EmptyIfNull(string value)
		{
			return value ?? string.Empty;
		}

		private static decimal RoundAmount(decimal value)
		{
			return Math.Round(value, 2, MidpointRounding.AwayFromZero);
		}

		internal override bool TryAddField(ReceiptBase.LineKind kind, string text, decimal amount)
		{
			string currency = "";
			string rate = "";
			string formCode = "";
			// The added trailing space ends the last tag, so ExtractBetween can find the closing "
			// " even at the end of the text.
			text += " ";
			// The payment form code follows "COL_FORCER::", e.g. "Efectivo COL_FORCER::01" gives
			// "01".
			formCode = AppHelper.ExtractBetween(text, "COL_FORCER::", " ");
			if (text.Contains(":IGTF:"))
			{
				// Only " :IGTF:" with a leading space is removed. The marker then becomes MONEDA
				// and TASA tokens built from the first configured rate.
				text = text.Replace(" :IGTF:", "");
				if (CurrencyRates.Rates != null && CurrencyRates.Rates.Count >= 1 && CurrencyRates.Rates[0].Rate != new decimal(0) && !ConfigForm.HasVersionedCore())
				{
					// TASA is 1 divided by the first rate entry's Rate. A zero Rate skips this step.
					text = string.Concat(text, " MONEDA:", CurrencyRates.Rates[0].BaseCurrency, " TASA:", new decimal(1) / CurrencyRates.Rates[0].Rate, " ");
				}
			}
			if (text.Contains("MONEDA:"))
			{
				currency = AppHelper.ExtractBetween(text, "MONEDA:", " ");
				rate = AppHelper.ExtractBetween(text, "TASA:", " ");
				// Strips the tags so that only the description text is left, e.g. "Efectivo".
				text = text.Replace("COL_FORCER::" + formCode, "").Replace("MONEDA:" + currency, "").Replace("TASA:" + rate, "")
					.Trim();
				// With a versioned core, the parsed currency and rate are discarded and the
				// payment is treated as VES.
				if (ConfigForm.HasVersionedCore())
				{
					rate = "";
					currency = "";
				}
			}
			if (ConfigForm.HasVersionedCore())
			{
				currency = "";
			}
			text = text.Trim();
			TKVenFormasPago payment = new TKVenFormasPago
			{
				forma = InvoicePrintService.FitText(formCode, 2),
				moneda = ((currency == "") ? "VES" : currency),
				monto = ((currency == "") ? amount : (amount / decimal.Parse(rate))).ToString("N2")
			};
			if (!ConfigForm.HasVersionedCore() && payment.moneda != "VES")
			{
				payment.tipoCambio = decimal.Parse(rate).ToString("N4");
			}
			// The "0" prefix makes a form with no digits parse as 0, so it falls through to "99".
			int num = int.Parse("0" + AppHelper.KeepDigits(payment.forma));
			// Only forms 01 to 18 are kept. Anything else becomes "99" and keeps the remaining
			// text as its description.
			if ((num < 1 || num > 18) || payment.forma == "00")
			{
				payment.forma = "99";
				payment.descripcion = text;
			}
			if (payment.moneda != "VES")
			{
				header.totales.formasPago.Add(payment);
				// foreignPaid adds up the VES amount, not the converted one.
				foreignPaid += amount;
				decimal d = new decimal(0);
				if (foreignPaid > totalToPay)
				{
					// Only the part that covers the amount due is charged IGTF. Example:
					// totalToPay 300 with foreign payments of 200 and then 150. The second has 50
					// excess, so 100 is added to the base and 3 is added to both the IGTF value
					// and totalAPagar.
					d = foreignPaid - totalToPay;
					foreignPaid = totalToPay;
				}
				decimal num2 = amount - d;
				igtfSubtotal.baseImponibleImp = InvoicePrintService.FormatCursor(decimal.Parse(igtfSubtotal.baseImponibleImp) + num2);
				igtfSubtotal.valorTotalImp = InvoicePrintService.FormatCursor(decimal.Parse(igtfSubtotal.valorTotalImp) + num2 * new decimal(3, 0, 0, isNegative: false, 2));
				header.totales.totalAPagar = InvoicePrintService.FormatCursor(decimal.Parse(header.totales.totalAPagar) + num2 * new decimal(3, 0, 0, isNegative: false, 2));
			}
			else if (ConfigForm.HasVersionedCore())
			{
				foreignPaid += decimal.Parse(payment.monto);
				decimal d2 = new decimal(0);
				if (foreignPaid > totalToPay)
				{
					d2 = foreignPaid - totalToPay;
					foreignPaid = totalToPay;
					payment.monto = (decimal.Parse(payment.monto) - d2).ToString("N2");
				}
				// VES payments go to the front of the list, while foreign ones are appended at the
				// end.
				header.totales.formasPago.Insert(0, payment);
			}
			else
			{
				header.totales.formasPago.Insert(0, payment);
			}
			return true;
		}

		/// <summary>
		/// Completes and submits the document. The rate argument is never read, and failures return
		/// false instead of throwing.
		/// </summary>
		internal override bool IsValidRate(decimal rate)
		{
			string empty = "";
			try
			{
				// With no payment recorded, the whole totalAPagar is added as one "Crédito"
				// payment. Because it is VES, it goes through TryAddField's VES path.
				if (header.totales.formasPago.Count == 0)
				{
					header.identificacionDocumento.tipoDePago = "Crédito";
					TryAddField(ReceiptBase.LineKind.Payment, "Crédito", decimal.Parse(header.totales.totalAPagar));
				}
				List<TKVenRoot> list = new List<TKVenRoot>();
				if (Customer == PrinterOption.CreditNote)
				{
					// Must run after all payments, since foreign payments can raise totalAPagar
					// through IGTF.
					header.identificacionDocumento.montoFacturaAfectada = header.totales.totalAPagar;
				}
				if (exchangeRateUsd != new decimal(0) && !ConfigForm.HasVersionedCore())
				{
					header.totalesOtraMoneda = BuildForeignCurrencyTotals(header.totales, "USD", exchangeRateUsd);
				}
				list.Add(root);
				if (Memo.Contains(":SOPORTE:"))
				{
					string text = AppHelper.ExtractBetween(Memo, ":SOPORTE:", ":SOPORTE:");
					if (text != "")
					{
						// When Memo carries a SOPORTE block, the list is replaced by the documents
						// RetencionBuilder returns, so root is sent only if that result includes
						// it.
						list = RetencionBuilder.buildRetenObject(text, Customer == PrinterOption.CreditNote);
					}
				}
				string empty2 = "";
				string endpoint = "https://" + (ConfigForm.IsDemoConfig() ? "demo" : "") + "emisionv2.thefactoryhka.com.ve/api/Autenticacion";
				TKVenAuthorization obj = new TKVenAuthorization
				{
					usuario = ConfigForm.GetTfhkaToken(),
					clave = ConfigForm.GetTfhkaPassword()
				};
				AppHelper.EnableTls12();
				// The token from this response is sent with every emission request below.
				TKVenAuthorizationResult tKVenAuthorizationResult = AppHelper.SendRequest<TKVenAuthorizationResult>(endpoint, obj, "", IsPost: false, out empty2);
				if (tKVenAuthorizationResult == null || string.IsNullOrEmpty(tKVenAuthorizationResult.token))
				{
					AppHelper.ShowNotification(empty = "Access inválido: " + empty2, IsError: true);
					AppHelper.WriteLog(empty);
					return false;
				}
				string url = "https://" + (ConfigForm.IsDemoConfig() ? "demo" : "") + "emisionv2.thefactoryhka.com.ve/api/Emision";
				TKVenRootResultado tKVenRootResultado = null;
				foreach (TKVenRoot item in list)
				{
					AppHelper.LastResponse = "";
					tKVenRootResultado = AppHelper.SendRequest<TKVenRootResultado>(url, item, tKVenAuthorizationResult.token, IsPost: false, out empty2);
					if (tKVenRootResultado == null || tKVenRootResultado.resultado == null)
					{
						// Falls back to the last raw response when the request gave no error text.
						if (empty2 == "")
						{
							empty2 = AppHelper.LastResponse;
						}
						// Strips the JSON wrapper so the notification shows only the validation
						// messages.
						AppHelper.ShowNotification(empty = empty2.Replace("{\"validaciones\":[", "").Replace(",\"mensaje\":\"Documento no procesado\"}", "").Replace("]", "")
							.Replace("[", ""), IsError: true);
						AppHelper.WriteLog("ERRORER: " + empty);
						return false;
					}
					// Code "201" ends with false; the "Documento duplicado" text is assigned but
					// not shown or logged.
					if (tKVenRootResultado.USEJSON_codigo == "201")
					{
						empty = "Documento duplicado";
						return false;
					}
					// Each accepted document overwrites these properties, so with several
					// documents the last one's numbers are kept.
					Sequence = tKVenRootResultado.resultado.numeroControl + "::" + tKVenRootResultado.resultado.numeroDocumento;
					AuthorizationCode = tKVenRootResultado.resultado.urlConsulta;
					Reference = tKVenRootResultado.resultado.numeroControl;
					// The service's date and time must match "dd/MM/yyyy hh:mm:ss tt" in the
					// invariant culture, or ParseExact throws and the catch below returns false.
					CreatedAt = DateTime.ParseExact(tKVenRootResultado.resultado.fechaAsignacionNumeroControl + " " + tKVenRootResultado.resultado.horaAsignacion, "dd/MM/yyyy hh:mm:ss tt", CultureInfo.InvariantCulture);
					Serial = "DIGITAL";
					Code = "DIGITAL";
					AppHelper.WriteLog("Document authorized successfully. Auth Number: " + Sequence);
				}
				return true;
			}
			catch (Exception ex)
			{
				AppHelper.ShowNotification(empty = "Exception in closeDoc: " + ex.Message, IsError: true);
				AppHelper.WriteLog("ERRORER: " + empty);
				return false;
			}
		}

		/// <summary>
		/// The status and capability checks below return fixed values, since no physical printer is
		/// involved.
		/// </summary>
		internal override bool IsOnline()
		{
			return true;
		}

		internal override bool PrintZReport()
		{
			return true;
		}

		internal override bool IsValidCode(string code)
		{
			return true;
		}

		internal override bool HasTaxId()
		{
			return true;
		}

		internal override bool CanPrintTip()
		{
			return true;
		}

		internal override int CountItems(PrinterOption option)
		{
			return 0;
		}

		internal override bool IsPrinterReady()
		{
			return true;
		}

		internal override string ToPrintableText(string text)
		{
			return "OK|" + text;
		}

		/// <summary>
		/// The receipt number, cashier name and terminal id are fixed strings.
		/// </summary>
		internal override string GetReceiptNumber()
		{
			return "TKVen_Electronica";
		}

		internal override string GetCashierName()
		{
			return "TKVen_RUC";
		}

		internal override string GetTerminalId()
		{
			return "TKVen_Printer_001";
		}
	}
}
