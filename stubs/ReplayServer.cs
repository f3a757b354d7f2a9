// Stand-in for the game's replay download server: an HTTP file server on 127.0.0.1, on a free port,
// that serves the files of one folder (the query string is ignored).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

public class ReplayServer : IDisposable {
	HttpListener listener = new HttpListener();
	string folder;
	public string Url { get; private set; }

	public ReplayServer(string folder) {
		this.folder = folder;
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		Url = "http://127.0.0.1:" + port + "/";
		listener.Prefixes.Add(Url);
		listener.Start();
		Task.Run(Serve);
	}

	async Task Serve() {
		while (listener.IsListening) {
			HttpListenerContext context;
			try {
				context = await listener.GetContextAsync();
			}
			catch (Exception) {
				return;
			}
			string path = Path.Combine(folder, Path.GetFileName(Uri.UnescapeDataString(context.Request.Url.AbsolutePath)));
			if (File.Exists(path)) {
				byte[] bytes = File.ReadAllBytes(path);
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			}
			else {
				context.Response.StatusCode = 404;
			}
			context.Response.Close();
		}
	}

	public void Dispose() {
		listener.Close();
	}
}
