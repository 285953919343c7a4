/*
 * Appends a segment of the form L99|signature| to a text file named on the command line. The
 * file's text, with line breaks removed and trimmed, is hashed with SHA-256. The 64-character
 * lowercase hex digest is then encrypted with an RSA public key, read as Base64
 * SubjectPublicKeyInfo from the Key field of a JSON file, and the Base64 ciphertext becomes the
 * signature. Main calls AppendL99Line, which chains Sha256Hex and EncryptHashWithPublicKey; the
 * key is decoded by a small DER reader (the ReadAsn1 helpers, ReadAsnLength and PeekByte) that
 * walks the bytes forward through one shared BinaryReader.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Web.Script.Serialization; // referencia a System.Web.Extensions

namespace ExecL99
{
    internal class Program
    {
        /// <summary>
        /// Used for both the read and the append in AppendL99Line, so the appended segment is
        /// written in the encoding the file was read with; the hash itself always uses the UTF-8
        /// bytes of the decoded text.
        /// </summary>
        static System.Text.Encoding encoding = System.Text.Encoding.Default;

        /// <summary>
        /// Exit codes: 1 for a wrong argument count, 0 after the segment is appended, and 2 when
        /// any exception escapes, with only its message printed.
        /// </summary>
        static int Main(string[] args)
        {
            System.Console.WriteLine(encoding.EncodingName + encoding.WebName + encoding.CodePage.ToString());
            Console.ReadLine();
            if (args.Length != 2)
            {
                Console.WriteLine("Usage:");
                Console.WriteLine("  L99SignerApp <filePath> <jsonPath>");
                Console.WriteLine();
                Console.WriteLine("Example:");
                Console.WriteLine("  L99SignerApp \"C:\\ruta\\archivo.txt\" \"C:\\ruta\\licencia.json\"");
                return 1;
            }

            // Paths are used as given, so relative ones resolve against the working directory.
            string filePath = args[0];
            string jsonPath = args[1];

            try
            {
                AppendL99Line(filePath, jsonPath);
                Console.WriteLine("L99 line appended successfully.");
                // Runs only after a successful append, so the copy written here already ends with
                // the L99 segment; its relative name is the encoding name, a ')' and
                // lastAttempt.txt.
                System.IO.File.WriteAllText( encoding.EncodingName +")"+ "lastAttempt.txt", System.IO.File.ReadAllText(filePath));
                return 0;
            }
            catch (Exception exp)
            {
                Console.WriteLine("Error:");
                Console.WriteLine(exp.Message);
                return 2;
            }
        }

        /// <summary>
        /// Reads the file, generates SHA-256, encrypts with RSA public key,
        /// and appends the final "L99|..." line to the same file.
        /// </summary>
        public static void AppendL99Line(string filePath, string jsonPath)
        {
            // ----- Leer archivo completo -----
            string content = File.ReadAllText(filePath, encoding);

            // Eliminar CR/LF y espacios sobrantes
            content = content.Replace("\r", "");
            // Because every CR and LF is removed before hashing, the lines are hashed as one
            // joined string, e.g. "A\r\nB" hashes as "AB"; the file on disk keeps its line breaks.
            content = content.Replace("\n", "");
            content = content.Trim();

            // A whitespace-only file is empty after Trim and is rejected here, before the JSON is
            // opened.
            if (string.IsNullOrEmpty(content))
            {
                throw new InvalidOperationException("El archivo no puede estar vacío para generar la línea 99.");
            }

            byte[] hashingBytes = Encoding.UTF8.GetBytes(content);

            // ----- Leer JSON (Base64 X.509 SPKI en campo Key) -----
            string json = File.ReadAllText(jsonPath);
            JavaScriptSerializer ser = new JavaScriptSerializer();
            Dictionary<string, object> dict =
                ser.Deserialize<Dictionary<string, object>>(json);

            // A missing Key throws KeyNotFoundException and a null value throws on ToString; both
            // reach Main's catch and give exit code 2.
            string publicKey = dict["Key"].ToString();

            if (string.IsNullOrEmpty(publicKey))
            {
                throw new InvalidOperationException(
                    "El JSON no contiene una clave pública válida en el campo 'Key'.");
            }

            // SHA-256 en hex (64 caracteres)
            string hash = Sha256Hex(content);

            // Cifrar el HEX del hash
            string signature = EncryptHashWithPublicKey(hash, publicKey);

            // Línea final
            string l99Line = "L99|" + signature + "|";

            // Guardar en el mismo archivo al final
            File.AppendAllText(filePath, l99Line, encoding);
        }

        /// <summary>
        /// Computes SHA-256 and returns hex string (64 chars).
        /// </summary>
        public static string Sha256Hex(string text)
        {
            if (text == null)
                throw new ArgumentNullException("text");

            using (SHA256 sha256 = SHA256.Create())
            {
                byte[] data = Encoding.UTF8.GetBytes(text);
                byte[] hash = sha256.ComputeHash(data);

                // SHA-256 yields 32 bytes, each written as two lowercase hex digits by x2, so the
                // result is always 64 characters, e.g. byte 0x0A becomes "0a".
                StringBuilder sb = new StringBuilder(hash.Length * 2);
                foreach (byte b in hash)
                    sb.Append(b.ToString("x2"));

                return sb.ToString();
            }
        }

        /// <summary>
        /// Encrypts HEX hash using the PUBLIC key from Base64 X.509 SubjectPublicKeyInfo (SPKI, standard Java format).
        /// </summary>
        public static string EncryptHashWithPublicKey(string hashText, string publicKeyBase64)
        {
            if (hashText == null)
                throw new ArgumentNullException("hashText");
            if (publicKeyBase64 == null)
                throw new ArgumentNullException("publicKeyBase64");

            // 1) Sanitizar Base64 (quitar saltos de línea, espacios, etc.)
            string clean = SanitizeBase64(publicKeyBase64);

            // 2) Base64 -> bytes DER X509 SPKI
            byte[] spkiDer = Convert.FromBase64String(clean);

            // 3) Parsear estructura ASN.1 SPKI y extraer Modulus / Exponent
            RSAParameters rsaParams = ParseX509SubjectPublicKeyInfo(spkiDer);

            // 4) Convertir texto a bytes UTF-8
            byte[] hashingBytes = Encoding.UTF8.GetBytes(hashText);

            // 5) RSA con los parámetros extraídos
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                // Only Modulus and Exponent are set, which is all public-key encryption needs.
                rsa.ImportParameters(rsaParams);

                // PKCS#1 v1.5
                byte[] encryptedBytes = rsa.Encrypt(hashingBytes, false);

                // PKCS#1 v1.5 encryption padding is randomized, so the same hash gives a different
                // signature on each run; with a 2048-bit key the 64 input bytes fit under the
                // 245-byte limit, and the 256-byte result becomes 344 Base64 characters.
                return Convert.ToBase64String(encryptedBytes);
            }
        }

        /// <summary>
        /// Elimina espacios, CR, LF, tabs, etc. y devuelve SOLO el Base64 limpio.
        /// </summary>
        private static string SanitizeBase64(string s)
        {
            StringBuilder sb = new StringBuilder(s.Length);
            foreach (char c in s)
            {
                // Keeps only the standard Base64 alphabet and padding, so spaces, tabs and line
                // breaks from wrapped key text vanish; any other character is dropped silently as
                // well.
                if ((c >= 'A' && c <= 'Z') ||
                    (c >= 'a' && c <= 'z') ||
                    (c >= '0' && c <= '9') ||
                    c == '+' || c == '/' || c == '=')
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Parsea X.509 SubjectPublicKeyInfo (SPKI / RFC 5280) y devuelve RSAParameters.
        /// </summary>
        private static RSAParameters ParseX509SubjectPublicKeyInfo(byte[] spkiDer)
        {
            using (MemoryStream ms = new MemoryStream(spkiDer))
            using (BinaryReader br = new BinaryReader(ms))
            {
                // Each SEQUENCE call consumes only the tag and the length, so the reader steps
                // into the structure instead of skipping it; the declared lengths are never
                // compared with the data.
                ReadAsn1Sequence(br);         // Outer SEQUENCE
                ReadAsn1Sequence(br);         // AlgorithmIdentifier
                // The OID bytes are skipped without being compared to any value, and parsing
                // continues as an RSA key.
                ReadAsn1Oid(br);             // Algorithm OID

                // Optional parameters NULL
                if (PeekByte(br) == 0x05)
                {
                    // Tag 0x05 is ASN.1 NULL, the usual RSA algorithm parameter, normally with
                    // length 0; any other tag means there are no parameters and the BIT STRING
                    // must follow directly.
                    br.ReadByte();
                    int len0 = ReadAsnLength(br);
                    if (len0 > 0)
                        br.ReadBytes(len0);
                }

                byte bitstring = br.ReadByte();
                if (bitstring != 0x03)
                {
                    throw new CryptographicException("Expected BIT STRING in SubjectPublicKeyInfo.");
                }

                int bsLen = ReadAsnLength(br);
                // The first BIT STRING content byte counts unused trailing bits and must be 0
                // here; the RSAPublicKey SEQUENCE of modulus, then exponent, follows immediately.
                byte unused = br.ReadByte();
                if (unused != 0)
                {
                    throw new CryptographicException("Invalid BIT STRING (unused bits != 0).");
                }

                ReadAsn1Sequence(br); // inner RSAPublicKey SEQUENCE

                byte[] modulus = ReadAsn1Integer(br);
                byte[] exponent = ReadAsn1Integer(br);

                RSAParameters rsaParams = new RSAParameters();
                rsaParams.Modulus = modulus;
                rsaParams.Exponent = exponent;

                return rsaParams;
            }
        }

        private static void ReadAsn1Sequence(BinaryReader br)
        {
            byte tag = br.ReadByte();
            if (tag != 0x30)
            {
                throw new CryptographicException("Expected ASN.1 SEQUENCE.");
            }
            ReadAsnLength(br);
        }

        private static void ReadAsn1Oid(BinaryReader br)
        {
            byte tag = br.ReadByte();
            if (tag != 0x06)
            {
                throw new CryptographicException("Expected ASN.1 OID.");
            }
            int len = ReadAsnLength(br);
            br.ReadBytes(len);
        }

        private static byte[] ReadAsn1Integer(BinaryReader br)
        {
            byte tag = br.ReadByte();
            if (tag != 0x02)
            {
                throw new CryptographicException("Expected ASN.1 INTEGER.");
            }
            int len = ReadAsnLength(br);
            byte[] value = br.ReadBytes(len);

            // Quitar cero inicial en valores positivos
            if (value.Length > 1 && value[0] == 0x00)
            {
                // DER prefixes 0x00 to a positive INTEGER whose top bit is set, and RSAParameters
                // wants the unsigned magnitude, so e.g. a 257-byte modulus starting with 00
                // becomes 256 bytes for a 2048-bit key; a lone 0x00 byte is kept.
                byte[] tmp = new byte[value.Length - 1];
                Buffer.BlockCopy(value, 1, tmp, 0, tmp.Length);
                value = tmp;
            }

            return value;
        }

        private static int ReadAsnLength(BinaryReader br)
        {
            int b = br.ReadByte();

            // Short form: a first byte below 0x80 is the length itself, e.g. 0x30 gives 48.
            if (b < 0x80)
            {
                return b;
            }

            // Long form: the low seven bits count the big-endian length bytes that follow, e.g.
            // 0x82 0x01 0x0F gives two octets and a length of 0x010F = 271; zero octets
            // (indefinite length) and more than four are rejected.
            int octets = b & 0x7F;
            if (octets == 0 || octets > 4)
            {
                throw new CryptographicException("Invalid ASN.1 length.");
            }

            int len = 0;
            for (int i = 0; i < octets; i++)
            {
                len = (len << 8) | br.ReadByte();
            }

            return len;
        }

        private static byte PeekByte(BinaryReader br)
        {
            byte b = br.ReadByte();
            // Steps back one byte so the caller still reads the tag itself; this needs a seekable
            // stream, which the MemoryStream provides, and at end of data ReadByte throws
            // EndOfStreamException.
            br.BaseStream.Position -= 1;
            return b;
        }
    }
}
