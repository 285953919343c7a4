/*
 * Declares native entry points into BemaFi32.dll for a fiscal printer, covering receipts, item
 * sales and voids, payments, credit notes, reports, cash movements, the cash drawer and readings
 * returned as text. Every extern returns an int status code that this class does not inspect.
 * After a call, Analisa_RetornoImpresora asks the DLL for the printer's status bytes and turns
 * each set bit into a Spanish message appended to the shared static Err_Mensajes. Nothing here
 * ever clears Err_Mensajes, so messages from successive checks pile up until a caller reassigns
 * it.
 */
using System.Runtime.CompilerServices;
using System.Runtime;
using System.Runtime.InteropServices;


namespace FiscalPrinterBematech
{
    /// <summary>
    /// Holds only static members, so the sole state shared by all callers in the process is
    /// Err_Mensajes.
    /// </summary>
    public class BemaFI32
    {
        /// <summary>
        /// Accumulates "; "-terminated status messages from Analisa_RetornoImpresora. It starts
        /// empty and only grows through +=, so a check that finds no set bits leaves earlier text
        /// in place.
        /// </summary>
        public static string Err_Mensajes = "";

        /// <summary>
        /// These declarations set no CharSet, and C# DllImport defaults to ANSI, so each string
        /// goes to the DLL as a single-byte char pointer. Amounts, quantities and rates therefore
        /// travel as caller-formatted text rather than as numbers.
        /// </summary>
        [DllImport("BemaFi32.dll")]
        public static extern int Bematech_FI_ProgramaAlicuota(string Alicuota, int ICMS_ISS);
        [DllImport("BemaFi32.dll")]
        public static extern int Bematech_FI_ProgramaRedondeo();
        [DllImport("BemaFi32.dll")]
        public static extern int Bematech_FI_ProgramaTruncamiento();
        [DllImport("BemaFi32.dll")]
        public static extern int Bematech_FI_AbreComprobanteDeVenta(string RIF, string Nombre);
        [DllImport("BemaFi32.dll")]
        public static extern int Bematech_FI_AbreComprobanteDeVentaEx(string RIF, string Nombre, string Direccion);
        /// <summary>
        /// Quantity, unit price and discount are strings, while the count of decimal places is the
        /// only numeric argument.
        /// </summary>
        [DllImport("BemaFi32.dll")]
        public static extern int Bematech_FI_VendeArticulo(string Codigo, string Descripcion, string Alicuota, string TipoCantidad, string Cantidad, int CasasDecimales, string ValorUnitario, string TipoDescuento, string Descuento);
        [DllImport("BemaFi32.dll")]
        public static extern int Bematech_FI_AnulaArticuloAnterior();
        [DllImport("BemaFi32.dll")]
        public static extern int Bematech_FI_AnulaCupon();
        [DllImport("BemaFi32.dll")]
        public static extern int Bematech_FI_CierraCupon(string FormaPago, string IncrementoDescuento, string TipoIncrementoDescuento, string ValorIncrementoDescuento, string ValorPago, string Mensaje);
        [DllImport("BemaFi32.dll")]
        public static extern int Bematech_FI_IniciaCierreCupon(string IncrementoDescuento, string TipoIncrementoDescuento, string ValorIncrementoDescuento);
        [DllImport("BemaFi32.dll")]
        public static extern int Bematech_FI_EfectuaFormaPago(string FormaPago, string ValorFormaPago);
        [DllImport("BemaFi32.dll")]
        public static extern int Bematech_FI_FinalizaCierreCupon(string Mensaje);
        [DllImport("BemaFi32.dll")]
        public static extern int Bematech_FI_DevolucionArticulo(string Codigo, string Descripcion, string Alicuota, string TipoCantidad, string Cantidad, int CasasDecimales, string ValorUnit, string TipoDescuento, string ValorDesc);
        [DllImport("BemaFi32.dll")]
        public static extern int Bematech_FI_AbreNotaDeCredito(string Nombre, string NumeroSerie, string RIF, string Dia, string Mes, string Ano, string Hora, string Minuto, string Segundo, string COO, string MsjPromocional);
        [DllImport("BemaFi32.dll")]
        public static extern int Bematech_FI_SubTotalizaCuponMFD();
        /// <summary>
        /// VBByRefStr hands the native side a writable buffer sized from the string passed in and
        /// copies the result back into it. Callers therefore pass a string already long enough for
        /// the reply, since the native code has no room beyond its length.
        /// </summary>
        [DllImport("BemaFi32.dll")]
        public static extern int Bematech_FI_NumeroSerie([MarshalAs(UnmanagedType.VBByRefStr)] ref string result);
        [DllImport("BemaFi32.dll")]
        public static extern int Bematech_FI_CNPJMFD([MarshalAs(UnmanagedType.VBByRefStr)] ref string result);
        [DllImport("BemaFi32.dll")]
        public static extern int Bematech_FI_LecturaX();
        [DllImport("BemaFi32.dll")]
        public static extern int Bematech_FI_LecturaXSerial();
        [DllImport("BemaFi32.dll")]
        public static extern int Bematech_FI_ReduccionZ(string Fecha, string Hora);
        [DllImport("BemaFi32.dll")]
        public static extern int Bematech_FI_InformeGerencial(string Texto);
        [DllImport("BemaFi32.dll")]
        public static extern int Bematech_FI_CierraInformeGerencial();
        [DllImport("BemaFi32.dll")]
        public static extern int Bematech_FI_RecebimientoNoFiscal(string IndiceTotalizador, string Valor, string FormaPago);
        [DllImport("BemaFi32.dll")]
        public static extern int Bematech_FI_AbreComprobanteNoFiscalVinculado(string FormaPago, string Valor, string NumeroCupon);
        [DllImport("BemaFi32.dll")]
        public static extern int Bematech_FI_ImprimeComprobanteNoFiscalVinculado(string Texto);
        [DllImport("BemaFi32.dll")]
        public static extern int Bematech_FI_ImprimeInformeGerencialMFD(string Texto);
        [DllImport("BemaFi32.dll")]
        public static extern int Bematech_FI_CierraComprobanteNoFiscalVinculado();
        [DllImport("BemaFi32.dll")]
        public static extern int Bematech_FI_Sangria(string Valor);
        [DllImport("BemaFi32.dll")]
        public static extern int Bematech_FI_ExtenderDescripcionArticulo(string extended);
        [DllImport("BemaFi32.dll")]
        public static extern int Bematech_FI_Provision(string Valor, string FormaPago);
        [DllImport("BemaFi32.dll")]
        public static extern int Bematech_FI_Agregado([MarshalAs(UnmanagedType.VBByRefStr)] ref string ValorIncrementos);
        [DllImport("BemaFi32.dll")]
        public static extern int Bematech_FI_Cancelamientos([MarshalAs(UnmanagedType.VBByRefStr)] ref string ValorCancelamientos);
        [DllImport("BemaFi32.dll")]
        public static extern int Bematech_FI_DatosUltimaReduccion([MarshalAs(UnmanagedType.VBByRefStr)] ref string DatosReduccion);
        [DllImport("BemaFi32.dll")]
        public static extern int Bematech_FI_Descuentos([MarshalAs(UnmanagedType.VBByRefStr)] ref string ValorDescuentos);
        [DllImport("BemaFi32.dll")]
        public static extern int Bematech_FI_NumeroCuponesAnulados([MarshalAs(UnmanagedType.VBByRefStr)] ref string NumeroCancelamientos);
        [DllImport("BemaFi32.dll")]
        public static extern int Bematech_FI_RetornoAlicuotas([MarshalAs(UnmanagedType.VBByRefStr)] ref string Alicuotas);
        [DllImport("BemaFi32.dll")]
        public static extern int Bematech_FI_AccionaGaveta();
        [DllImport("BemaFi32.dll")]
        public static extern int Bematech_FI_Autenticacion();
        [DllImport("BemaFi32.dll")]
        public static extern int Bematech_FI_ProgramaCaracterAutenticacion(string Parametros);
        /// <summary>
        /// The drawer state comes back through the out int, apart from the int status the call
        /// returns.
        /// </summary>
        [DllImport("BemaFi32.dll")]
        public static extern int Bematech_FI_VerificaEstadoGaveta(out int EstadoGaveta);
        [DllImport("BemaFi32.dll")]
        public static extern int Bematech_FI_ImpresionCintaDetalle(string Tipo, string DatoInicial, string DatoFinal, string Usuario);
        /// <summary>
        /// CharSet.Ansi here matches the default the other declarations get implicitly. The
        /// upper-case file name loads the same DLL because Windows resolves module names
        /// case-insensitively.
        /// </summary>
        [DllImport("BEMAFI32.DLL", CharSet = CharSet.Ansi)]
        public static extern int Bematech_FI_IniciaCierreCuponIGTF(string ValorIGTF);
        [DllImport("BemaFi32.dll")]
        public static extern int Bematech_FI_AbrePuertaSerial();
        [DllImport("BemaFi32.dll")]
        public static extern int Bematech_FI_CierraPuertaSerial();



