// Stand-in for the login server that TAppLogin asks at its fixed URLs. It listens on a loopback
// port and takes the requests in HTTP proxy form ("GET http://host/path HTTP/1.1"), so that a
// caller started with http_proxy=http://127.0.0.1:8642 reaches it. servertime.asp answers this
// machine's time. update.asp tells whether an account is paid: that is a licence server, so this
// stand-in always refuses, with "0".
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace LoginServer
{
    static class Program
    {
        static void Main()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 8642);
            listener.Start();
            Console.WriteLine("login server stand-in on 127.0.0.1:8642");
            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                using (NetworkStream stream = client.GetStream())
                {
                    StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                    String[] request = (reader.ReadLine() ?? "").Split(' ');
                    while (!String.IsNullOrEmpty(reader.ReadLine()))
                    {
                    }
                    String path = request.Length == 3 ? request[1].Split('?')[0] : "";
                    String status = "200 OK", body;
                    if (path.EndsWith("/servertime.asp"))
                        body = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    else if (path.EndsWith("/update.asp"))
                        body = "0";
                    else
                    {
                        status = "404 Not Found";
                        body = "";
                    }
                    Byte[] answer = Encoding.ASCII.GetBytes(String.Format("HTTP/1.1 {0}\r\nContent-Type: text/plain\r\nContent-Length: {1}\r\nConnection: close\r\n\r\n{2}", status, body.Length, body));
                    stream.Write(answer, 0, answer.Length);
                }
            }
        }
    }
}
