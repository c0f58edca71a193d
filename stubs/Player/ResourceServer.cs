// Stand-in for the game's web server (www.games-server.example): answers moregame/ResourceCheck.php on a loopback port
// with the ad switches, AES-encrypted as GameLogo decrypts them: {"result":"ok","banner":"true","video":"true"}.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public static class ResourceServer
{
	static TcpListener m_listener;
	public static string Address { get; private set; }
	// the form fields of the last ResourceCheck.php request
	public static Dictionary<string, string> LastForm = new Dictionary<string, string>();

	public static void Start()
	{
		if (m_listener != null) return;
		m_listener = new TcpListener(IPAddress.Loopback, 0);
		m_listener.Start();
		Address = "127.0.0.1:" + ((IPEndPoint)m_listener.LocalEndpoint).Port;
		new Thread(Serve) { IsBackground = true }.Start();
	}

	static void Serve()
	{
		while (true) {
			using (TcpClient c = m_listener.AcceptTcpClient())
			using (NetworkStream s = c.GetStream()) {
				try { Answer(s); } catch (IOException) { }
			}
		}
	}

	static void Answer(NetworkStream s)
	{
		StreamReader r = new StreamReader(s, Encoding.ASCII);
		string[] request = (r.ReadLine() ?? "").Split(' ');
		int length = 0;
		string line;
		while (!string.IsNullOrEmpty(line = r.ReadLine()))
			if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase)) length = int.Parse(line.Substring(15).Trim());
		char[] body = new char[length];
		for (int n = 0; n < length; ) n += r.Read(body, n, length - n);
		Dictionary<string, string> form = new Dictionary<string, string>();
		foreach (string kv in new string(body).Split('&', StringSplitOptions.RemoveEmptyEntries)) {
			string[] p = kv.Split('=');
			form[WebUtility.UrlDecode(p[0])] = p.Length > 1 ? WebUtility.UrlDecode(p[1]) : "";
		}
		string status = "404 Not Found", text = "";
		if (request.Length > 1 && request[0] == "POST" && request[1] == "/moregame/ResourceCheck.php" && form.ContainsKey("gameName")) {
			LastForm = form;
			status = "200 OK";
			text = AESEncryption.AES_encrypt("{\"result\":\"ok\",\"banner\":\"true\",\"video\":\"true\"}");
		}
		byte[] b = Encoding.UTF8.GetBytes(text);
		byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: text/plain\r\nContent-Length: " + b.Length + "\r\nConnection: close\r\n\r\n");
		s.Write(head, 0, head.Length);
		s.Write(b, 0, b.Length);
	}
}
