// Stand-in: the line protocol that ControllerNet.Controller and GraphicsNet.Graphics speak to
// stubs/Server. A call is its name and arguments, tab-separated; the answer is "ok" and its
// values, or "error" and a message.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;

namespace ControllerNet
{
    class Link
    {
        StreamReader reader;
        StreamWriter writer;

        public void Connect(string host, int port)
        {
            NetworkStream stream = new TcpClient(host, port).GetStream();
            reader = new StreamReader(stream);
            writer = new StreamWriter(stream) { AutoFlush = true, NewLine = "\n" };
        }

        // Sends one call and answers the values after "ok".
        public string[] Call(string name, params object[] args)
        {
            writer.WriteLine(string.Join("\t", args.Select(a => Convert.ToString(a, CultureInfo.InvariantCulture)).Prepend(name)));
            string[] answer = (reader.ReadLine() ?? throw new Exception("The server closed the connection")).Split('\t');
            if (answer[0] != "ok")
                throw new Exception(answer.Length > 1 ? answer[1] : answer[0]);
            return answer.Skip(1).ToArray();
        }

        public double[] Numbers(string name) => Call(name).Select(value => double.Parse(value, CultureInfo.InvariantCulture)).ToArray();
    }
}
