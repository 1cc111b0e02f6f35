// Stand-in for the FTP client library (FTPLib.FTP) that the transfer uses: a small working FTP
// client with only the members TransForm calls. A failed FTP command throws.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;

namespace FTPLib
{
    public class FTP
    {
        private readonly string server;
        private readonly int port;
        private readonly string user;
        private readonly string password;
        private TcpClient control;
        private StreamReader reader;
        private Stream data;
        private FileStream file;

        public bool PassiveMode;

        /// <summary>Bytes of the current upload sent so far.</summary>
        public long BytesTotal;

        /// <summary>Size of the file being uploaded.</summary>
        public long FileSize;

        public FTP(string server, int port, string user, string password)
        {
            this.server = server;
            this.port = port;
            this.user = user;
            this.password = password;
        }

        public bool IsConnected
        {
            get { return this.control != null && this.control.Connected; }
        }

        public void Connect()
        {
            this.control = new TcpClient(this.server, this.port);
            this.reader = new StreamReader(this.control.GetStream(), Encoding.UTF8);
            try
            {
                this.Expect(220);
                if (this.Command("USER " + this.user, 230, 331) == 331)
                    this.Command("PASS " + this.password, 230);
                this.Command("TYPE I", 200);
            }
            catch
            {
                // A refused login leaves no connection.
                this.control.Close();
                this.control = null;
                throw;
            }
        }

        public void Disconnect()
        {
            try
            {
                this.Command("QUIT", 221);
            }
            finally
            {
                this.control.Close();
                this.control = null;
            }
        }

        public void ChangeDir(string dir)
        {
            this.Command("CWD " + dir, 250);
        }

        /// <summary>Starts fetching the remote file into the local one, a missing remote file throws; DoDownload receives it a part at a time. Only whole files are fetched.</summary>
        public void OpenDownload(string remoteFile, string localFile, bool resume)
        {
            this.data = this.OpenData("RETR " + remoteFile);
            this.file = File.Create(localFile);
        }

        /// <summary>Receives the next part of the download and gives its size; 0 when the file is done.</summary>
        public long DoDownload()
        {
            byte[] buffer = new byte[8192];
            int count = this.data.Read(buffer, 0, buffer.Length);
            if (count > 0)
            {
                this.file.Write(buffer, 0, count);
                return count;
            }
            this.file.Close();
            this.data.Close();
            this.Expect(226, 250);
            return 0;
        }

        /// <summary>Starts sending the local file; DoUpload sends it a part at a time. Only whole files are sent.</summary>
        public void OpenUpload(string localFile, string remoteFile, bool resume)
        {
            this.file = File.OpenRead(localFile);
            this.FileSize = this.file.Length;
            this.BytesTotal = 0;
            this.data = this.OpenData("STOR " + remoteFile);
        }

        /// <summary>Sends the next part of the upload and gives its size; 0 when the file is done.</summary>
        public long DoUpload()
        {
            byte[] buffer = new byte[8192];
            int count = this.file.Read(buffer, 0, buffer.Length);
            if (count > 0)
            {
                this.data.Write(buffer, 0, count);
                this.BytesTotal += count;
                return count;
            }
            this.file.Close();
            this.data.Close();
            this.Expect(226, 250);
            return 0;
        }

        /// <summary>Opens the data connection for a transfer command, passive or active.</summary>
        private Stream OpenData(string command)
        {
            if (this.PassiveMode)
            {
                this.Command("PASV", 227);
                Match m = Regex.Match(this.lastReply, @"(\d+),(\d+),(\d+),(\d+),(\d+),(\d+)");
                string host = m.Groups[1].Value + "." + m.Groups[2].Value + "." + m.Groups[3].Value + "." + m.Groups[4].Value;
                TcpClient client = new TcpClient(host, int.Parse(m.Groups[5].Value) * 256 + int.Parse(m.Groups[6].Value));
                this.Command(command, 125, 150);
                return client.GetStream();
            }

            IPAddress address = ((IPEndPoint)this.control.Client.LocalEndPoint).Address;
            TcpListener listener = new TcpListener(address, 0);
            listener.Start();
            try
            {
                int dataPort = ((IPEndPoint)listener.LocalEndpoint).Port;
                this.Command("PORT " + address.ToString().Replace('.', ',') + "," + (dataPort / 256) + "," + (dataPort % 256), 200);
                this.Command(command, 125, 150);
                return listener.AcceptTcpClient().GetStream();
            }
            finally
            {
                listener.Stop();
            }
        }

        private string lastReply;

        private int Command(string command, params int[] expected)
        {
            byte[] line = Encoding.UTF8.GetBytes(command + "\r\n");
            this.control.GetStream().Write(line, 0, line.Length);
            return this.Expect(expected);
        }

        /// <summary>Reads a reply, multi-line ones included, and throws unless its code is expected.</summary>
        private int Expect(params int[] expected)
        {
            string reply = this.reader.ReadLine();
            if (reply == null)
                throw new IOException("FTP connection closed");
            string code = reply.Length >= 3 ? reply.Substring(0, 3) : reply;
            if (reply.Length > 3 && reply[3] == '-')
            {
                string line;
                do
                {
                    line = this.reader.ReadLine();
                } while (line != null && !line.StartsWith(code + " "));
            }
            this.lastReply = reply;
            int result;
            if (!int.TryParse(code, out result) || Array.IndexOf(expected, result) < 0)
                throw new Exception(reply);
            return result;
        }
    }
}
