using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using PlayFab.ClientModels;
using PlayFab;
using System.Collections.Generic;
using Global;
using DG.Tweening;
using GameAnalyticsSDK;

public class SocialScreen : MonoBehaviour {
//==========================================================================
    #region FIELDS
    //==========================================================================
    private GameObject friendsScrollView;           //Reference for the scroll view game object
    private int friendsCounter = 0;

    private Button exitButton;                      //Buttons
    private Button addFriendButton;
    private Button refreshFriendlistButton;
    private Button yesButton;
    private Button noButton;

    private Image removeFriendBackground;           //Screens for removing a friend and ects
    private GameObject removeFriendPopup;
    private GameObject removeContainer;

    private Text friendToRemoveText;                //Store the name of the friend to remove
    
    /// <summary>
    /// Sprites to use for the backgrounds in the scroll view.
    /// </summary>
    public Sprite bgPurple, bgBlue, bgGreen;

    /// <summary>
    /// Sprites to use for the crowns.
    /// </summary>
    public Sprite crownGold, crownSilver, crownBronze;

    /// <summary>
    /// Input field where we can put PlayFab IDs to add friends.
    /// </summary>
    public InputField idInputField;

    private bool isWindowShowing;
    private GameObject content;                     //Scroll content of the scrollview
    private float contentHeight;                    //Height of the scrollview content

    private List<FriendInfo> friendsList;                   //List that stores all the friends
    private List<PlayerLeaderboardEntry> leaderboardList;   //List that stores the leaderboard (credit to PlayFab)
    
    private Dictionary<string, int> idDictionary;   //To avoid double entries on scrollview, store the IDs in this dictionary
    
    private bool friendlistPopulated;               //Helper to know when the list is populated on friend additions/removing
    private bool leaderboardlistPopulated;          //Helper to know when the list is populated on friend additions/removing

    #region Artifact texts
    private Text aName;                             //UI elements for the artifact stats
    private Text aLevel;
    private Text aValue1;
    private Text aValue2;
    private Text aValue3;
    private Text aUpgrade;
    private Text friendsCountText;
    #endregion

    private CrewManager crewManager;                //Script for the crew manager
    
    private SocialPopup infoPopup;                  //Script handling some confirmation popups
    
    private Button showInfoButton;                  //Button to show some info about the friend screen

    //==========================================================================
    #endregion
    //==========================================================================

//==========================================================================
    #region MONOBEHAVIOUR METHODS
/// <summary>
    ///      Used to initalize lists and pass variables to the Playfab interface
    /// </summary>
    void Awake () {
        addFriendButton = gameObject.transform.FindChild("Container/ManageFriends/AddFriendButton").GetComponent<Button>();
        friendsScrollView = gameObject.transform.FindChild("Container/Friendlist/Scroll View").gameObject;
        content = friendsScrollView.transform.FindChild("Viewport/Content").gameObject;
        refreshFriendlistButton = gameObject.transform.FindChild("Container/Friendlist/RefreshFriendlistButton").GetComponent<Button>();
        exitButton = gameObject.transform.FindChild("Container/ExitButton").GetComponent<Button>();

        aName = gameObject.transform.FindChild("Container/ArtifactContainer/DescriptionBackground/NameText").GetComponent<Text>();
        aLevel = gameObject.transform.FindChild("Container/ArtifactContainer/DescriptionBackground/LevelText").GetComponent<Text>();
        aValue1 = gameObject.transform.FindChild("Container/ArtifactContainer/DescriptionBackground/Value1Text").GetComponent<Text>();
        aValue2 = gameObject.transform.FindChild("Container/ArtifactContainer/DescriptionBackground/Value2Text").GetComponent<Text>();
        aValue3 = gameObject.transform.FindChild("Container/ArtifactContainer/DescriptionBackground/Value3Text").GetComponent<Text>();
        aUpgrade = gameObject.transform.FindChild("Container/ArtifactContainer/DescriptionBackground/UpgradeText").GetComponent<Text>();

        friendsCountText = gameObject.transform.FindChild("Container/ManageFriends/FriendsCounter/FriendsCounterText").GetComponent<Text>();

        crewManager = GameObject.Find("Controllers/GameController").GetComponent<CrewManager>();

        removeContainer = gameObject.transform.FindChild("Container/ManageFriends/RemoveFriendConfirmation").gameObject;
        yesButton = removeContainer.transform.FindChild("Popup/YesButton").GetComponent<Button>();
        noButton = removeContainer.transform.FindChild("Popup/NoButton").GetComponent<Button>();
        removeFriendBackground = removeContainer.transform.FindChild("Background").GetComponent<Image>();
        removeFriendPopup = removeContainer.transform.FindChild("Popup").gameObject;
        friendToRemoveText = removeContainer.transform.FindChild("Popup/NameText").GetComponent<Text>();
        removeContainer.SetActive(false);

        showInfoButton = gameObject.transform.FindChild("Container/ManageFriends/FriendsCounter/InfoButton").GetComponent<Button>();
        infoPopup = GetComponent<SocialPopup>();
    }