         /// <summary>
         /// The DLL fills the three status values through the refs, and Analisa_RetornoImpresora
         /// reads them after the call.
         /// </summary>
         [DllImport("BemaFi32.dll")]
         public static extern int Bematech_FI_RetornoImpresora(ref int ACK, ref int  ST1, ref int ST2);


        /// <summary>
        /// Decodes ST1 and ST2 as bit fields by testing each bit from 128 down to 1 and subtracting
        /// it when it is set, so messages appear highest bit first. This only splits cleanly for
        /// values 0–255, because a larger value still has 128 or more left after the first
        /// subtraction.
        /// </summary>
        public static void Analisa_RetornoImpresora()
        {
            // C# requires the three locals to be assigned before they can be passed by ref, so all
            // three start at 0.
            int i = 0;
            int ACK, ST1, ST2;
            ST2 = i;
            ST1 = i;
            ACK = i;
            Bematech_FI_RetornoImpresora(ref ACK, ref ST1, ref ST2);

            // Worked example: ST1 = 194 passes the 128 test (giving "Fin de Papel" and leaving
            // 66), then the 64 test ("Poco Papel", leaving 2), skips 32, 16, 8 and 4, then passes
            // the 2 test ("Comprobante Abierto", leaving 0).
            if (ST1 >= 128)
            { 
                ST1 = ST1 - 128;
                Err_Mensajes += "Fin de Papel; ";
            } 
            if (ST1 >= 64)
            { 
                ST1 = ST1 - 64;
                Err_Mensajes += "Poco Papel; ";
            }
            if (ST1 >= 32)
            { 
                ST1 = ST1 - 32;
                Err_Mensajes += "Error en el Reloj; ";
            }
            if (ST1 >= 16)
            { 
                ST1 = ST1 - 16;
                Err_Mensajes += "Impresora en ERROR; ";
            }
            if (ST1 >= 8)
            { 
                ST1 = ST1 - 8;
                Err_Mensajes += "CMD no iniciado con ESC; ";
            }
            if (ST1 >= 4)
            { 
                ST1 = ST1 - 4;
                Err_Mensajes += "Comando Inexistente; ";
            }
            if (ST1 >= 2)
            { 
                ST1 = ST1 - 2;
                Err_Mensajes += "Comprobante Abierto; ";
            }
            if (ST1 >= 1)
            { 
                ST1 = ST1 - 1;
                Err_Mensajes += "Nº de Parámetros Inválidos; ";
            }

            // ST2 goes through the same descending subtract-and-append pass. Its messages follow
            // any from ST1 in Err_Mensajes.
            if (ST2 >= 128)
            { 
                ST2 = ST2 - 128;
                Err_Mensajes += "BIT 7 - Tipo de Parámetro Inválido; ";
            }
            if (ST2 >= 64)
            { 
                ST2 = ST2 - 64;
                Err_Mensajes += "BIT 6 - Memória Fiscal Llena; ";
            }
            if (ST2 >= 32)
            { 
                ST2 = ST2 - 32;
                Err_Mensajes += "BIT 5 - CMOS no es Volátil; ";
            }
            if (ST2 >= 16)
            { 
                ST2 = ST2 - 16;
                Err_Mensajes += "Impuesto no programado; ";
            }
            if (ST2 >= 8)
            { 
                ST2 = ST2 - 8;
                Err_Mensajes += "Impuestos llenas; ";
            }
            if (ST2 >= 4)
            { 
                ST2 = ST2 - 4;
                Err_Mensajes += "Anulación no permitida; ";
            }
            if (ST2 >= 2)
            { 
                ST2 = ST2 - 2;
                Err_Mensajes += "RUC no programado; ";
            }
            if (ST2 >= 1)
            { 
                ST2 = ST2 - 1;
                Err_Mensajes += "Comando no ejecutado; ";
            }
        }

