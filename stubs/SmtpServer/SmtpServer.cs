// Stand-in for the mail server the service sends CORREO files through: SMTP on 127.0.0.1 (port
// 587) with STARTTLS, its certificate from a PKCS#12 file (make-cert.sh makes it and has Mono
// trust it). It asks for STARTTLS before a mail and, when it is given a password, for AUTH (PLAIN
// or LOGIN) with that password; it checks the syntax of the sender and of each recipient, and
// stores each message it accepts as <n>.eml in its mail folder.
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

public class SmtpServer : IDisposable
{
    public const string DefaultCertificate = "/etc/evbevio-smtp/smtp.pfx";
    readonly TcpListener listener;
    readonly X509Certificate2 certificate;
    readonly string mailFolder, password;
    int counter;

    public SmtpServer(int port, string mailFolder, string certificateFile = DefaultCertificate, string password = "")
    {
        this.mailFolder = mailFolder;
        this.password = password;
        Directory.CreateDirectory(mailFolder);
        certificate = new X509Certificate2(certificateFile, "");
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
        listener.Start();
        new Thread(Accept) { IsBackground = true }.Start();
    }

    public static int Main(string[] args)
    {
        using (new SmtpServer(args.Length > 1 ? int.Parse(args[1]) : 587, args.Length > 0 ? args[0] : "mail", args.Length > 2 ? args[2] : DefaultCertificate, args.Length > 3 ? args[3] : ""))
        {
            Console.WriteLine("SMTP stand-in on 127.0.0.1");
            Thread.Sleep(Timeout.Infinite);
        }
        return 0;
    }

    public void Dispose() { listener.Stop(); }

    void Accept()
    {
        while (true)
        {
            TcpClient client;
            try { client = listener.AcceptTcpClient(); } catch { return; }
            new Thread(() => { try { Serve(client); } catch (IOException) { } finally { client.Close(); } }) { IsBackground = true }.Start();
        }
    }

    static bool IsAddress(string text) { return Regex.IsMatch(text, @"^[^@\s<>()\[\],;:""]+@[^@\s<>()\[\],;:""]+\.[^@\s<>()\[\],;:""]+$"); }

    static string Decode(string text) { try { return Encoding.UTF8.GetString(Convert.FromBase64String(text ?? "")); } catch (FormatException) { return ""; } }

    static string Address(string command) { Match m = Regex.Match(command, @":\s*<([^>]*)>"); return m.Success ? m.Groups[1].Value : ""; }

    void Serve(TcpClient client)
    {
        Stream stream = client.GetStream();
        var reader = new StreamReader(stream, Encoding.ASCII);
        var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
        bool secure = false, authenticated = password == "";
        string sender = null;
        var recipients = new System.Collections.Generic.List<string>();
        writer.WriteLine("220 127.0.0.1 ESMTP");
        string line;
        while ((line = reader.ReadLine()) != null)
        {
            string verb = line.Split(' ')[0].ToUpperInvariant();
            if (verb == "EHLO") { writer.WriteLine("250-127.0.0.1"); writer.WriteLine(secure ? "250-8BITMIME" : "250 STARTTLS"); if (secure) writer.WriteLine("250 AUTH PLAIN LOGIN"); }
            else if (verb == "HELO") writer.WriteLine("250 127.0.0.1");
            else if (verb == "STARTTLS" && !secure)
            {
                writer.WriteLine("220 2.0.0 Ready to start TLS");
                var tls = new SslStream(stream);
                tls.AuthenticateAsServer(certificate);
                stream = tls;
                reader = new StreamReader(stream, Encoding.ASCII);
                writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
                secure = true;
                sender = null;
                recipients.Clear();
            }
            else if (verb == "AUTH" && secure)
            {
                // PLAIN: base64 of "\0user\0password", on the line or after a 334; LOGIN: user, then password, each after a 334.
                string[] words = line.Split(' ');
                string given;
                // LOGIN reads the user name line and drops it, and PLAIN keeps only the last
                // field, so any user name passes in this stub, whereas a real mail server checks
                // the name together with the password.
                if (words.Length > 1 && words[1].ToUpperInvariant() == "LOGIN")
                {
                    writer.WriteLine("334 VXNlcm5hbWU6");
                    reader.ReadLine();
                    writer.WriteLine("334 UGFzc3dvcmQ6");
                    given = Decode(reader.ReadLine());
                }
                else
                {
                    if (words.Length < 3) writer.WriteLine("334 ");
                    string[] parts = Decode(words.Length < 3 ? reader.ReadLine() : words[2]).Split('\0');
                    given = parts[parts.Length - 1];
                }
                // With no password set, AUTH always answers 535 here, yet MAIL is still let
                // through because authenticated starts true.
                authenticated = password != "" && given == password;
                writer.WriteLine(authenticated ? "235 2.7.0 Authentication successful" : "535 5.7.8 Authentication credentials invalid");
            }
            else if (verb == "MAIL")
            {
                if (!secure) writer.WriteLine("530 5.7.0 Must issue a STARTTLS command first");
                else if (!authenticated) writer.WriteLine("530 5.7.0 Authentication required");
                else if (!IsAddress(Address(line))) writer.WriteLine("501 5.1.7 Bad sender address syntax");
                else { sender = Address(line); recipients.Clear(); writer.WriteLine("250 2.1.0 OK"); }
            }
            else if (verb == "RCPT")
            {
                if (sender == null) writer.WriteLine("503 5.5.1 Need MAIL command");
                else if (!IsAddress(Address(line))) writer.WriteLine("501 5.1.3 Bad recipient address syntax");
                else { recipients.Add(Address(line)); writer.WriteLine("250 2.1.5 OK"); }
            }
            else if (verb == "DATA")
            {
                if (recipients.Count == 0) { writer.WriteLine("503 5.5.1 Need RCPT command"); continue; }
                writer.WriteLine("354 End data with <CR><LF>.<CR><LF>");
                var message = new StringBuilder();
                while ((line = reader.ReadLine()) != null && line != ".")
                    message.Append(line.StartsWith("..") ? line.Substring(1) : line).Append("\r\n");
                // Accepted mail is only written to the folder as a numbered .eml with envelope
                // headers, and nothing is relayed to the recipients as a real server would.
                string file = Path.Combine(mailFolder, Interlocked.Increment(ref counter) + ".eml");
                File.WriteAllText(file, "X-Envelope-From: " + sender + "\r\nX-Envelope-To: " + string.Join(", ", recipients) + "\r\n" + message);
                sender = null;
                recipients.Clear();
                writer.WriteLine("250 2.0.0 OK queued as " + Path.GetFileName(file));
            }
            else if (verb == "RSET") { sender = null; recipients.Clear(); writer.WriteLine("250 2.0.0 OK"); }
            else if (verb == "NOOP") writer.WriteLine("250 2.0.0 OK");
            else if (verb == "QUIT") { writer.WriteLine("221 2.0.0 Bye"); return; }
            else writer.WriteLine("502 5.5.2 Command not recognized");
        }
    }
}