    void Start () {
        BuyConfirmation.ShowLoading(true);       //Display a loading logo while populating the scrollview
        if(friendsList == null)                     //Initalize our lists and dictionaries
            friendsList = new List<FriendInfo>();

        if(leaderboardList == null)                 
            leaderboardList = new List<PlayerLeaderboardEntry>();

        if(idDictionary == null)
            idDictionary = new Dictionary<string, int>();

        friendlistPopulated = false;                //Set up helper flags
        leaderboardlistPopulated = false;

        contentHeight = 0f;                         //Reset our content height

        addFriendButton.onClick.AddListener(() =>                                
        {
            AddFriend();                                                             
        });

        refreshFriendlistButton.onClick.AddListener(() =>      //Add listener to our refresh button which updates the friendlist                  
        {
            UpdateHighScore();
        });

        exitButton.onClick.AddListener(() => {                       //Add listener to our close button to exit the screen
            SetPlayfabName.OnScreenDismissed -= UpdateHighScore;    //Stop listening for the SetPlayfabName screen being dismissed
            Destroy(this.gameObject);                               //After all that we can destroy the social canvas
            Resources.UnloadUnusedAssets();
        });

        showInfoButton.onClick.AddListener(() => {
            ShowArtifactInfo();
        });

        SetPlayfabName.OnScreenDismissed += UpdateHighScore;        //Add an event that gets called when we dismiss the SetPlayfabName screen, which will update our own highscore
    }
    #endregion
    //==========================================================================

//==========================================================================
    #region ADD FRIEND LOGIC
    /// <summary>
    ///     Function to add a friend using the input field.
    /// </summary>
    private void AddFriend()
    {
        if (PlayFabClientAPI.IsClientLoggedIn()){                    //Check if we are logged in
            if(friendsCounter < FriendsArtifact.CalculateMaxFriends() )
            {
                BuyConfirmation.ShowLoading(true);
                var request = new AddFriendRequest 
                { 
                    FriendPlayFabId = idInputField.text 
                };
                PlayFabClientAPI.AddFriend(request, OnFriendAddSuccess, OnFriendAddFail);       //And call the PlayFab API to add a new friend to our profile
            }
            else
            {
                infoPopup.StartCoroutine(infoPopup.ShowPopup(true, LM.GetText(GlobalConstants.T_SOCIAL_SCREEN,7)));
            }
        }
    }
    
    /// <summary>
    ///     On succesfully adding a new friend, update the highscore values and refresh the lists.
    /// </summary>
    /// <param name="result">Null param</param>
    private void OnFriendAddSuccess(AddFriendResult result)
    {
        UpdateHighScore();
        GameAnalytics.NewDesignEvent("Events:Friends:FriendAdded");
    }

