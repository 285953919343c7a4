/*
 * Declares the native entry points of the winfis32 library as static extern methods, plus short
 * constants for mode and protocol switches and a run of negative codes from -1 to -15. Every call
 * goes straight to the native library with no managed logic in between. Most functions take an
 * Int32 handler that identifies one connection. Text and status results come back through ref
 * parameters that the native side writes into.
 */
using System;
using System.Runtime.InteropServices;

namespace FiscalPrinterHasar {

    public static class WinFis32 {

        #region Constants

        public const short MODE_ANSI       = 1;
        public const short MODE_ASCII      = 0;
        public const short BUSYWAITING_OFF = 0;
        public const short BUSYWAITING_ON  = 1;
        public const short OLD_PROTOCOL    = 0;
        public const short NEW_PROTOCOL    = 1;
        /// <summary>
        /// The negative values run one per code from -1 to -15. The codes are short, while most
        /// imports return Int32, so a caller comparing an Int32 result against them relies on
        /// implicit widening.
        /// </summary>
        public const short ERROR_Renamed   = -1;
        public const short ERR_HANDLER     = -2;
        public const short ERR_ATOMIC      = -3;
        public const short ERR_TIMEOUT     = -4;
        public const short ERR_ALREADYOPEN = -5;
        public const short ERR_NOMEM       = -6;
        public const short ERR_NOTOPENYET  = -7;
        public const short ERR_INVALIDPTR  = -8;
        public const short ERR_STATPRN     = -9;
        public const short ERR_ABORT       = -10;
        public const short ERR_NOT_PORT    = -11;
        public const short ERR_TCPIP       = -12;
        public const short ERR_HOST_NOT_FOUND = -13;
        public const short ERR_HOST_TIMEOUT = -14;
        public const short ERR_NAK         = -15;

        #endregion

        #region Methods

        /// <summary>
        /// A Boolean parameter with no MarshalAs is passed as a four-byte Win32 BOOL, so true
        /// becomes 1 and false becomes 0.
        /// </summary>
        [DllImport("winfis32", EntryPoint = "SetModoEpson")]
        public static extern Int32 SetModoEpson(Boolean modo);

        [DllImport("winfis32", EntryPoint = "Abort")]
        public static extern void Abort(Int32 handler);

        [DllImport("winfis32", EntryPoint = "SetKeepAliveHandlerStdCall")]
        public static extern void SetKeepAliveHandlerStdCall(Int32 Ptr);

        [DllImport("winfis32", EntryPoint = "VersionDLLFiscal")]
        public static extern Int32 VersionDLLFiscal();

        [DllImport("winfis32", EntryPoint = "OpenComFiscal")]
        public static extern Int32 OpenComFiscal(Int32 puerto,  Int32 mode);

        [DllImport("winfis32", EntryPoint = "ReOpenComFiscal")]
        public static extern Int32 ReOpenComFiscal(Int32 puerto);

        /// <summary>
        /// VBByRefStr passes the string as an ANSI buffer sized from its current length, and then
        /// replaces the caller's string with whatever the native code left there. The hostname must
        /// therefore be a variable, not a literal.
        /// </summary>
        [DllImport("winfis32", EntryPoint = "OpenTcpFiscal", CharSet = CharSet.Ansi)]
        public static extern Int32 OpenTcpFiscal(
            [MarshalAs(UnmanagedType.VBByRefStr)] ref String hostname, 
            Int32 socket, 
            Double miliseg, 
            Int32 mode
        );

        [DllImport("winfis32", EntryPoint = "CloseComFiscal")]
        public static extern void CloseComFiscal(Int32 handler);

        [DllImport("winfis32", EntryPoint = "InitFiscal")]
        public static extern Int32 InitFiscal(Int32 handler);

        [DllImport("winfis32", EntryPoint = "CambiarVelocidad")]
        public static extern Int32 CambiarVelocidad(Int32 handler, Int32 NewSpeed);

        [DllImport("winfis32", EntryPoint = "BusyWaitingMode")]
        public static extern void BusyWaitingMode(Int32 mode);

        [DllImport("winfis32", EntryPoint = "ProtocolMode")]
        public static extern void ProtocolMode(Int32 mode);

        [DllImport("winfis32", EntryPoint = "SearchPrn")]
        public static extern Int32 SearchPrn(Int32 handler);

        /// <summary>
        /// The packet text is sent as an ANSI buffer. Because the parameter is ref, the caller's
        /// string is replaced after the call with the buffer's content.
        /// </summary>
        [DllImport("winfis32", EntryPoint = "MandaPaqueteFiscal", CharSet = CharSet.Ansi)]
        public static extern Int32 MandaPaqueteFiscal(
            Int32 handler,
            [MarshalAs(UnmanagedType.VBByRefStr)] ref String Buffer
        );

        /// <summary>
        /// The native side can write only as many characters as the passed string already holds. A
        /// buffer such as new string(' ', 500) leaves room for 500 characters, and a shorter string
        /// cuts the response off.
        /// </summary>
        [DllImport("winfis32", EntryPoint = "UltimaRespuesta", CharSet = CharSet.Ansi)]
        public static extern Int32 UltimaRespuesta(
            Int32 handler,
            [MarshalAs(UnmanagedType.VBByRefStr)] ref String Buffer
        );

        /// <summary>
        /// Both status words are 16-bit and are written through the ref parameters, so their values
        /// are read after the call returns.
        /// </summary>
        [DllImport("winfis32", EntryPoint = "UltimoStatus")]
        public static extern Int32 UltimoStatus(Int32 handler, 
            ref Int16 FiscalStatus,
            ref Int16 PrinterStatus
        );

        [DllImport("winfis32", EntryPoint = "SetCmdRetries")]
        public static extern Int32 SetCmdRetries(Int32 cat);

        [DllImport("winfis32", EntryPoint = "SetSndRetries")]
        public static extern Int32 SetSndRetries(Int32 cat);

        [DllImport("winfis32", EntryPoint = "SetRcvRetries")]
        public static extern Int32 SetRcvRetries(Int32 cat);

        /// <summary>
        /// Unlike the VBByRefStr imports, Idcmd is marshaled as an ANSI BSTR, a length-prefixed
        /// string that is written back into the ref argument.
        /// </summary>
        [DllImport("winfis32", EntryPoint = "ObtenerNumeroDePaquetes", CharSet = CharSet.Ansi)]
        public static extern Int32 ObtenerNumeroDePaquetes(Int32 handler,
            ref Int32 Paqsend,
            ref Int32 Paqrec,
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String Idcmd
        );
    }
    #endregion
}
