/*
 * Runs a small FTP server so upload code can be tested without a network. The constructor binds
 * the control listener to a free loopback port, publishes it in FTP_HOST and accepts clients on a
 * background thread, serving each on its own thread. Serve answers commands line by line: PASV
 * opens a data listener, and STOR accepts one connection on it, reads to the end of the stream and
 * stores the bytes under the current folder and name. Dispose stops the listener and clears
 * FTP_HOST.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Tests.Screens
{
    /// <summary>An FTP server on a free loopback port that takes passive-mode uploads as Menu.UploadFile sends them; FTP_HOST points at it until disposed.</summary>
    public sealed class FtpServer : IDisposable
    {
        /// <summary>
        /// Port 0 lets the OS pick a free port; Host reads the real one after Start.
        /// </summary>
        readonly TcpListener control = new TcpListener(IPAddress.Loopback, 0);

        /// <summary>What was stored, by the path the client gave.</summary>
        public readonly ConcurrentDictionary<string, byte[]> Files = new ConcurrentDictionary<string, byte[]>();

        public string Host { get { return "127.0.0.1:" + ((IPEndPoint)control.LocalEndpoint).Port; } }

        public FtpServer()
        {
            control.Start();
            Environment.SetEnvironmentVariable("FTP_HOST", Host);
            new Thread(() =>
            {
                // Stopping the listener ends this loop through the SocketException caught below.
                try { while (true) { var client = control.AcceptTcpClient(); new Thread(() => Serve(client)) { IsBackground = true }.Start(); } }
                catch (SocketException) { }
            }) { IsBackground = true }.Start();
        }

        void Serve(TcpClient client)
        {
            using (client)
            {
                var reader = new StreamReader(client.GetStream(), Encoding.ASCII);
                var writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" };
                TcpListener data = null;
                string folder = "", line;
                writer.WriteLine("220 ready");
                while ((line = reader.ReadLine()) != null)
                {
                    var verb = line.Split(' ')[0].ToUpperInvariant();
                    // For "STOR a.png" the argument is "a.png"; a verb on its own gives an empty
                    // argument.
                    var argument = line.Length > verb.Length ? line.Substring(verb.Length + 1) : "";
                    switch (verb)
                    {
                        case "USER": writer.WriteLine("331 password please"); break;
                        case "PASS": writer.WriteLine("230 logged in"); break;
                        case "PWD": writer.WriteLine("257 \"/\""); break;
                        // "CWD /shots/" sets folder to "/shots", so a later "STOR a.png" is stored
                        // as "/shots/a.png"; without CWD the key is "/a.png".
                        case "CWD": folder = argument.TrimEnd('/'); writer.WriteLine("250 ok"); break;
                        case "PASV":
                            data = new TcpListener(IPAddress.Loopback, 0);
                            data.Start();
                            int port = ((IPEndPoint)data.LocalEndpoint).Port;
                            // The port is sent as high and low bytes, as PASV requires: 50000
                            // becomes 195,80 (195 × 256 + 80).
                            writer.WriteLine("227 Entering Passive Mode (127,0,0,1," + port / 256 + "," + port % 256 + ")");
                            break;
                        case "STOR":
                            writer.WriteLine("150 send it");
                            // The data connection is accepted only after the 150 reply, and the
                            // client closing it marks the end of the file.
                            using (var upload = data.AcceptTcpClient())
                            {
                                var bytes = new MemoryStream();
                                upload.GetStream().CopyTo(bytes);
                                Files[folder + "/" + argument] = bytes.ToArray();
                            }
                            // Each data listener serves one transfer; the next upload needs a new
                            // PASV.
                            data.Stop();
                            writer.WriteLine("226 stored");
                            break;
                        case "QUIT": writer.WriteLine("221 bye"); return;
                        // Any other command, such as TYPE, gets a plain 200.
                        default: writer.WriteLine("200 ok"); break;
                    }
                }
            }
        }

        public void Dispose()
        {
            control.Stop();
            Environment.SetEnvironmentVariable("FTP_HOST", null);
        }
    }
}