    private void OnFriendAddFail(PlayFabError error)
    {
        string txt;

        if (error.HttpCode == 1000 || error.HttpCode == 1001)
        {
            txt = LM.GetText(GlobalConstants.T_SOCIAL_SCREEN, 16);
        }
        else if(error.HttpCode == 1183)
        {
            txt = LM.GetText(GlobalConstants.T_SOCIAL_SCREEN, 17);
        }
        else
        {
            txt = error.ErrorMessage;
        }
        infoPopup.StartCoroutine(infoPopup.ShowPopup(true, txt));
        BuyConfirmation.ShowLoading(false);
    }
    #endregion
    //==========================================================================

//==========================================================================
    #region REMOVE FRIEND LOGIC
    /// <summary>
    ///     Function that creates a buy confirmation screen to confirm or deny the delete operation
    /// </summary>
    private void OnClickRemoveFriend(string _friendID, string _friendName)
    {
        yesButton.onClick.RemoveAllListeners();
        noButton.onClick.RemoveAllListeners();
        
        friendToRemoveText.text = _friendName;

        yesButton.onClick.AddListener(() =>
        {
            RemoveFriend(_friendID);
        });

        noButton.onClick.AddListener(() =>
        {
            StartCoroutine(ShowConfirmationScreen(false));
        });


        StartCoroutine(ShowConfirmationScreen(true));
    }

    private IEnumerator ShowConfirmationScreen(bool _flag)
    {
        if(_flag)
        {
            removeContainer.SetActive(true);
            removeFriendBackground.DOFade(0f, 0f);
            removeFriendBackground.DOFade(0.3f, 0.5f);

            removeFriendPopup.transform.DOScale(0f, 0);
            removeFriendPopup.transform.DOScale(1f, 1).SetEase(Ease.OutElastic);
            yield return new WaitForSeconds(0f);

        }
        else
        {
            removeFriendBackground.DOFade(0.3f, 0f);
            removeFriendBackground.DOFade(0f, 0.5f);

            removeFriendPopup.transform.DOScale(1f, 0f);
            removeFriendPopup.transform.DOScale(0f, 1).SetEase(Ease.OutBounce);

            yield return new WaitForSeconds(0.5f);

            removeContainer.SetActive(false);
        }
    }

    /// <summary>
    ///     Function that handles removing a friend from our profile using PlayFab API
    /// </summary>
    private void RemoveFriend(string _friendID)
    {
        if(PlayFabClientAPI.IsClientLoggedIn()){
            BuyConfirmation.ShowLoading(true);
            var request = new RemoveFriendRequest
            {
                FriendPlayFabId = _friendID
            };
            
            PlayFabClientAPI.RemoveFriend(request, OnFriendRemoveSuccess, OnFriendRemoveFail);
        }
    }

    /// <summary>
    ///     In success, update the highscore to get a valid leaderboard for the friendlist without the new friend.
    /// </summary>
    private void OnFriendRemoveSuccess(RemoveFriendResult result)
    {
        StartCoroutine(ShowConfirmationScreen(false));
        UpdateHighScore();
        GameAnalytics.NewDesignEvent("Events:Friends:FriendRemoved");
    }

    private void OnFriendRemoveFail(PlayFabError error)
    {
        infoPopup.StartCoroutine(infoPopup.ShowPopup(true, error.ErrorMessage));
        StartCoroutine(ShowConfirmationScreen(false));
        BuyConfirmation.ShowLoading(false);
    }
    #endregion
    //==========================================================================

//==========================================================================
    #region UPDATE HIGH SCORE
    /// <summary>
    ///     Send our highest zone to PlayFab, then refresh the friendlist and the leaderboard.
    /// </summary>
    private void UpdateHighScore()
    {
        if(PlayFabClientAPI.IsClientLoggedIn())
        {
            var request = new UpdateUserStatisticsRequest
            {
                UserStatistics = new Dictionary<string, int>()
            };
            request.UserStatistics.Add(GlobalConstants.INT_KEYS[2], (int)LevelController.highestZone);

            PlayFabClientAPI.UpdateUserStatistics(request, OnUserStatisticsUpdateSuccess, OnUserStatisticsUpdateFail);
        }
    }

    /// <summary>
    ///     When success with the highscore, we will populate both the friend list and the leader board in succession.
    /// </summary>
    private void OnUserStatisticsUpdateSuccess(UpdateUserStatisticsResult result)
    {
        friendlistPopulated = false;                //Wait for both new lists before rebuilding the scrollview
        leaderboardlistPopulated = false;
        GetFriendsLeaderboard();
        GetFriendList();
    }

