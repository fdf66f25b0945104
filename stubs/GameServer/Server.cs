// Stand-in for the game's web server: answers each request of WebApiManager with JSON from a data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
		readonly Random random = new Random();

		// The player's rows that requests change, kept for the life of this server.
		JObject player;
		JArray box, boxHistory, gasha, gashaBox;
		// The unit of the last tutorial draw, the player's once decided.
		ulong tutorialUnit;
		// Skill exp that a unit the player already has gets when it is given again.
		int duplicateSkillExp;

		// u_player fields of the reward types Coin .. BoostTicket4 (RewardTypeId).
		static readonly string[] RewardFields = { "coin", "free_dia", "stamina", "shopping_point", "gold_ticket", "silver_ticket", "skill_ticket", "level_ticket", "bonds_ticket", "boost_ticket_1", "boost_ticket_2", "boost_ticket_3", "boost_ticket_4" };
		// M_Gasha cost fields of the kinds Coin .. PaidDia10 (GachaKind), and the u_player field each spends.
		static readonly string[] CostFields = { "consume_coin", "consume_coin_multi", "consume_dia", "consume_dia_multi", "consume_purchase_dia", "consume_purchase_dia_multi" };
		static readonly string[] CurrencyFields = { "coin", "coin", "free_dia", "free_dia", "dia", "dia" };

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
			if ((path.StartsWith("AssetBundles/") || path.StartsWith("banners/")) && File.Exists(file))
			{
				// The asset bundles, their list and the banner images are plain files.
				bytes = File.ReadAllBytes(file);
			}
			else
			{
				JObject answer;
				lock (this) { answer = Answer(path, string.IsNullOrEmpty(body) ? new JObject() : JObject.Parse(body), out status); }
				answer["server_time"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
				// Banner images are served from here too.
				foreach (var url in answer.SelectTokens("$..banner_url").OfType<JValue>().Where(v => !((string)v).StartsWith("http")))
				{
					url.Value = root + (string)url;
				}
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
			if (player == null)
			{
				player = Stored("Player");
				box = (JArray)Stored("BoxList")["u_box"];
				boxHistory = (JArray)Stored("BoxHistory")["u_box_history"];
				var list = Stored("GashaList");
				gasha = (JArray)list["u_gasha"];
				gashaBox = (JArray)list["u_gasha_box"];
				duplicateSkillExp = (int)rules["duplicate_skill_exp"];
			}
			switch (name)
			{
				case "Player":
					return (JObject)player.DeepClone();
				case "Date":
					var date = Stored(name);
					date["present_box_count"] = box.Count;
					return date;
				case "BoxList":
					return new JObject { ["u_box"] = box.DeepClone() };
				case "BoxHistory":
					return new JObject { ["u_box_history"] = boxHistory.DeepClone() };
				case "BoxGet":
					return BoxGet(request);
				case "GashaList":
					var gashaList = Stored(name);
					gashaList["u_gasha"] = gasha.DeepClone();
					gashaList["u_gasha_box"] = gashaBox.DeepClone();
					return gashaList;
				case "Gasha":
					return Gasha(request, out status);
				case "TutorialGashaDecide":
					if (tutorialUnit != 0)
					{
						AddUnit(tutorialUnit);
						player["u_player"]["tutorial_gashadecide_flag"] = true;
					}
					break;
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

		JObject Stored(string name)
		{
			return JObject.Parse(File.ReadAllText(Path.Combine(dataDir, "api", name + ".json")));
		}

		JArray Master(string name)
		{
			return JArray.Parse(File.ReadAllText(Path.Combine(dataDir, "master", name + ".json")));
		}

		// Moves the asked boxes to the history and gives their rewards to the player.
		JObject BoxGet(JObject request)
		{
			var u = (JObject)player["u_player"];
			var got = new JArray();
			var units = new JArray();
			var items = new JArray();
			var tickets = new JArray();
			foreach (var id in request["box_ids"] as JArray ?? new JArray())
			{
				var row = box.FirstOrDefault(c => (ulong)c["box_no"] == (ulong)id);
				if (row == null) { continue; }
				int type = (int)row["reward_type"];
				int num = (int)row["num"];
				ulong misc = (ulong)row["misc_id"];
				if (type < RewardFields.Length) { u[RewardFields[type]] = (int)u[RewardFields[type]] + num; }
				else if (type == 17) { units.Add(AddUnit(misc)); }
				else if (type == 18) { items.Add(AddItem((int)misc)); }
				else if (type == 19) { tickets.Add(AddTicket((int)misc, num)); }
				box.Remove(row);
				boxHistory.Insert(0, row);
				got.Add(row["box_no"]);
			}
			var answer = new JObject { ["get_box_no_list"] = got, ["u_player"] = u.DeepClone() };
			// The added rows are copies, as JArray.Add copies a row that has a parent.
			if (units.Count > 0) { answer["u_unit"] = units; }
			if (items.Count > 0) { answer["u_item"] = items; }
			if (tickets.Count > 0) { answer["u_gasha_ticket"] = tickets; }
			return answer;
		}

		// Takes the cost of gasha_kind (a GachaKind) and draws 1 or 10 units from the gasha's lottery or box rows.
		JObject Gasha(JObject request, out int status)
		{
			int id = (int)request["gasha_id"];
			int kind = (int)request["gasha_kind"];
			int ticketId = (int)request["ticket_id"];
			var lists = new[] { Stored("GashaList"), Stored("TutorialGashaList") };
			var m = lists.SelectMany(c => c["m_gasha"]).FirstOrDefault(c => (int)c["gasha_id"] == id);
			if (m == null || kind < 0 || kind > 6) { return Error(451, 1, out status); }
			int count = kind == 1 || kind == 3 || kind == 5 ? 10 : 1;
			var drawn = gasha.FirstOrDefault(c => (int)c["gasha_id"] == id);

			// What the player pays with.
			var u = (JObject)player["u_player"];
			JObject ticket = null;
			int cost;
			if (kind == 6)
			{
				ticket = (JObject)player["u_gasha_ticket"].FirstOrDefault(c => (int)c["gasha_ticket_id"] == ticketId);
				cost = ticketId == ((int?)m["gasha_ticket_id_specific"] ?? 0) ? (int?)m["consume_ticket_specific"] ?? 0 : (int?)m["consume_ticket"] ?? 0;
			}
			else
			{
				cost = (int?)m[CostFields[kind]] ?? 0;
			}

			// The box rows with units left, or the lottery rows.
			var boxes = lists.SelectMany(c => c["m_gasha_box"] ?? new JArray()).Where(c => (int)c["gasha_id"] == id).ToList();
			var lottery = lists.SelectMany(c => c["m_gasha_lottery"] ?? new JArray()).Where(c => (int)c["gasha_id"] == id).ToList();
			var left = boxes.ToDictionary(c => (int)c["gasha_box_id"], c => (int)c["unit_count"] - (int)(gashaBox.FirstOrDefault(b => (int)b["gasha_box_id"] == (int)c["gasha_box_id"])?["unit_count"] ?? 0));
			if (boxes.Count > 0 ? left.Values.Sum() < count : lottery.Count == 0) { return Error(451, 1, out status); }

			if (ticket != null) { ticket["gasha_ticket_num"] = (int)ticket["gasha_ticket_num"] - cost; }
			else if (kind == 2 || kind == 3)
			{
				// Free diamonds are spent before paid ones.
				int free = Math.Min(cost, (int)u["free_dia"]);
				u["free_dia"] = (int)u["free_dia"] - free;
				u["dia"] = (int)u["dia"] - (cost - free);
			}
			else { u[CurrencyFields[kind]] = (int)u[CurrencyFields[kind]] - cost; }
			if (drawn == null) { gasha.Add(drawn = new JObject { ["gasha_id"] = id, ["count"] = 0 }); }
			drawn["count"] = (int)drawn["count"] + count;

			var infos = new JArray();
			var units = new List<ulong>();
			var taken = new JArray();
			bool tutorial = (int)m["gasha_type"] == 4;
			for (int i = 0; i < count; i++)
			{
				ulong unitId;
				if (boxes.Count > 0)
				{
					var rows = boxes.Where(c => left[(int)c["gasha_box_id"]] > 0).ToList();
					var row = rows[random.Next(rows.Count)];
					int boxId = (int)row["gasha_box_id"];
					left[boxId]--;
					var total = gashaBox.FirstOrDefault(c => (int)c["gasha_box_id"] == boxId);
					if (total == null) { gashaBox.Add(total = new JObject { ["gasha_box_id"] = boxId, ["unit_count"] = 0 }); }
					total["unit_count"] = (int)total["unit_count"] + 1;
					taken.Add(new JObject { ["gasha_box_id"] = boxId, ["unit_count"] = 1 });
					unitId = (ulong)row["unit_id"];
				}
				else
				{
					unitId = (ulong)lottery[random.Next(lottery.Count)]["unit_id"];
				}

				var owned = player["u_unit"].FirstOrDefault(c => (ulong)c["unit_id"] == unitId);
				int before = owned == null ? 0 : (int)owned["skill_exp"];
				int after = before;
				// A tutorial draw may be drawn again; the unit is the player's once decided.
				if (tutorial) { tutorialUnit = unitId; }
				else
				{
					after = (int)AddUnit(unitId)["skill_exp"];
					units.Add(unitId);
				}
				infos.Add(new JObject
				{
					["unit_id"] = unitId, ["is_new"] = owned == null,
					["before_skill_level"] = SkillLevel(unitId, before), ["before_skill_exp"] = before,
					["after_skill_level"] = SkillLevel(unitId, after), ["after_skill_exp"] = after,
				});
			}

			status = 200;
			var answer = new JObject { ["unit_get_info"] = infos, ["u_gasha"] = new JArray(drawn.DeepClone()), ["u_gasha_box"] = taken, ["u_player"] = u.DeepClone() };
			if (units.Count > 0) { answer["u_unit"] = new JArray(player["u_unit"].Where(c => units.Contains((ulong)c["unit_id"])).Select(c => c.DeepClone())); }
			if (ticket != null) { answer["u_gasha_ticket"] = new JArray(ticket.DeepClone()); }
			return answer;
		}

		// A unit the player has already gets skill exp instead.
		JObject AddUnit(ulong unitId)
		{
			var units = (JArray)player["u_unit"];
			var row = (JObject)units.FirstOrDefault(c => (ulong)c["unit_id"] == unitId);
			if (row == null)
			{
				units.Add(row = new JObject { ["unit_id"] = unitId, ["unit_exp"] = 0, ["skill_exp"] = 0, ["max_release_level"] = 10 });
			}
			else
			{
				row["skill_exp"] = (int)row["skill_exp"] + duplicateSkillExp;
			}
			return row;
		}

		JObject AddItem(int itemId)
		{
			var items = (JArray)player["u_item"];
			var row = (JObject)items.FirstOrDefault(c => (int)c["item_id"] == itemId);
			if (row == null) { items.Add(row = new JObject { ["item_id"] = itemId }); }
			return row;
		}

		JObject AddTicket(int ticketId, int num)
		{
			var tickets = (JArray)player["u_gasha_ticket"];
			var row = (JObject)tickets.FirstOrDefault(c => (int)c["gasha_ticket_id"] == ticketId);
			if (row == null) { tickets.Add(row = new JObject { ["gasha_ticket_id"] = ticketId, ["gasha_ticket_num"] = 0 }); }
			row["gasha_ticket_num"] = (int)row["gasha_ticket_num"] + num;
			return row;
		}

		// The skill level of exp by the unit's row of m_skill_exp, as the client counts it.
		int SkillLevel(ulong unitId, int exp)
		{
			var unit = Master("m_unit").First(c => (ulong)c["UnitId"] == unitId);
			var table = Master("m_skill_exp").First(c => (int)c["SkillLevelId"] == (int)unit["SkillLevelId"]);
			int level = 1;
			int total = 0;
			foreach (int next in table["ExpForNextLevel"])
			{
				total += next;
				if (exp < total) { break; }
				level++;
			}
			return Math.Min(level, (int)table["MaxLevel"]);
		}

		static JObject Error(int code, int errorCode, out int status)
		{
			status = code;
			return new JObject { ["error_code"] = errorCode };
		}
	}
}