        /// <summary>
        /// The receipt and fiscal document numbers come back through the same pre-sized ref string
        /// buffer as the other readers.
        /// </summary>
        [DllImport("BemaFi32.dll")]
        public static extern int  Bematech_FI_NumeroCupon([MarshalAs(UnmanagedType.VBByRefStr)] ref string NroCupon);
        [DllImport("BemaFi32.dll")]
        public static extern int  Bematech_FI_NumeroComprobanteFiscal([MarshalAs(UnmanagedType.VBByRefStr)] ref string NroCupon);
        [DllImport("BemaFi32.dll")]
        public static extern int  Bematech_FI_CodigoBarrasCODE128MFD(string promotionnalMessage); 
        /// <summary>
        /// Besides the two strings, every barcode layout setting is passed by value as a 32-bit
        /// int.
        /// </summary>
        [DllImport("BemaFi32.dll")]
        public static extern int  Bematech_FI_FinalizaCierreCuponCodigoBarrasMFD(string promotionnalMessage, string barcodeType, string barcodeString, int height, int width, int iPosicionCaracteres, int iFonte, int margin, int correctionCode, int iColunas); 
        [DllImport("BemaFi32.dll")]
        public static extern int  Bematech_FI_ContadorNotaDeCreditoMFD([MarshalAs(UnmanagedType.VBByRefStr)] ref string NroCupon);
        [DllImport("BemaFi32.dll")]
        public static extern int  Bematech_FI_ContadorNotaDeCredito([MarshalAs(UnmanagedType.VBByRefStr)] ref string NroCupon);
        [DllImport("BemaFi32.dll")]
        public static extern int  Bematech_FI_NumeroReducciones([MarshalAs(UnmanagedType.VBByRefStr)] ref string Reducciones);
        [DllImport("BemaFi32.dll")]
        public static extern int  Bematech_FI_AbreCuponMFD(string cRIF, string cNombre, string cDireccion);

    }
}