    private void OnUserStatisticsUpdateFail(PlayFabError error)
    {
        BuyConfirmation.ShowLoading(false);
    }
    #endregion
    //==========================================================================

//==========================================================================
    #region FRIEND LIST GET
    /// <summary>
    ///     Call Playfab API to get the friends list.
    /// </summary>
    private void GetFriendList(){
        if(PlayFabClientAPI.IsClientLoggedIn())
        {
            BuyConfirmation.ShowLoading(true);                  //Add loading logo to respect the screen real estate
            var request = new GetFriendsListRequest
            {
                IncludeFacebookFriends = false
            };

            PlayFabClientAPI.GetFriendsList (request, OnGetFriendListSuccess, OnGetFriendListFail); //Call friends list from Playfab
        }
    }


    /// <summary>
    ///     When success, save the friend counter and populate the friendlist in the vertical group.
    /// </summary>
    /// <param name="result"> PlayFab.ClientModels.GetFriendListResult object.</param>
    private void OnGetFriendListSuccess(GetFriendsListResult result)
    {
        friendsCounter = result.Friends.Count;                                        //Update the friend counter with the friends size
        friendsCountText.text = friendsCounter.ToString() + "/" + FriendsArtifact.CalculateMaxFriends();
        friendsList.Clear();                                                          //Clear our friendlist in case of refreshing

        for(int i = 0; i < result.Friends.Count; i++)
        {
            friendsList.Add(result.Friends[i]);                                       //Add the friends from Playfab to our friend list
        }


        friendlistPopulated = true;
        SetArtifactLevel();
        OnListPopulated();
    }

    private void OnGetFriendListFail(PlayFabError error)
    {
        BuyConfirmation.ShowLoading(false);
    }
    #endregion
    //==========================================================================

//==========================================================================
    #region HIGHSCORE METHODS
    /// <summary>
    ///     Call Playfab API to get the highscore table.
    /// </summary>
    private void GetFriendsLeaderboard(){
        if(PlayFabClientAPI.IsClientLoggedIn())           //Do this code if we are logged in
        {
            var request = new GetFriendLeaderboardRequest
            {
                IncludeFacebookFriends = false,
                IncludeSteamFriends = false,
                //Request up to 100 entries
                MaxResultsCount = 100,
                StatisticName = GlobalConstants.INT_KEYS[2]
            };
            //Request the leaderboard from PlayFab
            PlayFabClientAPI.GetFriendLeaderboard(request, OnFriendLeaderboardGetSuccess, OnFriendLeaderboardGetFail);
        }
    }
    
    /// <summary>
    ///     Scoreboards retrieval successful.
    ///     Lets now pass it down to the scrollview component.
    /// </summary>
    /// <param name="result"> List of player scores from the highscore.</param>
    private void OnFriendLeaderboardGetSuccess(GetLeaderboardResult result)
    {
        leaderboardList.Clear();                                                        //Clear our leaderboard list just in case of refreshing
        for(int i = 0; i < result.Leaderboard.Count; i++)
        {
            leaderboardList.Add(result.Leaderboard[i]);                                 //Take the playfab list and parse to our own list
        }
        leaderboardlistPopulated = true;
        OnListPopulated();
    }
    
    private void OnFriendLeaderboardGetFail(PlayFabError error)
    {
        BuyConfirmation.ShowLoading(false);
    }
    #endregion
    //==========================================================================

//==========================================================================
    #region SCROLLVIEW INSTANTIATION
    /// <summary>
    ///     Check if both the friendlist and leaderboard are populated to destroy the previous game objects and populate the scrollview.
    /// </summary>
    private void OnListPopulated()
    {
        if(friendlistPopulated && leaderboardlistPopulated)
        {
            contentHeight = 0f;
            idDictionary.Clear();

            ClearScrollviewContent();
            AddFriendsFromLeaderboard();
            AddFriendsFromFriendlist();

            BuyConfirmation.ShowLoading(false);
        }
    }

