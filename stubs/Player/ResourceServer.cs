// Stand-in for the game's web server (www.games-server.example): answers moregame/ResourceCheck.php on a loopback port
// with the ad switches, AES-encrypted as GameLogo decrypts them: {"result":"ok","banner":"true","video":"true"}.
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public static class ResourceServer
{
	static HttpListener m_listener;
	public static string Address { get; private set; }
	// the form fields of the last ResourceCheck.php request
	public static Dictionary<string, string> LastForm = new Dictionary<string, string>();

	public static void Start()
	{
		if (m_listener != null) return;
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		Address = "127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		m_listener = new HttpListener();
		m_listener.Prefixes.Add("http://" + Address + "/");
		m_listener.Start();
		new Thread(Serve) { IsBackground = true }.Start();
	}

	static void Serve()
	{
		while (true) {
			HttpListenerContext c = m_listener.GetContext();
			Dictionary<string, string> form = new Dictionary<string, string>();
			foreach (string kv in new StreamReader(c.Request.InputStream).ReadToEnd().Split('&', System.StringSplitOptions.RemoveEmptyEntries)) {
				string[] p = kv.Split('=');
				form[WebUtility.UrlDecode(p[0])] = p.Length > 1 ? WebUtility.UrlDecode(p[1]) : "";
			}
			string text = "";
			c.Response.StatusCode = 404;
			if (c.Request.HttpMethod == "POST" && c.Request.Url.AbsolutePath == "/moregame/ResourceCheck.php" && form.ContainsKey("gameName")) {
				LastForm = form;
				c.Response.StatusCode = 200;
				text = AESEncryption.AES_encrypt("{\"result\":\"ok\",\"banner\":\"true\",\"video\":\"true\"}");
			}
			byte[] b = Encoding.UTF8.GetBytes(text);
			c.Response.OutputStream.Write(b, 0, b.Length);
			c.Response.Close();
		}
	}
}
