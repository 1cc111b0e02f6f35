// Stand-in for the named pipes library's client (PipeClient.Client) that the installer uses: a small
// working replacement over System.IO.Pipes with only the members the installer calls.
using System;
using System.IO;
using System.IO.Pipes;
using System.Text;

namespace PipeClient
{
    public class Client
    {
        private NamedPipeClientStream stream;

        public String PipeName { get; set; }

        public Boolean Connected
        {
            get { return this.stream != null && this.stream.IsConnected; }
        }

        /// <summary>Connects to the server; when none answers within a second, Connected stays false.</summary>
        public void Connect()
        {
            try
            {
                this.stream = new NamedPipeClientStream(".", Pipes.BareName(this.PipeName), PipeDirection.InOut);
                this.stream.Connect(1000);
            }
            catch
            {
                this.stream = null;
            }
        }

        public void SendMessage(String message)
        {
            Pipes.WriteLine(this.stream, message);
        }
    }
}

static class Pipes
{
    /// <summary>"\\.\pipe\" names the Windows pipe namespace; System.IO.Pipes takes the name without it.</summary>
    internal static String BareName(String pipeName)
    {
        return pipeName.Replace(@"\\.\pipe\", "");
    }

    internal static void WriteLine(Stream stream, String message)
    {
        byte[] data = Encoding.UTF8.GetBytes(message + "\n");
        stream.Write(data, 0, data.Length);
        stream.Flush();
    }
}
