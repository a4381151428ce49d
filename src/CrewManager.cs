/*
 * Runs the crew panel: it forwards batch purchase sizes to every crew member and to the captain,
 * fills and shows the crew info overlay, and reveals crew members as they become affordable. The
 * overlay is shown and hidden by moving its canvas, not by deactivating it.
 * SetBuyableCrewMembersVisible reveals the member after each affordable one and shows the new-crew
 * button when a higher index appears. prevLastVisibleCrew records the highest index announced, and
 * Reset clears it so the button can appear again.
 */
using UnityEngine;
using UnityEngine.UI;

public class CrewManager : MonoBehaviour, IReseteable {

    /// <summary>
    /// With 25 members, index 24 is the last one, and revealing it never brings up the new-crew
    /// button.
    /// </summary>
    public static int MAX_CREW_MEMBERS = 25;

    public GameObject canvas;
    public GameObject[] crewMembers;
    public GameObject[] skills;
    public Sprite[] skillImages;
    public Text[] skillNames;
    public Text[] skillDescriptions;
    public Text crewName;
    public Text crewDescription;
    public Image portraitImage;
    public Text crewLevel;

    private AssetLoader al;
    public Button closeInfoButton;

    public Captain captain;

    public Button buyGroupButton;
    public Button buyGroupButtonCaptain;

    public Button newCrewMemberButton;

    /// <summary>
    /// lastVisibleCrew is the index most recently revealed by SetBuyableCrewMembersVisible.
    /// </summary>
    private int lastVisibleCrew;

    /// <summary>
    /// The ordinal values 0–7 are used as indices into the skill text table for skill names.
    /// Description texts start at index 7, and the EVO name is at 15.
    /// </summary>
    private enum SkillType
    {
        DPS,
        GDPS,
        GTAP,
        DPSTOTAP,
        GOLD,
        CHC,
        CHD,
        EVO
    }

    private int buyCount = 1;
    private int buyCountCaptain = 1;
    /// <summary>
    /// -1 means no member has been announced yet, so the first reveal after loading can show the
    /// button.
    /// </summary>
    private int prevLastVisibleCrew = -1;

    void Awake () {
        al = GameObject.Find("AssetLoader").GetComponent<AssetLoader>();

        newCrewMemberButton.gameObject.SetActive(false);

        closeInfoButton.onClick.AddListener(() =>
        {
            CloseInfo();
        });
        DataManager.ReseteableObjects.Add(this);
    }

    /// <summary>
    /// Every member receives the same batch size. The captain's size is kept separately in
    /// buyCountCaptain.
    /// </summary>
    public void ShowEstimatedValues()
	{
        for (int i = 0; i < crewMembers.Length; i++)
        {
            crewMembers[i].GetComponent<Tripulation>().SetBuyCount(buyCount);
        }
    }

    public void ShowEstimatedValuesCaptain()
    {
        captain.SetBuyCount(buyCountCaptain);
    }

    public void SetBuyCount(int _buyCount)
    {
        buyCount = _buyCount;
        ShowEstimatedValues();
    }

    public void SetBuyCountCaptain(int _buyCountCaptain)
    {
        buyCountCaptain = _buyCountCaptain;
        ShowEstimatedValuesCaptain();
    }

    public int GetBuyCount()
    {
        return buyCount;
    }

    public Vector3 GetCrewMemberPosition(int index)
    {
        return crewMembers[index].transform.position;
    }

