/*
 * Drives a toggleable friends panel backed by PlayFab. Opening the panel posts the player's
 * highest zone as a statistic. Every successful add, remove or statistic update then reloads the
 * friend leaderboard into a scroll list. Each PlayFab call first checks the login, shows the
 * shared BuyConfirmation loading indicator, and its callbacks hide it again. Rows are rebuilt from
 * scratch on each load: old children are destroyed, one Friend prefab per entry is placed under
 * the scroll content, and the content height becomes the sum of the row heights. Each row's remove
 * button calls back into RemoveFriend.
 */
using UnityEngine;
using UnityEngine.UI;
using PlayFab;
using PlayFab.ClientModels;
using System.Collections.Generic;
using UnityEngine.Events;

public class TestSocialWindow : MonoBehaviour 
{
    /// <summary>
    /// Start expects this scroll view to have a Viewport/Content child, which receives the rows.
    /// </summary>
    public GameObject friendsScrollView;
    /// <summary>
    /// Row count from the last load; the friend-list path stores the full count, the leaderboard
    /// path stores entries minus one.
    /// </summary>
    int friendsNumber;

    public Button addFriendButton;
    public Button removeFriendButton;
    public Button refreshFriendlistButton;

    public InputField idInputField;

    public Button showWindowButton;
    /// <summary>
    /// Whether Container is shown; Start sets it to false and each click of showWindowButton flips
    /// it.
    /// </summary>
    bool isWindowShowing;

    GameObject content;

    // Use this for initialization
    void Start ()
    {
        showWindowButton.onClick.AddListener(() => 
        {
            ShowSocialWindow();
        });
        isWindowShowing = false;

        addFriendButton.onClick.AddListener(() => 
        {
            AddFriend();
        });

        refreshFriendlistButton.onClick.AddListener(() => 
        {
            GetFriendsLeaderboard();
        });

        // Looked up once here; every rebuild puts its new rows under this object and resizes it.
        content = friendsScrollView.transform.FindChild("Viewport/Content").gameObject;
         
	}

    void ShowSocialWindow()
    {
        if (isWindowShowing)
        {			
            gameObject.transform.FindChild("Container").gameObject.SetActive(false);
        }   
        else
        {
            // Update highscore
            UpdateHighScore();

            //Activate the panel
            gameObject.transform.FindChild("Container").gameObject.SetActive(true);
        }
        // Flipped after both branches so the next click does the opposite.
        isWindowShowing = !isWindowShowing;
    }

    void AddFriend()
    {
        // When the client is not logged in nothing happens, and the loading indicator is not shown
        // either.
        if (PlayFabClientAPI.IsClientLoggedIn()) 
        {
            BuyConfirmation.ShowLoading(true);

            var request = new AddFriendRequest
            {
                FriendPlayFabId = idInputField.text
            };
            PlayFabClientAPI.AddFriend(request, OnFriendAddSuccess, OnFriendAddFail);
        }
    }

    /// <summary>
    /// A successful add reloads the leaderboard so the new friend appears with a score and
    /// position.
    /// </summary>
    void OnFriendAddSuccess (AddFriendResult result)
    {
        BuyConfirmation.ShowLoading(false);

        // Refresh the friend list
        GetFriendsLeaderboard();
    }

    /// <summary>
    /// Failures only hide the loading indicator; the list stays as it was.
    /// </summary>
    void OnFriendAddFail (PlayFabError error)
    {
        BuyConfirmation.ShowLoading(false);
    }

    /// <summary>
    /// Called from each row's remove button with that row's PlayFab ID.
    /// </summary>
    void RemoveFriend(string _friendID)
    {
        if (PlayFabClientAPI.IsClientLoggedIn()) 
        {
            BuyConfirmation.ShowLoading(true);

            var request = new RemoveFriendRequest
            {
                FriendPlayFabId = _friendID
            };
            PlayFabClientAPI.RemoveFriend(request, OnFriendRemoveSuccess, OnFriendRemoveFail);
        }
    }

    void OnFriendRemoveSuccess (RemoveFriendResult result)
    {
        BuyConfirmation.ShowLoading(false);

        // Refresh the friend list
        GetFriendsLeaderboard();
    }

    void OnFriendRemoveFail (PlayFabError error)
    {
        BuyConfirmation.ShowLoading(false);
    }

    /// <summary>
    /// Builds rows from the plain friend list, which shows IDs only with no score or position; the
    /// refresh button calls GetFriendsLeaderboard instead.
    /// </summary>
    void RefreshFriendList()
    {
        if (PlayFabClientAPI.IsClientLoggedIn()) 
        {
            BuyConfirmation.ShowLoading(true);

            var request = new GetFriendsListRequest
            {
                IncludeFacebookFriends = false,
            };
            PlayFabClientAPI.GetFriendsList(request, OnGetFriendListSuccess, OnGetFriendListFail);
        }
    }

