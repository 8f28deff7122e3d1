// Stand-in for the game's cloud service: answers the actions the game sends, from the data files under data/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Server
{
	/// <summary>
	/// Each request names its action and carries productId, version and method (Get for get*,
	/// Post for the others); a request whose fields are missing or of the wrong kind is answered
	/// 400, an unknown action or missing data 404.
	/// data/service.json: the product served, the API versions, the player's country;
	/// data/settings/TYPE.json: {"Version", "Settings"} per settings type;
	/// data/productindex.json: {"Version", "DLCVersion", "ModelInfo", "BargainInfo", "PaintInfo", "StickerInfo"};
	/// data/translations/KIND.json: {"CRC", "Texts": {"ID": "text"}};
	/// data/receipts.json: {STORE: {TRANSACTION: {"ProductIds", "PackageNames"}}}.
	/// </summary>
	sealed class CloudActions
	{
		const int OK = 200;
		const int BAD_REQUEST = 400;
		const int NOT_FOUND = 404;

		readonly string m_Data;
		readonly JsonObject m_Service;

		public CloudActions(string dataFolder)
		{
			m_Data = dataFolder;
			m_Service = Read("service.json");
		}

		public bool IsApiVersion(string name)
		{
			return m_Service["apiVersions"].AsArray().Any(item => (string)item == name);
		}

		/// <summary>
		/// The answer to a request: one action, or a batch of them.
		/// </summary>
		public JsonObject Answer(string json, string host)
		{
			JsonObject request;
			try
			{
				request = JsonNode.Parse(json) as JsonObject;
			}
			catch (JsonException)
			{
				request = null;
			}
			if (request == null)
			{
				return Result(BAD_REQUEST, null);
			}

			if (Text(request, "action") != "batch")
			{
				return Single(request, host);
			}
			JsonArray actions = request["actions"] as JsonArray;
			if (Text(request, "name") == null || actions == null)
			{
				return Result(BAD_REQUEST, null);
			}
			JsonArray results = new JsonArray();
			foreach (JsonNode action in actions)
			{
				results.Add(action is JsonObject ? Single((JsonObject)action, host) : Result(BAD_REQUEST, null));
			}
			return new JsonObject { ["code"] = OK, ["results"] = results };
		}

		JsonObject Single(JsonObject request, string host)
		{
			string action = Text(request, "action");
			if (action == null || Text(request, "productId") != (string)m_Service["productId"] || Text(request, "version") == null)
			{
				return Result(BAD_REQUEST, null);
			}
			if (Text(request, "method") != (action.StartsWith("get", StringComparison.Ordinal) ? "Get" : "Post"))
			{
				return Result(BAD_REQUEST, null);
			}

			switch (action)
			{
				case "getSettings":
					return Versioned(request, "settingsType", "cachedVersion", "settings", "Version", "Settings");
				case "getProductIndex":
					return Versioned(request, null, "cachedVersion", null, "Version", "ModelInfo", "BargainInfo", "PaintInfo", "StickerInfo", "DLCVersion");
				case "getTranslation":
					return Versioned(request, "kind", "crc", "translations", "CRC", "Texts");
				case "getRegionInfo":
					return Result(OK, new JsonObject { ["country"] = (string)m_Service["country"] });
				case "fetchReceipt":
					return FetchReceipt(request);
				case "fetchProductLinks":
					return FetchProductLinks(request, host);
				default:
					return Result(NOT_FOUND, null);
			}
		}

		/// <summary>
		/// A versioned data file: its version only when the client's cached version is current,
		/// else the version and the content keys. keyField names the file in folder; without it
		/// the file is productindex.json.
		/// </summary>
		JsonObject Versioned(JsonObject request, string keyField, string cachedField, string folder, string versionKey, params string[] contentKeys)
		{
			long? cached = Number(request, cachedField);
			string key = keyField != null ? Text(request, keyField) : "productindex";
			if (cached == null || key == null || key.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
			{
				return Result(BAD_REQUEST, null);
			}
			JsonObject file = Read(folder != null ? Path.Combine(folder, key + ".json") : key + ".json");
			if (file == null)
			{
				return Result(NOT_FOUND, null);
			}

			long version = (long)file[versionKey];
			JsonObject data = new JsonObject { [versionKey] = version };
			if (version != cached)
			{
				foreach (string contentKey in contentKeys)
				{
					if (file[contentKey] != null)
					{
						data[contentKey] = file[contentKey].DeepClone();
					}
				}
			}
			return Result(OK, data);
		}

		/// <summary>
		/// The purchases of the store's known transactions among those asked, signed; 404 when none
		/// is known.
		/// </summary>
		JsonObject FetchReceipt(JsonObject request)
		{
			JsonArray ids = request["transactionsIds"] as JsonArray;
			JsonObject store = Store(request);
			if (store == null || ids == null || Text(request, "deviceId") == null || ids.Any(id => !(id is JsonValue) || id.GetValueKind() != JsonValueKind.String))
			{
				return Result(BAD_REQUEST, null);
			}

			JsonArray purchases = new JsonArray();
			foreach (string id in ids.Select(item => (string)item).Where(item => store[item] != null))
			{
				purchases.Add(new JsonObject { ["TransactionId"] = id, ["ProductIds"] = store[id]["ProductIds"].DeepClone() });
			}
			if (purchases.Count == 0)
			{
				return Result(NOT_FOUND, null);
			}
			string signature = Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(purchases.ToJsonString())));
			return Result(OK, new JsonObject { ["Purchases"] = purchases, ["Signature"] = signature });
		}

		/// <summary>
		/// Download links, valid for a day, of the packages that a known transaction of the product
		/// bought; 404 for an unknown one.
		/// </summary>
		JsonObject FetchProductLinks(JsonObject request, string host)
		{
			JsonObject store = Store(request);
			string purchaseData = Text(request, "purchaseData");
			// the game sends no password hash (null)
			if (store == null || purchaseData == null || Text(request, "deviceId") == null || (request["hash"] != null && Text(request, "hash") == null))
			{
				return Result(BAD_REQUEST, null);
			}
			JsonObject purchase;
			try
			{
				purchase = JsonNode.Parse(purchaseData) as JsonObject;
			}
			catch (JsonException)
			{
				purchase = null;
			}
			string product = purchase != null ? Text(purchase, "product") : null;
			string transaction = purchase != null ? Text(purchase, "transaction") : null;
			if (product == null || transaction == null)
			{
				return Result(BAD_REQUEST, null);
			}

			JsonNode bought = store[transaction];
			if (bought == null || !bought["ProductIds"].AsArray().Any(id => (string)id == product))
			{
				return Result(NOT_FOUND, null);
			}
			long dlcVersion = (long)Read("productindex.json")["DLCVersion"];
			string validUntil = DateTime.UtcNow.AddDays(1).ToString("yyyy-MM-ddTHH:mm:ssZ");
			JsonArray resources = new JsonArray();
			foreach (string package in bought["PackageNames"].AsArray().Select(item => (string)item))
			{
				resources.Add(new JsonObject
				{
					["Url"] = "http://" + host + "/" + dlcVersion + "/" + package + ".unity3d",
					["PackageName"] = package,
					["ValidUntil"] = validUntil,
				});
			}
			return Result(OK, new JsonObject { ["resources"] = resources });
		}

		// the receipts of the request's store
		JsonObject Store(JsonObject request)
		{
			string storeId = Text(request, "storeId");
			return storeId != null ? Read("receipts.json")[storeId] as JsonObject : null;
		}

		JsonObject Read(string file)
		{
			string path = Path.Combine(m_Data, file);
			return File.Exists(path) ? (JsonObject)JsonNode.Parse(File.ReadAllText(path)) : null;
		}

		static JsonObject Result(int code, JsonObject data)
		{
			JsonObject result = new JsonObject { ["code"] = code };
			if (data != null)
			{
				result["data"] = data;
			}
			return result;
		}

		static string Text(JsonObject request, string field)
		{
			JsonNode value = request[field];
			return value is JsonValue && value.GetValueKind() == JsonValueKind.String ? (string)value : null;
		}

		static long? Number(JsonObject request, string field)
		{
			JsonNode value = request[field];
			long number;
			return value is JsonValue && ((JsonValue)value).TryGetValue(out number) ? number : (long?)null;
		}
	}
}
