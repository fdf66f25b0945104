// Stand-in for the game's web server: answers each request of WebApiManager with JSON from a data folder.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public class Server
	{
		readonly string dataDir;
		HttpListener listener;
		string root;

		public Server(string dataDir)
		{
			this.dataDir = dataDir;
		}

		// Listens on http://127.0.0.1:<port>/ ; port 0 picks a free one. Returns the port.
		public int Start(int port = 0)
		{
			if (port == 0)
			{
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			root = "http://127.0.0.1:" + port + "/";
			listener = new HttpListener();
			listener.Prefixes.Add(root);
			listener.Start();
			var l = listener;
			Task.Run(() => Loop(l));
			return port;
		}

		public void Stop()
		{
			if (listener == null) { return; }
			listener.Close();
			listener = null;
		}

		async Task Loop(HttpListener l)
		{
			while (l.IsListening)
			{
				HttpListenerContext context;
				try { context = await l.GetContextAsync(); }
				catch (Exception) { return; }
				_ = Task.Run(() => Handle(context));
			}
		}

		void Handle(HttpListenerContext context)
		{
			string body;
			using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) { body = reader.ReadToEnd(); }
			string path = context.Request.Url.AbsolutePath.Trim('/');
			int status = 200;
			byte[] bytes;
			string file = Path.Combine(dataDir, path);
			if (path.StartsWith("AssetBundles/") && File.Exists(file))
			{
				// The asset bundles and their list are plain files.
				bytes = File.ReadAllBytes(file);
			}
			else
			{
				JObject answer;
				lock (this) { answer = Answer(path, string.IsNullOrEmpty(body) ? new JObject() : JObject.Parse(body), out status); }
				answer["server_time"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
				bytes = Encoding.UTF8.GetBytes(answer.ToString(Newtonsoft.Json.Formatting.None));
				context.Response.ContentType = "application/json";
			}
			context.Response.StatusCode = status;
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}

		// path is "api/<name>"; the answer is data/api/<name>.json, the master answer is made of data/master/*.json.
		JObject Answer(string path, JObject request, out int status)
		{
			status = 200;
			string name = path.StartsWith("api/") ? path.Substring(4) : string.Empty;
			var rules = JObject.Parse(File.ReadAllText(Path.Combine(dataDir, "server.json")));
			switch (name)
			{
				case "Master":
					var master = new JObject();
					foreach (string file in Directory.GetFiles(Path.Combine(dataDir, "master"), "*.json"))
					{
						master[Path.GetFileNameWithoutExtension(file)] = JToken.Parse(File.ReadAllText(file));
					}
					// The asset bundles are served from here too.
					master["base_url_assetbundle"] = root;
					return master;
				case "Start":
					// An older app may go on, after the client has set itself up again.
					if (Version.TryParse((string)request["app_version"], out Version version) && version < Version.Parse((string)rules["app_version"]))
					{
						return Error(430, 1, out status);
					}
					break;
				case "ShopVerify":
					// A store receipt cannot be checked here, so no purchase is granted.
					return Error(434, 1, out status);
				case "TransferConfirm":
				case "TransferExecute":
					if ((long?)request["public_id"] != (long)rules["public_id"] || (string)request["transfer_code"] != (string)rules["transfer_code"])
					{
						return Error(433, 1, out status);
					}
					break;
			}
			string stored = Path.Combine(dataDir, "api", name + ".json");
			if (name.Length > 0 && name.IndexOf('/') < 0 && File.Exists(stored)) { return JObject.Parse(File.ReadAllText(stored)); }
			return Error(400, 0, out status);
		}

		static JObject Error(int code, int errorCode, out int status)
		{
			status = code;
			return new JObject { ["error_code"] = errorCode };
		}
	}
}
