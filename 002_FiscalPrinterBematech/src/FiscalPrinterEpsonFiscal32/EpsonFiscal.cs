/*
 * Drives a fiscal printer over a Windows serial port by calling kernel32 directly instead of using
 * a managed port class. openPort opens "Com" plus the port number, applies the DCB, queue sizes
 * and read timeouts, and stores the handle in fileHandle. printX sends a fixed sequence of seven
 * frames. Each frame is built as a space-separated hex string by createCommandHex, turned into
 * bytes by toBytes, and sent by WriteWord, which writes it, reads the reply and answers with 0x06.
 * Main shows the required order: openPort, then commands, then closePort.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace FiscalPrinterEpsonFiscal32
{
    public class EpsonFiscal
    {
        /// <summary>
        /// These two-character arguments become raw bytes through toHex, so INT_ZERO is sent as 00
        /// 00, INT_ONE as 00 01 and BYTE_TWO as 02.
        /// </summary>
        private static string INT_ZERO = "\x00" + "\x00";
        private static string INT_ONE = "\x00" + "\x01";
        private static string BYTE_TWO = "\x02";
        private static string INT_128 = "\x00" + "\x80";


				/// <summary>
				/// A value of 0 means no port is held. openPort sets the handle, closePort resets
				/// it to 0, and every command writes through it.
				/// </summary>
				private uint fileHandle = 0;

        [DllImport("kernel32.dll")]
        static extern uint CreateFileA(
        string lpFileName,
        uint dwDesiredAccess,
        uint dwShareMode,
        uint lpSecurityAttributes,
        uint dwCreationDisposition,
        uint dwFlagsAndAttributes,
        uint hTemplateFile
        );

        /// <summary>
        /// Mirrors the Win32 DCB field by field, with its flag bits carried in the single uint
        /// fDummy2. The fields add up to 28 bytes, the value createDcb puts in DCBLength.
        /// </summary>
        internal struct Dcb
        {

            internal uint DCBLength; //DWORD

            internal uint BaudRate; //DWORD

            internal uint fDummy2; //DWORD


            internal UInt16 wReserved; //WORD

            internal UInt16 XonLim; //WORD

            internal UInt16 XoffLim; //WORD

            internal byte ByteSize; //BYTE

            internal byte Parity; //BYTE

            internal byte StopBits; //BYTE

            internal sbyte XonChar; //char

            internal sbyte XoffChar; //char

            internal sbyte ErrorChar; //char

            internal sbyte EofChar; //char

            internal sbyte EvtChar; //char

            internal UInt16 wReserved1; //WORD

        }

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool SetCommState(uint hFile, ref Dcb lpDCB);

        [DllImport("kernel32.dll")]
        static extern bool SetupComm(uint hFile, uint dwInQueue, uint dwOutQueue);

        // COMMTIMEOUTS structure for the SetCommTimeout()
        internal struct COMMTIMEOUTS
        {
            public UInt32 ReadIntervalTimeout;
            public UInt32 ReadTotalTimeoutMultiplier;
            public UInt32 ReadTotalTimeoutConstant;
            public UInt32 WriteTotalTimeoutMultiplier;
            public UInt32 WriteTotalTimeoutConstant;
        }
        /// <summary>
        /// Matches the Win32 COMSTAT layout, with the bit flags packed into one DWORD ahead of the
        /// two queue counts.
        /// </summary>
        internal struct COMSTAT
        {
            public UInt32 Flags; // DWORD
            public UInt32 cbInQue; // DWORD
            public UInt32 cbOutQue; // DWORD
        }

        [DllImport("kernel32.dll")]
        static extern bool ClearCommError(uint hFile, out uint lpErrors,
            out COMSTAT lpStat);

        [DllImport("kernel32.dll")]
        static extern bool SetCommTimeouts(
            uint hFile,
            ref COMMTIMEOUTS lpCommTimeouts);

        [DllImport("kernel32.dll")]
        static extern bool PurgeComm(uint hFile, uint dwFlags);

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool WriteFile(
            uint hFile,
            [In] byte[] lpBuffer,
            uint nNumberOfBytesToWrite,
            out uint lpNumberOfBytesWritten,
            ref NativeOverlapped lpOverlapped);

        [DllImport("kernel32", SetLastError = true)]
        static extern bool ReadFile(
        /*HANDLE*/ uint hFile,
        /*LPVOID*/ byte[] pBuffer,
        /*DWORD*/ uint NumberOfBytesToRead,
        /*LPDWORD*/ out uint pNumberOfBytesRead,
        /*LPOVERLAPPED*/ ref NativeOverlapped lpOverlapped);

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool CloseHandle(uint hObject);



        /// <summary>
        /// Returns 1 when COM4 cannot be opened and 0 after the X sequence has been sent and the
        /// port closed.
        /// </summary>
        public static int Main(string[] args)
        {
            var printer = new EpsonFiscal();
            if (!printer.openPort(4))
            {
                return 1;
            }
            printer.printX();
            printer.closePort();
            return 0;
        }

        //COnfigura com << 38400,8,N,0 >>
        public bool openPort(int portNumber)
        {
            //establece propiedades del puerto con <CreateFile>
            fileHandle = CreateFileA
             ("Com" + portNumber, //N°de puerto
                       0xC0000000,  // dwDesiredAccess: GENERIC_READ | GENERIC_WRITE
                       0x00,  // share mode
                       0x00, // lpSecurityAttributes
                       3, // dwCreationDisposition: OPEN_EXISTING
                       0x00000080, // dwFlagsAndAttributes: FILE_ATTRIBUTE_NORMAL
                       0
             );

            if (fileHandle == 0)
            {
                return false;
            }
            else
            {
                // ClearCommError also clears any pending error state on the port, which Windows
                // requires before further I/O on a port that has reported an error.
                COMSTAT comStat = new COMSTAT();
                Dcb dcb = createDcb();
                COMMTIMEOUTS commTimeout = new COMMTIMEOUTS();
                // With both total read timeouts left at 0, ReadFile finishes once 10 ms pass
                // between incoming bytes after the first one, so one read collects one burst of
                // reply.
                commTimeout.ReadIntervalTimeout = 10;
                UInt32 commErrors = 0;

                // The && chain stops at the first setup call that fails, and the code after it
                // releases the handle so a half-configured port is not kept.
                if (SetCommState(fileHandle, ref dcb)
                    && SetupComm(fileHandle, 8192, 8192)
                    && ClearCommError(fileHandle, out commErrors, out comStat)
                    && SetCommTimeouts(fileHandle, ref commTimeout))
                {
                    return true;
                }
                closePort();
                return false;

            }
        }
        /// <summary>
        /// Resetting fileHandle to 0 makes a second call do nothing.
        /// </summary>
        private void closePort()
        {
            if (fileHandle != 0)
                CloseHandle(fileHandle);
            fileHandle = 0;
        }

        /// <summary>
        /// Sends seven frames in a fixed order. Each WriteWord call finishes its write, read and
        /// 0x06 reply before the next frame is built.
        /// </summary>
        public void printX()
        {
            string _postHeader = "E5 00 01";
            string _Code = "0107";
            WriteCommand(_postHeader, _Code, "", INT_ZERO);

            _postHeader = "E6 00 01";
            _Code = "0108";
            WriteCommand(_postHeader, _Code, "", INT_ZERO);

            _postHeader = "E7 05 07";
            _Code = "0114";
            WriteCommand(_postHeader, _Code, "", INT_ZERO);

            _postHeader = "E8 0A 01";
            _Code = "10FB";
            WriteCommand(_postHeader, _Code, "", INT_ONE, "Razon social del comprador", "", "", "12345678901234567890", "12", "", "", "", "", "", "", "", "");

            _postHeader = "E9 0A 1B";
            _Code = "090F";
            WriteCommand(_postHeader, _Code, "", BYTE_TWO, INT_128, "", "", "", "", "", "", "descripcion", "10000", "100", "1");

            _postHeader = "EA 0A 05";
            _Code = "037E";
            WriteCommand(_postHeader, _Code, "", INT_ZERO, "", "", "", "pago", "1");

            _postHeader = "EB 0A 06";
            _Code = "01C5";
            WriteCommand(_postHeader, _Code, "", INT_ONE, "", "", "", "", "");

        }

        private void WriteCommand(string _postHeader, string _Code, params string[] argList)
        {
            WriteWord(fileHandle, createCommandHex(_postHeader, _Code, argList));
        }



        /// <summary>
        /// Overwrites the elements of argList in place with their hex form. For example, header "E5
        /// 00 01", code "0107" and args {"", INT_ZERO} give "02 E5 00 01 1c 00 00 03 30 31 30 37".
        /// </summary>
        internal string createCommandHex(string _postHeader, string _Code, params string[] argList)
        {
            string _header = joinStr(" ", "02", _postHeader);
            for (int i = 0; i < argList.Length; i++)
            {
                argList[i] = toHex(argList[i]);
            }
            // Empty arguments leave " 1c  1c " runs with double spaces, and the header join adds
            // another double space when the first argument is empty.
            string _content = joinStr(" 1c ", argList);

            // Two Replace passes shrink runs of up to four spaces to one, but five would leave
            // two, which toBytes cannot parse.
            return joinStr(" ", _header, _content, "03", toHex(_Code)).Replace("  ", " ").Replace("  ", " ");
        }

        /// <summary>
        /// Encodes with Encoding.Default, so bytes for characters above 127 depend on the platform
        /// code page. For example, "12" gives "31 32" and "" gives "".
        /// </summary>
        internal string toHex(string noHexStr)
        {
            return BitConverter.ToString(ASCIIEncoding.Default.GetBytes(noHexStr)).Replace("-", " ");
        }
        internal string joinStr(string separator, params string[] strList)
        {
            return string.Join(separator, strList);
        }


        /// <summary>
        /// Clears stale input, sends the frame, waits for the reply, answers with the single byte
        /// 0x06, then purges both directions. A failed write or read throws Win32Exception using
        /// the error captured immediately after the call.
        /// </summary>
        private static void WriteWord(uint fileHandle, string s)
        {
            NativeOverlapped lpOverlapped = new NativeOverlapped();
            uint written = 0;
            uint read = 0;
            lpOverlapped = new NativeOverlapped();
            int retVal;
            bool success;
            success = PurgeComm(fileHandle, 0x0008); // PURGE_RXCLEAR

            byte[] s1 = toBytes(s);
            success = WriteFile(fileHandle, s1, (uint)s1.Length, out written, ref lpOverlapped);
            retVal = Marshal.GetLastWin32Error();
            if (!success)
                throw new Win32Exception(retVal);

            lpOverlapped = new NativeOverlapped();
            const int BUFSIZE = 8192;
            byte[] SerialBuffer1 = new byte[BUFSIZE];
            // The reply, up to 8192 bytes, lands in SerialBuffer1 under the timeouts set in
            // openPort.
            success = ReadFile(fileHandle, SerialBuffer1, BUFSIZE, out read, ref lpOverlapped);
            retVal = Marshal.GetLastWin32Error();
            if (!success)
                throw new Win32Exception(retVal);

            lpOverlapped = new NativeOverlapped();
            byte[] ack = toBytes("06");
            success = WriteFile(fileHandle, ack, (uint)ack.Length, out written, ref lpOverlapped);
            retVal = Marshal.GetLastWin32Error();
            if (!success)
                throw new Win32Exception(retVal);

            success = PurgeComm(fileHandle, 0x000F); // PURGE_RXCLEAR | PURGE_TXCLEAR | PURGE_TXABORT | PURGE_RXABORT
        }
        /// <summary>
        /// Splits on single spaces and parses each token as a base-16 byte, so "02 E5" gives {0x02,
        /// 0xE5}. An empty token or a value above FF throws.
        /// </summary>
        public static byte[] toBytes(string hexValues)
        {
            List<byte> hexBytes = new List<byte>();
            string[] hexValuesSplit = hexValues.Split(' ');
            foreach (String hex in hexValuesSplit) { hexBytes.Add(Convert.ToByte(hex, 16)); }
            return hexBytes.ToArray();
        }
        /// <summary>
        /// Parity 0 and StopBits 0 give no parity and one stop bit, which together with 8 data bits
        /// at 38400 matches the comment on openPort.
        /// </summary>
        private static Dcb createDcb()
        {
            return new Dcb
            {
                DCBLength = 28,
                BaudRate = 38400, // bits/second
                fDummy2 = 41,
                ByteSize = 8,
                Parity = 0,
                StopBits = 0
            };
        }
    }
}
