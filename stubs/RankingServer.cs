// Stand-in for the game's ranking server, which is not in this repository: a small HTTP server on
// the loopback address at a free port, answering the JSON of the ranking client (RankingListTest).
// It keeps each user's best record per record type, ranked by value, highest first. Routes, all
// POST with a user record: /record stores it and answers its rank; /rank answers the user's record
// and rank (404 if none); /top answers the records of the type, best first. An unknown route is a
// 404, a body that is not a record a 400.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

public class RankingServer : IDisposable
{
	HttpListener listener = new HttpListener();
	List<JsonObject> records = new List<JsonObject>();

	/// The address to give the client as its host, e.g. "http://127.0.0.1:40123".
	public string url { get; private set; }

	public RankingServer() {
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		url = "http://" + IPAddress.Loopback + ":" + ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		listener.Prefixes.Add(url + "/");
		listener.Start();
		Task.Run(Serve);
	}

	async Task Serve() {
		while (true) {
			HttpListenerContext c;
			try { c = await listener.GetContextAsync(); }
			catch (Exception) { return; }
			int status = 200;
			string reply = string.Empty;
			try {
				JsonObject rsp = Answer(c.Request.Url.AbsolutePath, new StreamReader(c.Request.InputStream).ReadToEnd());
				if (rsp == null) status = 404;
				else reply = rsp.ToJsonString();
			}
			catch (Exception) { status = 400; }
			byte[] body = Encoding.UTF8.GetBytes(reply);
			c.Response.StatusCode = status;
			c.Response.ContentType = "application/json";
			c.Response.OutputStream.Write(body, 0, body.Length);
			c.Response.Close();
		}
	}

	JsonObject Answer(string route, string json) {
		if (route != "/record" && route != "/rank" && route != "/top") return null;
		JsonObject req = JsonNode.Parse(json).AsObject();
		int type = (int)req["recordType"];
		lock (records) {
			JsonObject own = records.FirstOrDefault(r => (int)r["recordType"] == type && (string)r["userId"] == (string)req["userId"]);
			if (route == "/record" && (own == null || (int)own["recordValue"] < (int)req["recordValue"])) {
				records.Remove(own);
				records.Add(own = (JsonObject)req.DeepClone());
			}
			var ranked = records.Where(r => (int)r["recordType"] == type).OrderByDescending(r => (int)r["recordValue"]).ToList();
			var rsp = new JsonObject { ["status"] = "ok", ["code"] = 0 };
			if (route == "/top") {
				rsp["top"] = new JsonArray(ranked.Select(r => r.DeepClone()).ToArray());
				return rsp;
			}
			if (own == null) return null;
			if (route == "/rank") rsp = (JsonObject)own.DeepClone();
			rsp["status"] = "ok";
			rsp["code"] = 0;
			rsp["rank"] = 1 + ranked.Count(r => (int)r["recordValue"] > (int)own["recordValue"]);
			return rsp;
		}
	}

	public void Dispose() { listener.Close(); }
}
