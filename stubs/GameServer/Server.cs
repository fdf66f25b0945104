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
		JArray box, boxHistory, gasha, gashaBox, follows;
		JObject challenges;
		// The last PuzzleStart request: the battle that PuzzleResult pays for.
		JToken battle;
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
				// A missing data file or a bad request answers an error status.
				lock (this)
				{
					try { answer = Answer(path, string.IsNullOrEmpty(body) ? new JObject() : JObject.Parse(body), out status); }
					catch (Exception) { answer = Error(400, 0, out status); }
				}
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
				challenges = Stored("ChallengeList");
				follows = (JArray)Stored("FriendFollowIds")["follow_ids"];
			}
			var u = (JObject)player["u_player"];
			switch (name)
			{
				case "Player":
					return (JObject)player.DeepClone();
				case "Date":
					var date = Stored(name);
					date["present_box_count"] = box.Count;
					date["challenge_clear_count"] = challenges["m_challenge"].Concat(challenges["m_challenge_event"]).Count(c => (bool)c["clear_flag"] && !(bool)c["get_flag"]);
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
				case "ChallengeList":
					return (JObject)challenges.DeepClone();
				case "ChallengeGet":
					return ChallengeGet(request, out status);
				case "UnitLevelTicket":
					return UseTickets(request, "level_ticket", "unit_exp", "LevelTicketExp", out status);
				case "UnitSkillTicket":
					return UseTickets(request, "skill_ticket", "skill_exp", "SkillTicketExp", out status);
				case "ItemPurchase":
					return ItemPurchase(request, out status);
				case "PuzzleStart":
					return PuzzleStart(request, out status);
				case "PuzzleResult":
					return PuzzleResult(request);
				case "BondsEvent":
					// The client adds the gains that the stored answer reports; the kept player gets them too.
					var room = player["u_room"].FirstOrDefault(c => (int)c["room_no"] == (int)request["room_id"]);
					if (room == null || (int)room["bonds_event_id"] == 0) { return Error(457, 1, out status); }
					room["visit_unit_id"] = 0;
					room["bonds_event_id"] = 0;
					var bonds = Stored(name);
					u["coin"] = (int)u["coin"] + (int)bonds["coin"];
					AddMansionExp((int)bonds["mansion_exp"]);
					return bonds;
				case "FriendFollowIds":
					return new JObject { ["follow_count"] = follows.Count, ["follow_ids"] = follows.DeepClone() };
				case "FriendFollowList":
					return new JObject { ["u_follow"] = Profiles(request["follow_ids"]) };
				case "FriendFollowerList":
					return new JObject { ["u_follower"] = Profiles(request["follower_ids"]) };
				case "FriendSearch":
				case "FriendRoom":
				case "FriendFollow":
				case "FriendUnfollow":
				case "VisitEvent":
					return Friend(name, request, out status);
				// These keep the change and answer the stored empty answer.
				case "UnitSet":
					player["u_unit_set"] = new JObject { ["leader_unit_id"] = request["leader_unit_id"], ["sub_unit_id"] = request["sub_unit_id"] };
					break;
				case "UnitFavorite":
					player["u_unit_favorite"] = new JObject { ["unit_id"] = request["unit_id"] };
					break;
				case "RoomUnit":
					foreach (var r in request["rooms"])
					{
						var row = player["u_room"].First(c => (int)c["room_no"] == (int)r["Room"]);
						row["unit_id"] = r["Id"];
						row["visit_unit_id"] = r["Guest"];
						row["bonds_event_id"] = r["Event"];
					}
					break;
				case "RoomItem":
					// The items of a room are kept by the owner's character id.
					var items = (JArray)player["u_chara_item"];
					int chara = (int)((ulong)request["owner_id"] / 10000);
					foreach (var row in items.Where(c => (int)c["chara_id"] == chara).ToList()) { row.Remove(); }
					foreach (var item in request["items"]) { items.Add(new JObject { ["chara_id"] = chara, ["item_id"] = item }); }
					break;
				case "RoomRelease":
					player["u_room"].First(c => (int)c["room_no"] == (int)request["room_id"])["is_release"] = true;
					break;
				case "PlayerBirthday":
					u["birthday"] = request["birthday"];
					break;
				case "TutorialSpot":
					u["tutorial_spot"] = request["flags"];
					break;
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

		JToken Master(string name)
		{
			return JToken.Parse(File.ReadAllText(Path.Combine(dataDir, "master", name + ".json")));
		}

		// The answer with the kept player's row.
		JObject WithPlayer(JObject answer)
		{
			answer["u_player"] = player["u_player"].DeepClone();
			return answer;
		}

		// Gives a reward of a RewardTypeId to the player; the rows it adds go into the answer.
		void Give(int type, int num, ulong misc, JObject answer)
		{
			var u = player["u_player"];
			if (type < RewardFields.Length) { u[RewardFields[type]] = (int)u[RewardFields[type]] + num; }
			else if (type == 17) { Rows(answer, "u_unit").Add(AddUnit(misc)); }
			else if (type == 18) { Rows(answer, "u_item").Add(AddItem((int)misc)); }
			else if (type == 19) { Rows(answer, "u_gasha_ticket").Add(AddTicket((int)misc, num)); }
		}

		// Gives the rewards of the m_reward_management rows with these ids.
		void GiveRewards(ICollection<int> ids, JObject answer)
		{
			foreach (var reward in Master("m_reward_management").Where(c => ids.Contains((int)c["RewardManagementId"])))
			{
				Give((int)reward["RewardType"], (int)reward["Num"], (ulong)reward["MiscId"], answer);
			}
		}

		// The added rows are copies, as JArray.Add copies a row that has a parent.
		static JArray Rows(JObject answer, string name)
		{
			return (JArray)(answer[name] ??= new JArray());
		}

		// Moves the asked boxes to the history and gives their rewards to the player.
		JObject BoxGet(JObject request)
		{
			var answer = new JObject();
			var got = new JArray();
			foreach (var id in request["box_ids"] as JArray ?? new JArray())
			{
				var row = box.FirstOrDefault(c => (ulong)c["box_no"] == (ulong)id);
				if (row == null) { continue; }
				Give((int)row["reward_type"], (int)row["num"], (ulong)row["misc_id"], answer);
				box.Remove(row);
				boxHistory.Insert(0, row);
				got.Add(row["box_no"]);
			}
			answer["get_box_no_list"] = got;
			return WithPlayer(answer);
		}

		// Gives the rewards of a cleared challenge once.
		JObject ChallengeGet(JObject request, out int status)
		{
			bool isEvent = (bool)request["event_flag"];
			var row = challenges[isEvent ? "m_challenge_event" : "m_challenge"].FirstOrDefault(c => (int)c[isEvent ? "challenge_event_id" : "challenge_id"] == (int)request["challenge_id"]);
			if (row == null || !(bool)row["clear_flag"] || (bool)row["get_flag"]) { return Error(458, 1, out status); }
			row["get_flag"] = true;
			var answer = new JObject();
			GiveRewards(new[] { 1, 2, 3 }.Select(i => (int)row["reward_management_id" + i]).ToList(), answer);
			status = 200;
			return WithPlayer(answer);
		}

		// Takes num tickets and adds num times the ticket's exp (global settings) to the unit.
		JObject UseTickets(JObject request, string ticket, string exp, string setting, out int status)
		{
			var u = player["u_player"];
			int num = (int)request["num"];
			var unit = player["u_unit"].FirstOrDefault(c => (ulong)c["unit_id"] == (ulong)request["unit_id"]);
			if (unit == null || num < 1 || (int)u[ticket] < num) { return Error(452, 1, out status); }
			u[ticket] = (int)u[ticket] - num;
			unit[exp] = (long)unit[exp] + num * (long)Master("m_global_setting")[setting];
			status = 200;
			return WithPlayer(new JObject { ["u_unit"] = new JArray(unit) });
		}

		// Pays for the items in the one currency the shop checks: gold tickets, else silver tickets, else points.
		JObject ItemPurchase(JObject request, out int status)
		{
			var u = player["u_player"];
			var master = Master("m_item");
			var bought = request["items"].Select(id => master.FirstOrDefault(c => (int)c["ItemId"] == (int)id)).ToList();
			var (field, price) = new[] { ("gold_ticket", "Price3"), ("silver_ticket", "Price2"), ("shopping_point", "Price1") }
				.Select(p => (p.Item1, bought.Sum(c => (int?)c?[p.Item2] ?? 0))).FirstOrDefault(p => p.Item2 > 0);
			if (bought.Contains(null) || field == null || (int)u[field] < price) { return Error(455, 1, out status); }
			u[field] = (int)u[field] - price;
			var answer = WithPlayer(new JObject { ["u_item"] = new JArray(bought.Select(c => AddItem((int)c["ItemId"]))) });
			// The client counts the mansion exp up itself, so the answer carries the exp before it.
			AddMansionExp(bought.Sum(c => (int)c["MansionExp"]));
			status = 200;
			return answer;
		}

		// Adds exp to the mansion; its level is the first whose Next is above the exp.
		void AddMansionExp(int exp)
		{
			var u = player["u_player"];
			u["mansion_exp"] = (long)u["mansion_exp"] + exp;
			var levels = Master("m_mansion_level");
			u["mansion_level"] = Math.Min(1 + levels.Count(c => (long)c["Next"] <= (long)u["mansion_exp"]), levels.Count());
		}

		// A battle takes one stamina (the part over the cap first) and the boosts it uses: a ticket (2) or its price in coins (1).
		JObject PuzzleStart(JObject request, out int status)
		{
			var u = player["u_player"];
			string stamina = (int)u["stamina_over"] > 0 ? "stamina_over" : "stamina";
			if ((int)u[stamina] <= 0) { return Error(432, 6, out status); }
			u[stamina] = (int)u[stamina] - 1;
			var global = Master("m_global_setting");
			for (int i = 1; i <= 4; i++)
			{
				int boost = (int?)request["boost_type_" + i] ?? 0;
				if (boost == 2) { u["boost_ticket_" + i] = (int)u["boost_ticket_" + i] - 1; }
				else if (boost == 1) { u["coin"] = (int)u["coin"] - (int)global["Boost" + i + "Price"]; }
			}
			battle = request;
			status = 200;
			return WithPlayer(new JObject());
		}

		// A win pays the rush coins and the started mission's coins, the base points and its exp to the team
		// (by the leader's, the sub's and the others' multipliers in %), and moves on to the next mission.
		JObject PuzzleResult(JObject request)
		{
			var u = player["u_player"];
			var answer = new JObject();
			var cards = Master("m_story_card");
			var card = battle == null ? null : cards.FirstOrDefault(c => (int)c["StoryCardId"] == (int)battle["story_card_id"]);
			var missions = card?["MissionIds"]?.ToList() ?? new List<JToken>();
			int index = missions.FindIndex(c => (int)c["MissionId"] == (int)battle["mission_id"]);
			battle = null;
			bool won = (bool)request["victory_flag"] && !(bool)request["retire_flag"];
			if (won) { u["coin"] = (int)u["coin"] + ((int?)request["rush_coin"] ?? 0); }
			if (won && index >= 0)
			{
				var mission = missions[index];
				var global = Master("m_global_setting");
				u["coin"] = (int)u["coin"] + (int)mission["EnemyCoin"];
				u["shopping_point"] = (int)u["shopping_point"] + (int)global["BasePoints"];
				var multipliers = new[] { "LeaderCharaExpMultiplier", "SubCharaExpMultiplier" };
				var team = request["unit_id_list"]?.Select(c => (ulong)c).ToList() ?? new List<ulong>();
				for (int i = 0; i < team.Count; i++)
				{
					var unit = player["u_unit"].FirstOrDefault(c => (ulong)c["unit_id"] == team[i]);
					if (unit == null) { continue; }
					unit["unit_exp"] = (long)unit["unit_exp"] + (long)mission["EnemyExp"] * (int)global[i < 2 ? multipliers[i] : "OtherCharaExpMultiplier"] / 100;
					Rows(answer, "u_unit").Add(unit);
				}
				// The enemy is beaten; next is the card's next mission, else the first of the card after it, else none.
				var rows = (JArray)player["u_story_card"];
				var row = rows.FirstOrDefault(c => (int)c["story_card_id"] == (int)card["StoryCardId"] && (int)c["mission_id"] == (int)mission["MissionId"]);
				if (row == null) { rows.Add(row = new JObject { ["story_card_id"] = card["StoryCardId"], ["mission_id"] = mission["MissionId"], ["mission_clear_flag"] = false, ["progress"] = 0 }); }
				row["clear_flag"] = true;
				var next = index + 1 < missions.Count ? card : cards.FirstOrDefault(c => (int)c["PrevId"] == (int)card["StoryCardId"] && c["MissionIds"] != null);
				var nextMission = next == card ? missions[index + 1] : next?["MissionIds"].First();
				player["u_story_card_set"] = new JObject { ["story_card_id"] = next?["StoryCardId"] ?? 0, ["mission_id"] = nextMission?["MissionId"] ?? 0 };
			}
			answer["u_story_card_set"] = player["u_story_card_set"].DeepClone();
			return WithPlayer(answer);
		}

		// The other players in the data, as the client sees them.
		JArray Profiles(JToken ids)
		{
			var asked = ids?.Select(c => (long)c).ToList() ?? new List<long>();
			return new JArray(Players().Where(c => asked.Contains((long)c["public_id"])).Select(Profile));
		}

		JToken Players()
		{
			return JToken.Parse(File.ReadAllText(Path.Combine(dataDir, "players.json")));
		}

		JObject Profile(JToken row)
		{
			var profile = (JObject)row.DeepClone();
			profile.Remove("player_room");
			profile["is_follow"] = follows.Any(c => (long)c == (long)row["public_id"]);
			return profile;
		}

		// Answers about one other player by the public id asked; an unknown id is refused.
		JObject Friend(string name, JObject request, out int status)
		{
			long id = (long)request[name == "VisitEvent" ? "visit_public_id" : "public_id"];
			var row = Players().FirstOrDefault(c => (long)c["public_id"] == id);
			if (row == null) { return Error(name == "VisitEvent" ? 461 : 460, 1, out status); }
			status = 200;
			var followed = follows.FirstOrDefault(c => (long)c == id);
			switch (name)
			{
				case "FriendSearch":
					return new JObject { ["search_player"] = Profile(row) };
				case "FriendRoom":
					return new JObject { ["player_room"] = row["player_room"] };
				case "FriendFollow":
					if (followed == null) { follows.Add(id); }
					return new JObject();
				case "FriendUnfollow":
					followed?.Remove();
					return new JObject();
			}
			// A guest's visit gives the reward that the stored answer names.
			var visit = Stored(name);
			visit["visit_player"] = Profile(row);
			visit["visit_player_room"] = row["player_room"];
			GiveRewards(new[] { (int)visit["reward_management_id"] }, visit);
			return WithPlayer(visit);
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
			int limit = (int?)m["limit_count"] ?? 0;
			if (limit > 0 && ((int?)drawn?["count"] ?? 0) + count > limit) { return Error(451, 1, out status); }

			// What the player pays with.
			var u = (JObject)player["u_player"];
			JObject ticket = null;
			int cost;
			if (kind == 6)
			{
				ticket = (JObject)player["u_gasha_ticket"].FirstOrDefault(c => (int)c["gasha_ticket_id"] == ticketId);
				if (ticketId != 0 && ticketId == ((int?)m["gasha_ticket_id_specific"] ?? 0)) { cost = (int?)m["consume_ticket_specific"] ?? 0; }
				else if (ticketId != 0 && ticketId == ((int?)m["gasha_ticket_id"] ?? 0)) { cost = (int?)m["consume_ticket"] ?? 0; }
				else { return Error(451, 1, out status); }
				if (ticket == null || (int)ticket["gasha_ticket_num"] < cost) { return Error(451, 1, out status); }
			}
			else
			{
				cost = (int?)m[CostFields[kind]] ?? 0;
				// Free diamonds are spent before paid ones.
				int have = (int)u[CurrencyFields[kind]] + (kind == 2 || kind == 3 ? (int)u["dia"] : 0);
				if (have < cost) { return Error(451, 1, out status); }
			}

			// The box rows with units left, or the lottery rows.
			var boxes = lists.SelectMany(c => c["m_gasha_box"] ?? new JArray()).Where(c => (int)c["gasha_id"] == id).ToList();
			var lottery = lists.SelectMany(c => c["m_gasha_lottery"] ?? new JArray()).Where(c => (int)c["gasha_id"] == id).ToList();
			var left = boxes.ToDictionary(c => (int)c["gasha_box_id"], c => (int)c["unit_count"] - (int)(gashaBox.FirstOrDefault(b => (int)b["gasha_box_id"] == (int)c["gasha_box_id"])?["unit_count"] ?? 0));
			if (boxes.Count > 0 ? left.Values.Sum() < count : lottery.Count == 0) { return Error(451, 1, out status); }

			if (ticket != null) { ticket["gasha_ticket_num"] = (int)ticket["gasha_ticket_num"] - cost; }
			else if (kind == 2 || kind == 3)
			{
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
