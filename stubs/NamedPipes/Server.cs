// Stand-in for the named pipes library's server (PipeServer.Server) that the manager uses: a small
// working replacement over System.IO.Pipes with only the members the manager calls. Messages are
// lines of UTF-8 text.
using System;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;

namespace PipeServer
{
    public class Server
    {
        /// <summary>The connected client, handed to MessageReceived.</summary>
        public class Client
        {
            internal Stream Stream;
        }

        public delegate void MessageReceivedHandler(Client client, String message);

        public event MessageReceivedHandler MessageReceived;

        public String PipeName { get; set; }

        public Boolean Running { get; private set; }

        private Client client;

        /// <summary>Listens on a background thread, one client at a time, until the process ends.</summary>
        public void Start()
        {
            this.Running = true;
            Thread thread = new Thread(this.Listen);
            thread.IsBackground = true;
            thread.Start();
        }

        private void Listen()
        {
            try
            {
                while (true)
                {
                    using (NamedPipeServerStream stream = new NamedPipeServerStream(Pipes.BareName(this.PipeName), PipeDirection.InOut, 1))
                    {
                        stream.WaitForConnection();
                        this.client = new Client { Stream = stream };
                        StreamReader reader = new StreamReader(stream, Encoding.UTF8);
                        String message;
                        while ((message = reader.ReadLine()) != null)
                        {
                            if (this.MessageReceived != null)
                                this.MessageReceived(this.client, message);
                        }
                        this.client = null;
                    }
                }
            }
            catch
            {
                // The pipe is held by another process or was closed: the server stops.
                this.Running = false;
            }
        }

        /// <summary>Sends a message to the connected client.</summary>
        public void SendMessage(String message)
        {
            Pipes.WriteLine(this.client.Stream, message);
        }
    }
}
