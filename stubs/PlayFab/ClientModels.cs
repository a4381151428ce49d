// Stand-in for the PlayFab Unity SDK's request/result models (PlayFab.ClientModels): the classes and fields that
// the game's code uses, as public fields like the SDK's.
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
	public class PlayFabRequestCommon { }
	public class PlayFabResultCommon { }

	public class LoginWithCustomIDRequest : PlayFabRequestCommon { public string CustomId; public bool? CreateAccount; }
	/// <summary>
	/// Only PlayFabId is carried here; the SDK's LoginResult also has fields such as SessionTicket
	/// and NewlyCreated.
	/// </summary>
	public class LoginResult : PlayFabResultCommon { public string PlayFabId; }

	public class UserTitleInfo { public string DisplayName; }
	public class UserAccountInfo { public string PlayFabId; public UserTitleInfo TitleInfo; }
	public class GetAccountInfoRequest : PlayFabRequestCommon { }
	public class GetAccountInfoResult : PlayFabResultCommon { public UserAccountInfo AccountInfo; }

	public class UserDataRecord { public string Value; }

	public class GetUserCombinedInfoRequest : PlayFabRequestCommon { public bool? GetVirtualCurrency; }
	public class GetUserCombinedInfoResult : PlayFabResultCommon { public Dictionary<string, int> VirtualCurrency; }

	public class CatalogItemBundleInfo { public List<string> BundledItems; public Dictionary<string, uint> BundledVirtualCurrencies; }
	public class CatalogItem
	{
		public string ItemId; public string ItemClass; public string CatalogVersion;
		public Dictionary<string, uint> VirtualCurrencyPrices;
		public string CustomData; public CatalogItemBundleInfo Bundle;
	}
	public class GetCatalogItemsRequest : PlayFabRequestCommon { }
	public class GetCatalogItemsResult : PlayFabResultCommon { public List<CatalogItem> Catalog; }

	public class PurchaseItemRequest : PlayFabRequestCommon { public string ItemId; public string VirtualCurrency; public int Price; public string CatalogVersion; }
	/// <summary>
	/// Empty here; in the SDK, PurchaseItemResult lists the bought item instances in Items.
	/// </summary>
	public class PurchaseItemResult : PlayFabResultCommon { }


	public class GetUserInventoryRequest : PlayFabRequestCommon { }
	/// <summary>
	/// Only currencies come back here; the SDK's result also lists the player's item instances in
	/// Inventory.
	/// </summary>
	public class GetUserInventoryResult : PlayFabResultCommon { public Dictionary<string, int> VirtualCurrency; }

	public class AddUserVirtualCurrencyRequest : PlayFabRequestCommon { public string VirtualCurrency; public int Amount; }
	public class SubtractUserVirtualCurrencyRequest : PlayFabRequestCommon { public string VirtualCurrency; public int Amount; }
	public class ModifyUserVirtualCurrencyResult : PlayFabResultCommon { public int BalanceChange; }

	public class UpdateUserTitleDisplayNameRequest : PlayFabRequestCommon { public string DisplayName; }
	public class UpdateUserTitleDisplayNameResult : PlayFabResultCommon { }

	public class GetTitleDataRequest : PlayFabRequestCommon { public List<string> Keys; }
	public class GetTitleDataResult : PlayFabResultCommon { public Dictionary<string, string> Data; }

	public class GetUserDataRequest : PlayFabRequestCommon { public string PlayFabId; }
	public class GetUserDataResult : PlayFabResultCommon { public Dictionary<string, UserDataRecord> Data; }
	public class UpdateUserDataRequest : PlayFabRequestCommon { public Dictionary<string, string> Data; }
	public class UpdateUserDataResult : PlayFabResultCommon { }

	public class UpdateUserStatisticsRequest : PlayFabRequestCommon { public Dictionary<string, int> UserStatistics; }
	public class UpdateUserStatisticsResult : PlayFabResultCommon { }

	public class FriendInfo { public string FriendPlayFabId; public string TitleDisplayName; }
	public class GetFriendsListRequest : PlayFabRequestCommon { public bool? IncludeFacebookFriends; }
	public class GetFriendsListResult : PlayFabResultCommon { public List<FriendInfo> Friends; }
	public class AddFriendRequest : PlayFabRequestCommon { public string FriendPlayFabId; }
	public class AddFriendResult : PlayFabResultCommon { }
	public class RemoveFriendRequest : PlayFabRequestCommon { public string FriendPlayFabId; }
	public class RemoveFriendResult : PlayFabResultCommon { }

	public class PlayerLeaderboardEntry { public string PlayFabId; public string DisplayName; public int StatValue; public int Position; }
	public class GetFriendLeaderboardRequest : PlayFabRequestCommon
	{
		public string StatisticName; public int? MaxResultsCount; public bool? IncludeSteamFriends; public bool? IncludeFacebookFriends;
	}
	public class GetLeaderboardResult : PlayFabResultCommon { public List<PlayerLeaderboardEntry> Leaderboard; }
}
