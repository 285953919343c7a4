/*
 * Tests ExecL99.Program with a fresh 1024-bit RSA pair: its public half is written as a JSON "Key"
 * holding a base64 DER SubjectPublicKeyInfo, AppendL99Line signs a text file with it, and the
 * appended field is decrypted with the private half and compared with Sha256Hex of the text
 * without line breaks. Refused inputs and Main's exit codes are checked too. Each test instance
 * works in its own temporary folder, which Dispose deletes with the key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using ExecL99;
using Xunit;

public class L99SignerTests : IDisposable
{
    readonly string dir = Path.Combine(Path.GetTempPath(), "l99-" + Guid.NewGuid().ToString("N"));
    readonly RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(1024);

    public L99SignerTests() { Directory.CreateDirectory(dir); }
    public void Dispose() { rsa.Dispose(); Directory.Delete(dir, true); }

    /// <summary>
    /// Short-form lengths cover bodies under 128 bytes; longer ones get 0x82 and two big-endian
    /// length bytes, so a 140-byte body gets 0x82 0x00 0x8C, and bodies must stay under 65536
    /// bytes.
    /// </summary>
    static byte[] Der(byte tag, params byte[][] parts)
    {
        byte[] body = parts.SelectMany(p => p).ToArray();
        var head = new List<byte> { tag };
        if (body.Length < 0x80) head.Add((byte)body.Length);
        else { head.Add(0x82); head.Add((byte)(body.Length >> 8)); head.Add((byte)body.Length); }
        return head.Concat(body).ToArray();
    }

    /// <summary>
    /// A leading zero keeps a value whose top bit is set positive, so a 128-byte modulus starting
    /// at 0x80 or above is written as 129 bytes.
    /// </summary>
    static byte[] Integer(byte[] v) { return Der(0x02, v[0] >= 0x80 ? new byte[] { 0 }.Concat(v).ToArray() : v); }

    string KeyFile(string json)
    {
        string path = Path.Combine(dir, "key.json");
        File.WriteAllText(path, json);
        return path;
    }

    string PublicKeyJson()
    {
        RSAParameters p = rsa.ExportParameters(false);
        // The algorithm identifier is a SEQUENCE of an OID (tag 0x06) and a DER NULL.
        byte[] algorithm = Der(0x30, Der(0x06, new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x01 }), new byte[] { 0x05, 0x00 });
        byte[] key = Der(0x30, Integer(p.Modulus), Integer(p.Exponent));
        // The BIT STRING's first byte counts unused bits, here none.
        byte[] spki = Der(0x30, algorithm, Der(0x03, new byte[] { 0 }, key));
        // Base64 holds no quotes or backslashes, so the JSON needs no escaping.
        return "{\"Key\":\"" + Convert.ToBase64String(spki) + "\"}";
    }

    string TextFile(string text)
    {
        string path = Path.Combine(dir, "doc.txt");
        File.WriteAllText(path, text);
        return path;
    }

    [Fact]
    public void AppendedLineDecryptsToHashOfTextWithoutLineBreaks()
    {
        string text = "FACTURA 0001\r\nCLIENTE|10.00\r\nTOTAL|11.60\r\n";
        string file = TextFile(text);

        Program.AppendL99Line(file, KeyFile(PublicKeyJson()));

        string written = File.ReadAllText(file);
        Assert.StartsWith(text + "L99|", written);
        Assert.EndsWith("|", written);
        // Skipping text.Length + 4 drops the original text and "L99|", and TrimEnd removes the
        // closing pipe.
        string field = written.Substring(text.Length + 4).TrimEnd('|');
        // Passing false selects PKCS#1 v1.5 padding, so the key must have been used with that
        // padding.
        string hash = Encoding.UTF8.GetString(rsa.Decrypt(Convert.FromBase64String(field), false));
        Assert.Equal(Program.Sha256Hex(text.Replace("\r", "").Replace("\n", "")), hash);
        // A SHA-256 hash is 32 bytes, 64 hexadecimal characters.
        Assert.Equal(64, hash.Length);
    }

    [Fact]
    public void EmptyFileOrMissingKeyIsRefused()
    {
        string key = KeyFile(PublicKeyJson());
        // Text that is only spaces and line breaks is refused, and a key file without "Key" fails
        // on the missing entry.
        Assert.Throws<InvalidOperationException>(() => Program.AppendL99Line(TextFile("\r\n \r\n"), key));
        Assert.Throws<KeyNotFoundException>(() => Program.AppendL99Line(TextFile("LINEA\r\n"), KeyFile("{\"Otro\":\"x\"}")));
        // doc.txt was last written by the second call, so this shows the missing key left that
        // file unchanged.
        Assert.Equal("LINEA\r\n", File.ReadAllText(Path.Combine(dir, "doc.txt")));
    }

    /// <summary>
    /// Gives Program.Main one empty line as its console input, then calls the private static Main
    /// by reflection.
    /// </summary>
    static int Main(params string[] args)
    {
        Console.SetIn(new StringReader("\n"));
        return (int)typeof(Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { args });
    }

    [Fact]
    public void MainReturnsOneForWrongArgumentsAndTwoOnError()
    {
        // Console.SetIn replaces the input for the whole process, so the previous reader is
        // restored in finally.
        TextReader stdin = Console.In;
        try
        {
            Assert.Equal(1, Main("solo"));
            // A missing text file is an error during the run, answered with 2, while one argument
            // alone is answered with 1.
            Assert.Equal(2, Main(Path.Combine(dir, "missing.txt"), KeyFile("{}")));
        }
        finally { Console.SetIn(stdin); }
    }
}