    public void SetUpCrewInfo(int _index)
    {
        // Moving the canvas to the origin shows the overlay; CloseInfo moves it back up to y =
        // 1400.
        canvas.transform.localPosition = new Vector3(0, 0, -10);

        portraitImage.sprite = al.GetPortrait(_index);
        
        // First, every slot is reset to an empty dark socket with its level requirement label
        // visible.
        for (int i = 0; i < skills.Length; i++)
        {
            skills[i].GetComponent<Image>().sprite = al.GetSkillSprite(CrewSkills.SkillType.SOCKET);
            skills[i].GetComponent<Image>().color = new Color32(24, 13, 1, 255);
            skills[i].transform.FindChild("t_level_requirement").gameObject.SetActive(true);
        }

        int skillsBought = crewMembers[_index].GetComponent<Tripulation>().GetSkillsBought();
        CrewSkills[] crewSkills = crewMembers[_index].GetComponent<Tripulation>().GetCrewSkills();

        // Then the first skillsBought slots get their real sprite, white tint and hidden
        // requirement. This expects skillsBought to be no more than skills.Length.
        for (int i = 0; i < skillsBought; i++)
        {
            skills[i].GetComponent<Image>().sprite = al.GetSkillSprite(crewSkills[i].GetSkillType());
            skills[i].GetComponent<Image>().color = Color.white;
            skills[i].transform.FindChild("t_level_requirement").gameObject.SetActive(false);
        }

        crewName.text = LM.GetText(Global.GlobalConstants.T_CREWMEMBER_NAMES, _index);

        string auxCrewMemberDescription = LM.GetText(Global.GlobalConstants.T_CREWMEMBER_DESCRIPTIONS, _index);
        // Turns a literal backslash-n in the localized text into a real line break.
        auxCrewMemberDescription = auxCrewMemberDescription.Replace("\\n", "\n");


        crewDescription.text = auxCrewMemberDescription;
        crewLevel.text = crewMembers[_index].GetComponent<Tripulation>().GetLevel().ToString();

        CrewSkills[] tripSkills = crewMembers[_index].GetComponent<Tripulation>().GetCrewSkills();

        // Reads tripSkills up to skillNames.Length, so each crew member needs at least that many
        // skills.
        for (int i = 0; i < skillNames.Length; i++)
        {
            if (tripSkills[i].GetSkillType() == CrewSkills.SkillType.DPS)
            {
                skillNames[i].text = LM.GetText(Global.GlobalConstants.T_SKILLS_TEXTS, (int)SkillType.DPS);
                // Fractions are shown as percentages, e.g. a GetDps of 0.5 displays as 50%.
                skillDescriptions[i].text = LM.GetText(Global.GlobalConstants.T_SKILLS_TEXTS, 7) + " <color=#FFD6AEFF> " + tripSkills[i].GetDps() * 100 + "%</color>";
            }
            else if (tripSkills[i].GetSkillType() == CrewSkills.SkillType.GDPS)
            {
                skillNames[i].text = LM.GetText(Global.GlobalConstants.T_SKILLS_TEXTS, (int)SkillType.GDPS);
                skillDescriptions[i].text = LM.GetText(Global.GlobalConstants.T_SKILLS_TEXTS, 8) + " <color=#FFD6AEFF> " + tripSkills[i].GetGlobalDps() * 100 + "%</color>";

            }
            else if (tripSkills[i].GetSkillType() == CrewSkills.SkillType.GTAP)
            {
                skillNames[i].text = LM.GetText(Global.GlobalConstants.T_SKILLS_TEXTS, (int)SkillType.GTAP);
                skillDescriptions[i].text = LM.GetText(Global.GlobalConstants.T_SKILLS_TEXTS, 9) + " <color=#FFD6AEFF> " + tripSkills[i].GetGlobalTap() * 100 + "%</color>";

            }
            else if (tripSkills[i].GetSkillType() == CrewSkills.SkillType.DPSTOTAP)
            {
                skillNames[i].text = LM.GetText(Global.GlobalConstants.T_SKILLS_TEXTS, (int)SkillType.DPSTOTAP);
                // The conversion value is multiplied by 10, not 100, and the percentage comes
                // before the text.
                skillDescriptions[i].text = "<color=#FFD6AEFF> " + tripSkills[i].GetDpsConverted() * 10 + "%</color> " + LM.GetText(Global.GlobalConstants.T_SKILLS_TEXTS, 10);
            }
            else if (tripSkills[i].GetSkillType() == CrewSkills.SkillType.GOLD)
            {
                skillNames[i].text = LM.GetText(Global.GlobalConstants.T_SKILLS_TEXTS, (int)SkillType.GOLD);
                skillDescriptions[i].text = LM.GetText(Global.GlobalConstants.T_SKILLS_TEXTS, 11) + " <color=#FFD6AEFF> " + tripSkills[i].GetGold() * 100 + "%</color>";
            }
            else if (tripSkills[i].GetSkillType() == CrewSkills.SkillType.CHC)
            {
                skillNames[i].text = LM.GetText(Global.GlobalConstants.T_SKILLS_TEXTS, (int)SkillType.CHC);
                // Critical chance is shown as is, without scaling.
                skillDescriptions[i].text = LM.GetText(Global.GlobalConstants.T_SKILLS_TEXTS, 12) + " <color=#FFD6AEFF> " + tripSkills[i].GetCriticalChance() + "%</color>";

            }
            else if (tripSkills[i].GetSkillType() == CrewSkills.SkillType.CHD)
            {
                skillNames[i].text = LM.GetText(Global.GlobalConstants.T_SKILLS_TEXTS, (int)SkillType.CHD);
                skillDescriptions[i].text = LM.GetText(Global.GlobalConstants.T_SKILLS_TEXTS, 13) + " <color=#FFD6AEFF> " + tripSkills[i].GetCriticalDamage() * 100 + "%</color>";

            }
            else if (tripSkills[i].GetSkillType() == CrewSkills.SkillType.EVO)
            {
                // EVO takes both its name and its description from fixed indices rather than from
                // the enum.
                skillNames[i].text = LM.GetText(Global.GlobalConstants.T_SKILLS_TEXTS, 15);
                skillDescriptions[i].text = LM.GetText(Global.GlobalConstants.T_SKILLS_TEXTS, 14);
            }
            
        }
    }

