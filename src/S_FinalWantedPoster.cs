/*
 * Builds and shows the wanted poster for the current boss. SetupPoster takes the controller from
 * the "Game" object and picks the sprite stored under "poster_" plus BossID. It then fills the
 * poster's child texts from LM using that same id, and the reward from the global boss event
 * points. ShowPoster must run after SetupPoster, because the cross animation it schedules uses the
 * skeleton found there. It slides the poster to local Y 420 over one second, then plays "Tachar"
 * once; OnDestroy cancels that pending call.
 */
using PlayFab.ClientModels;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine;

public class S_FinalWantedPoster : MonoBehaviour
{
    private int id;

    private Image posterImage;

    private Text textDeadOrAlive;
    private Text textName;
    private Text textSurname;
    private Text textReward;
    private Text textLevel;

    private S_Controller s_controller;

    private SkeletonAnimation skelAnim;

    private int unlockableLevel;

    public void SetupPoster()
    {
        s_controller = GameObject.Find("Game").GetComponent<S_Controller>();

        skelAnim = transform.FindChild("Cross").GetComponent<SkeletonAnimation>();

        posterImage = transform.GetChild(0).GetComponent<Image>();
        posterImage.sprite = s_controller.posterDictionary["poster_" + s_controller.BossID];

        // Child 1 holds the texts by position: indices 0 to 4 are dead-or-alive, name, surname,
        // reward and level, so reordering those children in the prefab swaps the texts.
        textDeadOrAlive = transform.GetChild(1).GetChild(0).GetComponent<Text>();
        textName = transform.GetChild(1).GetChild(1).GetComponent<Text>();
        textSurname = transform.GetChild(1).GetChild(2).GetComponent<Text>();
        textReward = transform.GetChild(1).GetChild(3).GetComponent<Text>();
        textLevel = transform.GetChild(1).GetChild(4).GetComponent<Text>();

        textDeadOrAlive.text = LM.GetText(Global.GlobalConstants.T_TAVERN, 0);
        textName.text = LM.GetText(Global.GlobalConstants.T_SHICHIBUKAI_NAMES, s_controller.BossID);
        textSurname.text = LM.GetText(Global.GlobalConstants.T_SHICHIBUKAI_SURNAMES, s_controller.BossID);
        textReward.text = Global.GlobalVariables.bossEventPointsReward.ToString();
    }

    public void ShowPoster()
    {
        transform.DOLocalMoveY(420, 1f).SetEase(Ease.OutQuint);
        Invoke("AnimateDeadCross", 1f);
    }

    private void AnimateDeadCross()
    {
        skelAnim.state.SetAnimation(0, "Tachar", false);
    }

    public void OnDestroy()
    {
        CancelInvoke("AnimateDeadCross");
    }
}
