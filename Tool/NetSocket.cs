/*
 * Sends a byte array over one TCP connection to an IPv4 address (port 9100 unless given). It reads
 * a single reply of up to 4096 bytes, prints it as ASCII and waits for a console line before
 * closing the socket.
 */
using System;
using System.Text;
using System.Net;
using System.Net.Sockets;

namespace Tool
{
    public class NetSocket
    {
        public void ConnectNet(string host, byte[] data, int port = 9100)
        {
            // Parse accepts only a literal address, not a host name.
            IPAddress ip = IPAddress.Parse(host);
            IPEndPoint endpoint = new IPEndPoint(ip, port);
            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                socket.Connect(endpoint);
                socket.Send(data);
                string recvStr = "";
                byte[] recvbuff = new byte[4096];
                int bytes = socket.Receive(recvbuff, recvbuff.Length, SocketFlags.None);
                recvStr += Encoding.ASCII.GetString(recvbuff, 0, bytes);
                Console.WriteLine(recvStr);
                Console.ReadLine();
            }
            finally
            {
                socket.Close();
            }
        }
    }
}