    void OnGetFriendListSuccess(GetFriendsListResult result)
    {
        friendsNumber = result.Friends.Count;
        // Destroy takes effect at the end of the frame, so childCount does not shrink during this
        // loop and every old row is reached.
        for (var i = 0; i < content.transform.childCount; i ++)
        {
            Destroy(content.transform.GetChild(i).gameObject);
        }

        float totalHeight = 0;

        for (var i = 0; i < result.Friends.Count; i++)
        {           
            GameObject friend = Instantiate(Resources.Load("Prefabs/Social/Friend") as GameObject);
            friend.transform.SetParent(content.transform);
            friend.transform.FindChild("Name").GetComponent<Text>().text = result.Friends[i].FriendPlayFabId;
            // Height comes from each row's Background child; for example, three rows of 80 give a
            // total of 240.
            totalHeight += friend.transform.FindChild("Background").GetComponent<RectTransform>().sizeDelta.y;

            Button removeFriendButton = friend.transform.FindChild("RemoveButton").GetComponent<Button>();
            // Each iteration gets its own copy of i so each listener keeps its own index; a lambda
            // capturing the for variable would see its final value in every row.
            int num = i;
            removeFriendButton.onClick.AddListener(() => 
            {
                RemoveFriend(result.Friends[num].FriendPlayFabId);
            });
        }

        // Only the height changes, so the scroll view can reach every row; the width stays as set
        // in the layout.
        content.GetComponent<RectTransform>().sizeDelta = new Vector2(content.GetComponent<RectTransform>().sizeDelta.x, totalHeight);

        BuyConfirmation.ShowLoading(false);
    }

    void OnGetFriendListFail (PlayFabError error)
    {
        BuyConfirmation.ShowLoading(false);
    }

    /// <summary>
    /// Sends LevelController.highestZone, cast to int, as the statistic named INT_KEYS[2];
    /// GetFriendsLeaderboard reads the same key, so the two must stay in step.
    /// </summary>
    void UpdateHighScore()
    {
        if (PlayFabClientAPI.IsClientLoggedIn())
        {
            BuyConfirmation.ShowLoading(true);

            var request = new UpdateUserStatisticsRequest();
            request.UserStatistics = new Dictionary<string, int> 
            { 
                { Global.GlobalConstants.INT_KEYS[2], (int) LevelController.highestZone }, 
            };
            PlayFabClientAPI.UpdateUserStatistics(request, OnUserStatisticsUpdateSuccess, OnUserStatisticsUpdateFail);
        }
    }

    void OnUserStatisticsUpdateSuccess (UpdateUserStatisticsResult result)
    {
        BuyConfirmation.ShowLoading(false);

        // Refresh the friend list after the highscore data has been sent
        GetFriendsLeaderboard();
    }

    void OnUserStatisticsUpdateFail (PlayFabError error)
    {
        BuyConfirmation.ShowLoading(false);
    }

    /// <summary>
    /// Follows the same pattern as the other success handlers: hide the indicator, then reload the
    /// leaderboard.
    /// </summary>
    void OnUserDataSaveSuccess (UpdateUserDataResult result)
    {
        BuyConfirmation.ShowLoading(false);

        // Then get the friend list
        GetFriendsLeaderboard();
    }

    void OnUserDataSaveFail (PlayFabError error)
    {
        BuyConfirmation.ShowLoading(false);
    }

    /// <summary>
    /// Does not show the loading indicator itself; its success handler hides it, and the empty
    /// failure handler leaves it as it was.
    /// </summary>
    void GetFriendsLeaderboard()
    {
        if (PlayFabClientAPI.IsClientLoggedIn())
        {
            var request = new GetFriendLeaderboardRequest
            {
                IncludeFacebookFriends = true,
                IncludeSteamFriends = false,
                MaxResultsCount = 100,
                StatisticName = Global.GlobalConstants.INT_KEYS[2]
        };
            PlayFabClientAPI.GetFriendLeaderboard(request, OnFriendLeaderboardGetSuccess, OnFriendLeaderboardGetFail);
        }
    }

    void OnFriendLeaderboardGetSuccess(GetLeaderboardResult result)
    {
        // For example, five leaderboard entries store 4.
        friendsNumber = result.Leaderboard.Count-1;
        for (var i = 0; i < content.transform.childCount; i ++)
        {
            Destroy(content.transform.GetChild(i).gameObject);
        }

        float totalHeight = 0;

        for (var i = 0; i < result.Leaderboard.Count; i++)
        {           
            GameObject friend = Instantiate(Resources.Load("Prefabs/Social/Friend") as GameObject);
            friend.transform.SetParent(content.transform);

            // Each row shows the PlayFab ID, the statistic value and the position exactly as
            // PlayFab returns them.
            friend.transform.FindChild("Name").GetComponent<Text>().text = result.Leaderboard[i].PlayFabId;
            friend.transform.FindChild("Value").GetComponent<Text>().text = result.Leaderboard[i].StatValue.ToString();
            friend.transform.FindChild("Position").GetComponent<Text>().text = result.Leaderboard[i].Position.ToString();

            totalHeight += friend.transform.FindChild("Background").GetComponent<RectTransform>().sizeDelta.y;

            Button removeFriendButton = friend.transform.FindChild("RemoveButton").GetComponent<Button>();
            int num = i;
            removeFriendButton.onClick.AddListener(() => 
            {
                RemoveFriend(result.Leaderboard[num].PlayFabId);
            });
        }

        content.GetComponent<RectTransform>().sizeDelta = new Vector2(content.GetComponent<RectTransform>().sizeDelta.x, totalHeight);

        BuyConfirmation.ShowLoading(false);
    }

    void OnFriendLeaderboardGetFail(PlayFabError error)
    {
    }   
}
