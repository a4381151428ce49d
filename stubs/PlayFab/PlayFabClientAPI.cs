// Stand-in for the PlayFab Unity SDK (PlayFab.PlayFabClientAPI, PlayFabError): an in-process
// server. Players (keyed by the custom/device id they log in with) are kept in playfab-state.json in the current
// folder, read before and written after every call; title data, currencies and the catalog come from
// PlayFab/title.json next to the assembly. Callbacks run synchronously; without network (Engine.NetworkOn off)
// every call fails with ConnectionError. PlayFabError.HttpCode carries the PlayFab error code, which is what the
// game's error handlers compare against.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
	public enum PlayFabErrorCode
	{
		ConnectionError = 2, InvalidParams = 1000, AccountNotFound = 1001, ItemNotFound = 1047,
		InvalidVirtualCurrency = 1051, WrongVirtualCurrency = 1052, WrongPrice = 1053, NameNotAvailable = 1058,
		InsufficientFunds = 1059, NotAuthenticated = 1074, UsersAlreadyFriends = 1183
	}

	public class PlayFabError
	{
		/// <summary>
		/// In the SDK, HttpCode is the HTTP status, such as 400, and the PlayFab code sits in an
		/// Error field that this class lacks.
		/// </summary>
		public int HttpCode;
		public string ErrorMessage;
		public Dictionary<string, List<string>> ErrorDetails;

	}

	public static class PlayFabClientAPI
	{
		class Fail : Exception
		{
			public readonly PlayFabErrorCode Code;
			public Fail(PlayFabErrorCode code, string message) : base(message) { Code = code; }
		}

		class Player
		{
			public string PlayFabId, DisplayName;
			public Dictionary<string, UserDataRecord> Data = new Dictionary<string, UserDataRecord>();
			public Dictionary<string, int> Statistics = new Dictionary<string, int>();
			public Dictionary<string, int> VirtualCurrency = new Dictionary<string, int>();
			public List<string> Friends = new List<string>();
		}

		class State
		{
			public Dictionary<string, string> Logins = new Dictionary<string, string>();
			public Dictionary<string, Player> Players = new Dictionary<string, Player>();
		}

		class Title
		{
			public string CatalogVersion;
			public Dictionary<string, int> Currencies = new Dictionary<string, int>();
			public Dictionary<string, string> TitleData = new Dictionary<string, string>();
			public List<CatalogItem> Catalog = new List<CatalogItem>();
		}

		static readonly JsonSerializerOptions Json = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };
		static string loggedInId;

		static string StatePath { get { return Path.Combine(Directory.GetCurrentDirectory(), "playfab-state.json"); } }

		static State LoadState()
		{
			return File.Exists(StatePath) ? JsonSerializer.Deserialize<State>(File.ReadAllText(StatePath), Json) : new State();
		}

		static Title LoadTitle()
		{
			var t = JsonSerializer.Deserialize<Title>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "PlayFab", "title.json")), Json);
			foreach (var i in t.Catalog) if (i.CatalogVersion == null) i.CatalogVersion = t.CatalogVersion;
			return t;
		}

		static void Call<T>(Action<T> resultCallback, Action<PlayFabError> errorCallback, bool needsLogin, bool changes, Func<State, Player, T> body)
			where T : PlayFabResultCommon
		{
			T result = null;
			PlayFabError error = null;
			try
			{
				if (!Engine.NetworkOn) throw new Fail(PlayFabErrorCode.ConnectionError, "Cannot resolve destination host");
				if (needsLogin && loggedInId == null) throw new Fail(PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method");
				var state = LoadState();
				Player me = null;
				if (needsLogin && !state.Players.TryGetValue(loggedInId, out me)) throw new Fail(PlayFabErrorCode.AccountNotFound, "User not found");
				result = body(state, me);
				if (changes) File.WriteAllText(StatePath, JsonSerializer.Serialize(state, Json));
			}
			catch (Fail f)
			{
				error = new PlayFabError { HttpCode = (int)f.Code, ErrorMessage = f.Message };
			}
			if (error != null)
			{
				if (errorCallback != null) errorCallback(error);
				return;
			}
			if (resultCallback != null) resultCallback(result);
		}

		static Player Find(State s, string playFabId)
		{
			Player p;
			if (string.IsNullOrEmpty(playFabId) || !s.Players.TryGetValue(playFabId, out p)) throw new Fail(PlayFabErrorCode.AccountNotFound, "User not found");
			return p;
		}

		static void CheckCurrency(string code)
		{
			if (code == null || !LoadTitle().Currencies.ContainsKey(code)) throw new Fail(PlayFabErrorCode.InvalidVirtualCurrency, "Invalid virtual currency");
		}

		public static bool IsClientLoggedIn() { return loggedInId != null; }

		static LoginResult Login(State s, string loginId, bool? createAccount)
		{
			if (string.IsNullOrEmpty(loginId)) throw new Fail(PlayFabErrorCode.InvalidParams, "Invalid input parameters");
			string id;
			if (!s.Logins.TryGetValue(loginId, out id))
			{
				if (createAccount != true) throw new Fail(PlayFabErrorCode.AccountNotFound, "User not found");
				// The id is the first 8 bytes of the login id's SHA-1 written as 16 hex digits, so
				// one custom id gets the same PlayFabId even in a fresh state file; PlayFab
				// assigns its ids on its servers instead.
				var hash = System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(loginId));
				id = Convert.ToHexString(hash, 0, 8);
				s.Players[id] = new Player { PlayFabId = id };
				s.Logins[loginId] = id;
			}
			var me = s.Players[id];
			foreach (var c in LoadTitle().Currencies)
				if (!me.VirtualCurrency.ContainsKey(c.Key)) me.VirtualCurrency[c.Key] = c.Value;
			loggedInId = id;
			return new LoginResult { PlayFabId = id };
		}

		public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Call(resultCallback, errorCallback, false, true, (s, me) => Login(s, request.CustomId, request.CreateAccount));
		}


		public static void GetAccountInfo(GetAccountInfoRequest request, Action<GetAccountInfoResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Call(resultCallback, errorCallback, true, false, (s, me) =>
				new GetAccountInfoResult { AccountInfo = new UserAccountInfo { PlayFabId = me.PlayFabId, TitleInfo = new UserTitleInfo { DisplayName = me.DisplayName } } });
		}

		public static void GetUserCombinedInfo(GetUserCombinedInfoRequest request, Action<GetUserCombinedInfoResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Call(resultCallback, errorCallback, true, false, (s, me) =>
				new GetUserCombinedInfoResult { VirtualCurrency = request.GetVirtualCurrency != false ? new Dictionary<string, int>(me.VirtualCurrency) : null });
		}

		public static void GetCatalogItems(GetCatalogItemsRequest request, Action<GetCatalogItemsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Call(resultCallback, errorCallback, true, false, (s, me) =>
			{
				var t = LoadTitle();
				return new GetCatalogItemsResult { Catalog = t.Catalog.Where(i => i.CatalogVersion == t.CatalogVersion).ToList() };
			});
		}

		public static void PurchaseItem(PurchaseItemRequest request, Action<PurchaseItemResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Call(resultCallback, errorCallback, true, true, (s, me) =>
			{
				var t = LoadTitle();
				var version = string.IsNullOrEmpty(request.CatalogVersion) ? t.CatalogVersion : request.CatalogVersion;
				var item = t.Catalog.FirstOrDefault(i => i.ItemId == request.ItemId && i.CatalogVersion == version);
				if (item == null) throw new Fail(PlayFabErrorCode.ItemNotFound, "Item not found");
				CheckCurrency(request.VirtualCurrency);
				uint price;
				if (item.VirtualCurrencyPrices == null || !item.VirtualCurrencyPrices.TryGetValue(request.VirtualCurrency, out price))
					throw new Fail(PlayFabErrorCode.WrongVirtualCurrency, "Wrong virtual currency");
				if (price != request.Price) throw new Fail(PlayFabErrorCode.WrongPrice, "Wrong price");
				if (me.VirtualCurrency[request.VirtualCurrency] < price) throw new Fail(PlayFabErrorCode.InsufficientFunds, "Insufficient funds");
				me.VirtualCurrency[request.VirtualCurrency] -= (int)price;
				// Only bundled currencies are granted: Player keeps no inventory, so the bought
				// item and any BundledItems are dropped, while PlayFab adds them to the player's
				// inventory.
				if (item.Bundle != null)
					foreach (var vc in item.Bundle.BundledVirtualCurrencies ?? new Dictionary<string, uint>())
						me.VirtualCurrency[vc.Key] = (me.VirtualCurrency.TryGetValue(vc.Key, out int v) ? v : 0) + (int)vc.Value;
				return new PurchaseItemResult();
			});
		}


		public static void GetUserInventory(GetUserInventoryRequest request, Action<GetUserInventoryResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Call(resultCallback, errorCallback, true, false, (s, me) =>
				new GetUserInventoryResult { VirtualCurrency = new Dictionary<string, int>(me.VirtualCurrency) });
		}

		static ModifyUserVirtualCurrencyResult Modify(Player me, string currency, int amount, bool add)
		{
			CheckCurrency(currency);
			if (amount < 0) throw new Fail(PlayFabErrorCode.InvalidParams, "Invalid input parameters");
			if (!add && me.VirtualCurrency[currency] < amount) throw new Fail(PlayFabErrorCode.InsufficientFunds, "Insufficient funds");
			var change = add ? amount : -amount;
			me.VirtualCurrency[currency] += change;
			return new ModifyUserVirtualCurrencyResult { BalanceChange = change };
		}

		/// <summary>
		/// Always allowed here; PlayFab rejects client calls that add currency unless the title's
		/// settings allow them.
		/// </summary>
		public static void AddUserVirtualCurrency(AddUserVirtualCurrencyRequest request, Action<ModifyUserVirtualCurrencyResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Call(resultCallback, errorCallback, true, true, (s, me) => Modify(me, request.VirtualCurrency, request.Amount, true));
		}

		public static void SubtractUserVirtualCurrency(SubtractUserVirtualCurrencyRequest request, Action<ModifyUserVirtualCurrencyResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Call(resultCallback, errorCallback, true, true, (s, me) => Modify(me, request.VirtualCurrency, request.Amount, false));
		}

		public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Call(resultCallback, errorCallback, true, true, (s, me) =>
			{
				var name = request.DisplayName;
				if (string.IsNullOrEmpty(name) || name.Length < 3 || name.Length > 25) throw new Fail(PlayFabErrorCode.InvalidParams, "Invalid input parameters");
				if (s.Players.Values.Any(p => p != me && string.Equals(p.DisplayName, name, StringComparison.OrdinalIgnoreCase)))
					throw new Fail(PlayFabErrorCode.NameNotAvailable, "Name not available");
				me.DisplayName = name;
				return new UpdateUserTitleDisplayNameResult();
			});
		}

		public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Call(resultCallback, errorCallback, true, false, (s, me) =>
				new GetTitleDataResult { Data = LoadTitle().TitleData.Where(d => request.Keys == null || request.Keys.Contains(d.Key)).ToDictionary(d => d.Key, d => d.Value) });
		}

		public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Call(resultCallback, errorCallback, true, false, (s, me) =>
			{
				// Another player's data comes back whole here, while PlayFab gives other players
				// only the records marked Public.
				var p = string.IsNullOrEmpty(request.PlayFabId) ? me : Find(s, request.PlayFabId);
				return new GetUserDataResult { Data = new Dictionary<string, UserDataRecord>(p.Data) };
			});
		}

		public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Call(resultCallback, errorCallback, true, true, (s, me) =>
			{
				foreach (var d in request.Data ?? new Dictionary<string, string>())
				{
					if (d.Value == null) me.Data.Remove(d.Key);
					else me.Data[d.Key] = new UserDataRecord { Value = d.Value };
				}
				return new UpdateUserDataResult();
			});
		}

		public static void UpdateUserStatistics(UpdateUserStatisticsRequest request, Action<UpdateUserStatisticsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Call(resultCallback, errorCallback, true, true, (s, me) =>
			{
				foreach (var st in request.UserStatistics ?? new Dictionary<string, int>()) me.Statistics[st.Key] = st.Value;
				return new UpdateUserStatisticsResult();
			});
		}


		/// <summary>
		/// IncludeFacebookFriends is ignored here, as are the Steam and Facebook flags of
		/// GetFriendLeaderboard; PlayFab adds those linked friends when they are true.
		/// </summary>
		public static void GetFriendsList(GetFriendsListRequest request, Action<GetFriendsListResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Call(resultCallback, errorCallback, true, false, (s, me) => new GetFriendsListResult
			{
				Friends = me.Friends.Where(s.Players.ContainsKey).Select(f => new FriendInfo { FriendPlayFabId = f, TitleDisplayName = s.Players[f].DisplayName }).ToList()
			});
		}

		public static void AddFriend(AddFriendRequest request, Action<AddFriendResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Call(resultCallback, errorCallback, true, true, (s, me) =>
			{
				if (string.IsNullOrEmpty(request.FriendPlayFabId)) throw new Fail(PlayFabErrorCode.InvalidParams, "Invalid input parameters");
				var f = Find(s, request.FriendPlayFabId);
				if (f == me) throw new Fail(PlayFabErrorCode.InvalidParams, "Invalid input parameters");
				if (me.Friends.Contains(f.PlayFabId)) throw new Fail(PlayFabErrorCode.UsersAlreadyFriends, "Users already friends");
				me.Friends.Add(f.PlayFabId);
				return new AddFriendResult();
			});
		}

		public static void RemoveFriend(RemoveFriendRequest request, Action<RemoveFriendResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Call(resultCallback, errorCallback, true, true, (s, me) =>
			{
				if (!me.Friends.Remove(request.FriendPlayFabId ?? "")) throw new Fail(PlayFabErrorCode.AccountNotFound, "Friend not found");
				return new RemoveFriendResult();
			});
		}

		public static void GetFriendLeaderboard(GetFriendLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Call(resultCallback, errorCallback, true, false, (s, me) =>
			{
				if (string.IsNullOrEmpty(request.StatisticName)) throw new Fail(PlayFabErrorCode.InvalidParams, "Invalid input parameters");
				var board = new[] { me.PlayFabId }.Concat(me.Friends).Where(s.Players.ContainsKey).Select(id => s.Players[id])
					.Where(p => p.Statistics.ContainsKey(request.StatisticName))
					.OrderByDescending(p => p.Statistics[request.StatisticName]).ThenBy(p => p.PlayFabId, StringComparer.Ordinal)
					.Select((p, n) => new PlayerLeaderboardEntry { PlayFabId = p.PlayFabId, DisplayName = p.DisplayName, StatValue = p.Statistics[request.StatisticName], Position = n })
					.Take(request.MaxResultsCount ?? 100).ToList();
				return new GetLeaderboardResult { Leaderboard = board };
			});
		}
	}
}