    void CloseInfo()
    {
        canvas.transform.localPosition = new Vector3(0, 1400, -10);
    }

    public void MakeCrewMemberVisible(int _index)
    {
        if (crewMembers[_index].activeSelf == false)
        {
            crewMembers[_index].SetActive(true);
        }
    }

    /// <summary>
    /// For each member whose current cost money can cover, it activates that member and the next
    /// one. Affordable members therefore bring the following member into view.
    /// </summary>
    public void SetBuyableCrewMembersVisible()
    {
        int totalCrewMembers = crewMembers.Length;
        for (int i = 0; i < totalCrewMembers; i++)
        {
            if (crewMembers[i].GetComponent<Tripulation>().GetCurrentCostValue() <= GameController.money)
            {
                if (!crewMembers[i].activeSelf)
                {
                    crewMembers[i].SetActive(true);
                }

                // Only a newly activated member updates lastVisibleCrew. Example: member 3 is
                // affordable and member 4 is inactive, so member 4 appears and lastVisibleCrew
                // becomes 4.
                if ((i < totalCrewMembers - 1) && (!crewMembers[i + 1].activeSelf))
                {
                    crewMembers[i + 1].SetActive(true);
                    newCrewMemberButton.enabled = true;
                    lastVisibleCrew = i + 1;
                    // The button appears only for an index higher than any announced before, never
                    // for the final member, and only after DataManager has loaded, so restoring
                    // saved progress does not trigger it.
                    if (prevLastVisibleCrew < lastVisibleCrew && lastVisibleCrew != MAX_CREW_MEMBERS - 1 && DataManager.hasLoaded)
                    {
                        prevLastVisibleCrew = lastVisibleCrew;
                        EnableNewCrewButton(true);
                    }
                }

            }
        }
    }

    public bool IsCrewMemberVisible(int _index)
    {
        return crewMembers[_index].activeSelf;
    }

    public int GetLastVisibleCrew()
    {
        return lastVisibleCrew;
    }

    #region Suscriber

    /// <summary>
    /// SetActive is called only when the state actually changes.
    /// </summary>
    public void EnableNewCrewButton(bool flag)
    {
        if (flag)
        {
            if (!newCrewMemberButton.gameObject.activeSelf)
            {
                newCrewMemberButton.gameObject.SetActive(true);
            }
        }
        else
        {
            if (newCrewMemberButton.gameObject.activeSelf)
            {
                newCrewMemberButton.gameObject.SetActive(false);
            }
        }

    }

    #endregion

    public void Reset()
    {
        // Clearing the high-water mark lets reveals after a reset show the new-crew button again.
        prevLastVisibleCrew = -1;
    }
}
