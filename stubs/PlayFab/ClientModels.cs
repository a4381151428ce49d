// Stand-in for the PlayFab Unity SDK's request/result models (PlayFab.ClientModels): the classes and fields that
// the game's code uses, as public fields like the SDK's.
using System;
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
	public class PlayFabRequestCommon { }
	public class PlayFabResultCommon { public object Request; public object CustomData; }

	public class GetPlayerCombinedInfoRequestParams { public bool GetUserAccountInfo; public bool GetUserInventory; public bool GetUserVirtualCurrency; public bool GetUserData; public List<string> UserDataKeys; }
	public class GetPlayerCombinedInfoResultPayload
	{
		public UserAccountInfo AccountInfo; public List<ItemInstance> UserInventory; public Dictionary<string, int> UserVirtualCurrency;
		public Dictionary<string, UserDataRecord> UserData; public uint UserDataVersion;
	}
	public class LoginWithCustomIDRequest : PlayFabRequestCommon { public string CustomId; public bool? CreateAccount; public GetPlayerCombinedInfoRequestParams InfoRequestParameters; }
	public class LoginResult : PlayFabResultCommon
	{
		public string SessionTicket; public string PlayFabId; public bool NewlyCreated; public DateTime? LastLoginTime; public GetPlayerCombinedInfoResultPayload InfoResultPayload;
	}

	public class UserTitleInfo { public string DisplayName; public DateTime Created; public DateTime? LastLogin; public DateTime? FirstLogin; }
	public class UserAccountInfo { public string PlayFabId; public DateTime Created; public UserTitleInfo TitleInfo; }
	public class GetAccountInfoRequest : PlayFabRequestCommon { public string PlayFabId; public string TitleDisplayName; }
	public class GetAccountInfoResult : PlayFabResultCommon { public UserAccountInfo AccountInfo; }

	public class UserDataRecord { public string Value; public DateTime LastUpdated; }
	public class ItemInstance
	{
		public string ItemId; public string ItemInstanceId; public string ItemClass; public DateTime? PurchaseDate;
		public int? RemainingUses; public string CatalogVersion; public string BundleParent; public string DisplayName;
		public string UnitCurrency; public uint UnitPrice;
	}

	public class GetUserCombinedInfoRequest : PlayFabRequestCommon
	{
		public string PlayFabId; public string TitleDisplayName;
		public bool? GetAccountInfo; public bool? GetInventory; public bool? GetVirtualCurrency; public bool? GetUserData; public List<string> UserDataKeys;
	}
	public class GetUserCombinedInfoResult : PlayFabResultCommon
	{
		public string PlayFabId; public UserAccountInfo AccountInfo; public List<ItemInstance> Inventory; public Dictionary<string, int> VirtualCurrency;
		public Dictionary<string, UserDataRecord> Data; public uint DataVersion;
	}

	public class CatalogItemBundleInfo { public List<string> BundledItems; public Dictionary<string, uint> BundledVirtualCurrencies; }
	public class CatalogItemConsumableInfo { public uint? UsageCount; }
	public class CatalogItem
	{
		public string ItemId; public string ItemClass; public string CatalogVersion; public string DisplayName;
		public Dictionary<string, uint> VirtualCurrencyPrices;
		public string CustomData; public CatalogItemConsumableInfo Consumable; public CatalogItemBundleInfo Bundle;
	}
	public class GetCatalogItemsRequest : PlayFabRequestCommon { public string CatalogVersion; }
	public class GetCatalogItemsResult : PlayFabResultCommon { public List<CatalogItem> Catalog; }

	public class PurchaseItemRequest : PlayFabRequestCommon { public string ItemId; public string VirtualCurrency; public int Price; public string CatalogVersion; }
	public class PurchaseItemResult : PlayFabResultCommon { public List<ItemInstance> Items; }


	public class GetUserInventoryRequest : PlayFabRequestCommon { }
	public class GetUserInventoryResult : PlayFabResultCommon { public List<ItemInstance> Inventory; public Dictionary<string, int> VirtualCurrency; }

	public class AddUserVirtualCurrencyRequest : PlayFabRequestCommon { public string VirtualCurrency; public int Amount; }
	public class SubtractUserVirtualCurrencyRequest : PlayFabRequestCommon { public string VirtualCurrency; public int Amount; }
	public class ModifyUserVirtualCurrencyResult : PlayFabResultCommon { public string PlayFabId; public string VirtualCurrency; public int BalanceChange; public int Balance; }

	public class UpdateUserTitleDisplayNameRequest : PlayFabRequestCommon { public string DisplayName; }
	public class UpdateUserTitleDisplayNameResult : PlayFabResultCommon { public string DisplayName; }

	public class GetTitleDataRequest : PlayFabRequestCommon { public List<string> Keys; }
	public class GetTitleDataResult : PlayFabResultCommon { public Dictionary<string, string> Data; }

	public class GetUserDataRequest : PlayFabRequestCommon { public string PlayFabId; public List<string> Keys; }
	public class GetUserDataResult : PlayFabResultCommon { public Dictionary<string, UserDataRecord> Data; public uint DataVersion; }
	public class UpdateUserDataRequest : PlayFabRequestCommon { public Dictionary<string, string> Data; public List<string> KeysToRemove; }
	public class UpdateUserDataResult : PlayFabResultCommon { public uint DataVersion; }

	public class UpdateUserStatisticsRequest : PlayFabRequestCommon { public Dictionary<string, int> UserStatistics; }
	public class UpdateUserStatisticsResult : PlayFabResultCommon { }

	public class FriendInfo { public string FriendPlayFabId; public string TitleDisplayName; }
	public class GetFriendsListRequest : PlayFabRequestCommon { public bool? IncludeFacebookFriends; }
	public class GetFriendsListResult : PlayFabResultCommon { public List<FriendInfo> Friends; }
	public class AddFriendRequest : PlayFabRequestCommon { public string FriendPlayFabId; public string FriendTitleDisplayName; }
	public class AddFriendResult : PlayFabResultCommon { public bool Created; }
	public class RemoveFriendRequest : PlayFabRequestCommon { public string FriendPlayFabId; }
	public class RemoveFriendResult : PlayFabResultCommon { }

	public class PlayerLeaderboardEntry { public string PlayFabId; public string DisplayName; public int StatValue; public int Position; }
	public class GetFriendLeaderboardRequest : PlayFabRequestCommon
	{
		public string StatisticName; public int StartPosition; public int? MaxResultsCount; public bool? IncludeSteamFriends; public bool? IncludeFacebookFriends;
	}
	public class GetLeaderboardResult : PlayFabResultCommon { public List<PlayerLeaderboardEntry> Leaderboard; }
}
