// Stand-in for Space Dog's servers: the ranking server (/002_spacedog/*.php), the promotion server
// (/promotion.php, /clickpromotion.php) and Facebook's picture path (/{id}/picture). It listens on
// 127.0.0.1 (the port is a setting: --urls or ASPNETCORE_URLS); the game reaches it through
// http_proxy. It decodes NetworkLib's body for real and keeps its state in memory.
using System.Text;
using System.Text.Json.Nodes;

public class GameServer
{
	// a blank 1x1 PNG
	static readonly byte[] blankImage = Convert.FromBase64String ("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

	public class User
	{
		public int Best;
		public string FbId;
		public string FbName;
		public int CharCount;
		public int FriendCount;
		public int GachaCount;
		public readonly List<string> Products = new List<string> ();
	}

	public readonly Dictionary<string, User> Users = new Dictionary<string, User> ();
	public readonly List<string> Clicks = new List<string> ();
	readonly HashSet<string> orders = new HashSet<string> ();
	readonly object gate = new object ();

	public static WebApplication Create (string[] args)
	{
		WebApplicationBuilder builder = WebApplication.CreateSlimBuilder (args);
		builder.WebHost.UseUrls (builder.Configuration ["urls"] ?? "http://127.0.0.1:5080");
		builder.Logging.SetMinimumLevel (LogLevel.Warning);
		builder.Services.AddSingleton<GameServer> ();
		WebApplication app = builder.Build ();
		GameServer server = app.Services.GetRequiredService<GameServer> ();
		app.MapPost ("/002_spacedog/{page}", (string page, HttpRequest request) => server.Handle (page, request));
		app.MapPost ("/{page}", (string page, HttpRequest request) => server.Handle (page, request));
		// Every id gets the same blank 1x1 image here, unlike Facebook, which serves that user's
		// profile picture.
		app.MapGet ("/{id}/picture", () => Results.Bytes (blankImage, "image/png"));
		return app;
	}

	public static void Main (string[] args)
	{
		Create (args).Run ();
	}

	async Task<IResult> Handle (string page, HttpRequest request)
	{
		string body = await new StreamReader (request.Body).ReadToEndAsync ();
		JsonObject data = Decode (body);
		JsonObject answer;
		lock (gate) {
			answer = data == null ? null : Answer (page, data);
		}
		JsonObject result = answer ?? new JsonObject ();
		result ["RESULT"] = answer == null ? "FAIL" : "SUCCESS";
		return Results.Text (result.ToJsonString (), "application/json");
	}

	// "cont=" + base64 (its '+' as %2B) of the JSON and "&sum=" its byte sum % 1000, each byte xor 21
	static JsonObject Decode (string body)
	{
		if (!body.StartsWith ("cont=")) {
			return null;
		}
		byte[] raw;
		try {
			raw = Convert.FromBase64String (body.Substring (5).Replace ("%2B", "+"));
		} catch (FormatException) {
			return null;
		}
		for (int i = 0; i < raw.Length; i++) {
			raw [i] ^= 21;
		}
		string text = Encoding.UTF8.GetString (raw);
		int at = text.LastIndexOf ("&sum=");
		if (at < 0 || !int.TryParse (text.Substring (at + 5), out int sum)) {
			return null;
		}
		int length = Encoding.UTF8.GetByteCount (text.Substring (0, at));
		if (raw.Take (length).Sum (b => b) % 1000 != sum) {
			return null;
		}
		try {
			return JsonNode.Parse (text.Substring (0, at)) as JsonObject;
		} catch (System.Text.Json.JsonException) {
			return null;
		}
	}

	// null when the request is not good
	JsonObject Answer (string page, JsonObject data)
	{
		if (page == "regist.php") {
			string uid = (100001 + Users.Count).ToString ();
			Users [uid] = new User ();
			return new JsonObject { ["UID"] = uid };
		}
		if (page == "promotion.php") {
			int asked = (int)data ["GAME_ID"];
			int game = asked == 1 ? 3 : 1;
			return new JsonObject { ["GAME_ID"] = game.ToString (), ["URL"] = "market://details?id=com.jalteren.game" + game };
		}
		if (page == "clickpromotion.php") {
			Clicks.Add (data ["CLICK_GAME_ID"].ToString ());
			return new JsonObject ();
		}
		if (page == "facebook_info.php") {
			User friend = Users.Values.FirstOrDefault (u => u.FbId != null && u.FbId == data ["FB_ID"].ToString ());
			return new JsonObject { ["DATA"] = friend == null ? null : new JsonObject { ["FB_ID"] = friend.FbId, ["SCORE"] = friend.Best } };
		}

		// the rest are a registered user's
		if (data ["UID"] == null || !Users.TryGetValue (data ["UID"].ToString (), out User user)) {
			return null;
		}
		switch (page) {
		case "score.php":
			int beforeScore = user.Best;
			int beforeRank = Rank (user);
			int score = (int)data ["SCORE"];
			bool best = score > user.Best;
			user.Best = Math.Max (score, user.Best);
			return new JsonObject {
				["BEST"] = best, ["BEFORE_RANK"] = beforeRank, ["BEFORE_SCORE"] = beforeScore,
				["AFTER_RANK"] = Rank (user), ["AFTER_SCORE"] = user.Best
			};
		case "get_ranking.php":
			JsonArray global = new JsonArray (Users.Values.OrderByDescending (u => u.Best).Select (u => (JsonNode)Entry (u)).ToArray ());
			return new JsonObject {
				["MY_DATA"] = Entry (user), ["MY_GLOBAL_RANK"] = Rank (user), ["MY_COUNTRY_RANK"] = Rank (user),
				["GLOBAL_RANK"] = global, ["COUNTRY_RANK"] = global.DeepClone ()
			};
		case "highscore_fix.php":
			user.Best = (int)data ["SCORE"];
			return new JsonObject ();
		case "facebook_set.php":
			user.FbId = data ["FB_ID"].ToString ();
			user.FbName = data ["FB_NAME"]?.ToString ();
			return new JsonObject ();
		case "facebook_delete.php":
			user.FbId = null;
			return new JsonObject ();
		case "buydog.php":
			return Buy (user, data ["ORDERID"].ToString (), data ["PRODUCTID"].ToString ());
		case "buydogios.php":
			JsonNode receipt = JsonNode.Parse (JsonNode.Parse (data ["PAYLOAD"].ToString ()) ["json"].ToString ());
			return Buy (user, receipt ["orderId"].ToString (), receipt ["productId"].ToString ());
		case "restoredogios.php":
			return new JsonObject { ["DATA"] = new JsonArray (user.Products.Select (p => (JsonNode)p).ToArray ()) };
		case "set_char_count.php":
			user.CharCount = (int)data ["DATA"];
			return new JsonObject ();
		case "set_friend_count.php":
			user.FriendCount = (int)data ["DATA"];
			return new JsonObject ();
		case "set_gacha_count.php":
			user.GachaCount = (int)data ["DATA"];
			return new JsonObject ();
		}
		return null;
	}

	// a store order counts once; products are kept under the store's ids (spacedog.*)
	JsonObject Buy (User user, string order, string product)
	{
		if (!orders.Add (order)) {
			return null;
		}
		user.Products.Add (product.StartsWith ("spacedog.") ? product : "spacedog." + product);
		return new JsonObject ();
	}

	int Rank (User user)
	{
		return 1 + Users.Values.Count (u => u.Best > user.Best);
	}

	static JsonObject Entry (User user)
	{
		return new JsonObject { ["FB_ID"] = user.FbId ?? "0", ["FB_NAME"] = user.FbName ?? "", ["SCORE"] = user.Best };
	}
}