    private void ClearScrollviewContent()
    {
        for(int i = content.transform.childCount - 1; i >= 0; i--)                    //Destroy all of the previous buttons
        {
            Destroy(content.transform.GetChild(i).gameObject);
        }
    }

    /// <summary>
    ///     Add friends from the leaderboard.
    /// </summary>
    private void AddFriendsFromLeaderboard()
    {
        for(int i = 0; i < leaderboardList.Count; i++)
        {
            idDictionary.Add(leaderboardList[i].PlayFabId, 0);                              //Add other friends in lederboard and append to dictionary

            GameObject template = Resources.Load("Prefabs/Social/Friend") as GameObject;    //Load the prefab friend from our library
            GameObject go = Instantiate(template);                                          //Instantiate the friend prefab
            go.transform.SetParent(content.transform);                                      //And parent it to our content

            go.transform.FindChild("Texts/UserName").GetComponent<Text>().text = leaderboardList[i].DisplayName;         //From there we can populate all the button elements
            go.transform.FindChild("Texts/UserID").GetComponent<Text>().text = leaderboardList[i].PlayFabId;
            go.transform.FindChild("Texts/Value").GetComponent<Text>().text = leaderboardList[i].StatValue.ToString();
            go.transform.FindChild("Texts/Position").GetComponent<Text>().text = (leaderboardList[i].Position + 1).ToString();
            
            GameObject crown = go.transform.FindChild("CrownImage").gameObject;
            crown.SetActive(false);

            if(leaderboardList[i].Position == 0)                            //Show special elements in scrollview button when we are in the first, second or third place
            {
                crown.GetComponent<Image>().sprite = crownGold;
                crown.SetActive(true);
            } else if(leaderboardList[i].Position == 1)
            {
                crown.GetComponent<Image>().sprite = crownSilver;
                crown.SetActive(true);
            } else if(leaderboardList[i].Position == 2)
            {
                crown.GetComponent<Image>().sprite = crownBronze;
                crown.SetActive(true);
            }
            

            if(i % 2 != 0)
            {
                go.transform.FindChild("Background").GetComponent<Image>().sprite = bgBlue;
            } else {
                go.transform.FindChild("Background").GetComponent<Image>().sprite = bgPurple;
            }

            Button removeButton = go.transform.FindChild("RemoveButton").GetComponent<Button>();        //Get our remove friend button
            
            if(leaderboardList[i].PlayFabId == GlobalVariables.UserID)                                  //if it's us, make it green
            {
                go.transform.FindChild("Background").GetComponent<Image>().sprite = bgGreen;
                go.transform.FindChild("Texts/ValueHelper").GetComponent<Text>().color = new Color32(107, 199, 52, 255);
                removeButton.gameObject.SetActive(false);
            }
            else                                                                                        //Else lets add listeners to the button to remove us as a friend
            {
                int id = i;
                removeButton.onClick.AddListener(() =>
                {
                    OnClickRemoveFriend(leaderboardList[id].PlayFabId, leaderboardList[id].DisplayName);
                });
            }

            contentHeight += go.transform.FindChild("Background").GetComponent<RectTransform>().sizeDelta.y;           //Update the content height with the friend button height

        }
        content.GetComponent<RectTransform>().sizeDelta = new Vector2(content.GetComponent<RectTransform>().sizeDelta.x, contentHeight);  //With the content height, resize our content game object
    }
    
    /// <summary>
    ///     Add friends from the friendslist.
    /// </summary>
    private void AddFriendsFromFriendlist()
    {
        for(int i = 0; i < friendsList.Count; i++)
        {
            if(!(idDictionary.ContainsKey(friendsList[i].FriendPlayFabId)))
            {
                idDictionary.Add(friendsList[i].FriendPlayFabId, 0);                      //Also add them in our dictionary for future checks.
                
                //Get the firend object from the resources library for instantiation
                GameObject template = Resources.Load("Prefabs/Social/Friend") as GameObject;
                GameObject go = Instantiate(template);
                go.transform.SetParent(content.transform);                                //Parent it to our content
                
                if((friendsList[i].TitleDisplayName == string.Empty) || (friendsList[i].TitleDisplayName == null)) //Populate empty values to stay in sync with both lists
                {
                    go.transform.FindChild("Texts/UserName").GetComponent<Text>().text = LM.GetText(GlobalConstants.T_CREWMEMBER_NAMES,25);
                }
                else 
                {
                    go.transform.FindChild("Texts/UserName").GetComponent<Text>().text = friendsList[i].TitleDisplayName;
                }

                go.transform.FindChild("Texts/UserID").GetComponent<Text>().text = friendsList[i].FriendPlayFabId;
                go.transform.FindChild("Texts/Value").GetComponent<Text>().text = "1";
                go.transform.FindChild("Texts/Position").GetComponent<Text>().text = "?";

                if(idDictionary.Count % 2 == 0)
                {
                    go.transform.FindChild("Background").GetComponent<Image>().sprite = bgBlue;
                }
                
                contentHeight += go.transform.FindChild("Background").GetComponent<RectTransform>().sizeDelta.y;                //Again, update our content height with our clients button

                Button removeButton = go.transform.FindChild("RemoveButton").GetComponent<Button>();

                int id = i;
                removeButton.onClick.AddListener(() =>
                {
                    OnClickRemoveFriend(friendsList[id].FriendPlayFabId, friendsList[id].TitleDisplayName);
                });
            }
        }

        content.GetComponent<RectTransform>().sizeDelta = new Vector2(content.GetComponent<RectTransform>().sizeDelta.x, contentHeight); //Recalculate the content height
    }
    #endregion
    //==========================================================================

//==========================================================================
    #region ARTIFACT METHODS
    private void SetArtifactLevel()
    {
        FriendsArtifact.Level = friendsCounter;

        SetArtifactTexts();
        GameController.UpdateCrewValues();
        GameController.UpdateDPS();
    }
    
    private void SetArtifactTexts()
    {
        aName.text = LM.GetText(GlobalConstants.T_FRIENDS_ARTIFACT, 0);
        string aLevelText = LM.GetText(GlobalConstants.T_FRIENDS_ARTIFACT, 1) + ": " + FriendsArtifact.Level;
        string aValue1Text = "+" + FriendsArtifact.GetGemsRange((int)FriendsArtifact.Level) + " " + LM.GetText(GlobalConstants.T_FRIENDS_ARTIFACT, 2);
        string aValue2Text = "+" + (int)((FriendsArtifact.ExtraDps - 1f) * 100) + "% " + LM.GetText(GlobalConstants.T_FRIENDS_ARTIFACT, 3);
        string aValue3Text = "+" + (int)((FriendsArtifact.ExtraGold - 1f) * 100) + "% " + LM.GetText(GlobalConstants.T_FRIENDS_ARTIFACT, 4);
        string aUpgradeText =
            LM.GetText(GlobalConstants.T_FRIENDS_ARTIFACT, 5) + " +" +
            FriendsArtifact.GetGemsRange((int)FriendsArtifact.Level + 1) + " " +
            LM.GetText(GlobalConstants.T_FRIENDS_ARTIFACT, 6) + " +" +
            ((FriendsArtifact.NextDps() - 1) * 100).ToString("F0") + "% " +
            LM.GetText(GlobalConstants.T_FRIENDS_ARTIFACT, 3) + " +" +
            ((FriendsArtifact.NextGold() - 1) * 100).ToString("F0") + "% " +
            LM.GetText(GlobalConstants.T_FRIENDS_ARTIFACT, 4);
        
        aLevel.DOText(aLevelText, 1, true, ScrambleMode.All);
        aValue1.DOText(aValue1Text, 1, true, ScrambleMode.All);
        aValue2.DOText(aValue2Text, 1, true, ScrambleMode.All);
        aValue3.DOText(aValue3Text, 1, true, ScrambleMode.All);
        aUpgrade.DOText(aUpgradeText, 1, true, ScrambleMode.All);
    }

    private void ShowArtifactInfo()
    {
        infoPopup.StartCoroutine(infoPopup.ShowPopup(true, LM.GetText(GlobalConstants.T_SOCIAL_SCREEN, 9)));
    }
    #endregion
    //==========================================================================
}
