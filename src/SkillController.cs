/*
 * Runs one purchasable, timed skill, chosen by skillType. The player buys levels with in-game
 * money, activates the skill for a temporary bonus, and then waits out a cooldown that can be cut
 * short by paying PlayFab virtual currency. Start calls Init to find the UI and set base numbers,
 * then subscribes to money, store and reset events. ActivateSkill applies the bonus through
 * GameController or DamageSystem, and the StopInvoke coroutine reverts it and starts
 * DecreaseCooldown, which advances timePassed once a second until it reaches cooldown. level and
 * timePassed are persisted by SaveData and restored by LoadData, which also adds the time spent
 * away to an unfinished cooldown.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections.Generic;
using Spine.Unity;

using System;

using Global;
using PlayFab;
using PlayFab.ClientModels;

/// <summary>
/// One instance per skill, registered with DataManager both as a data object (LoadData/SaveData)
/// and as a reseteable object (Reset).
/// </summary>
public class SkillController : MonoBehaviour, IData, IReseteable{

    /// <summary>
    /// Selects every per-type branch below. Init maps AUTOTAP to UI index 0, DPS_INCREASE to 1,
    /// CRITICAL_CHANCE_INCREASE to 2, CRITICAL_DAMAGE_INCREASE to 3 and TAP_DAMAGE_INCREASE to 4,
    /// and SetBuyCooldownPrice uses the same mapping for store items.
    /// </summary>
    [Header("Type")]
    public SKILLTYPE skillType;
    [Header("SkeletonData")]
    public SkeletonAnimation slashAnimation;
    public SkeletonAnimation cptSkel;
    [Header("Others")]
    public GameObject skillButton;
    /// <summary>
    /// Offered only during cooldown, once the store price is known and a connection is reported.
    /// </summary>
    public Button buyCooldownButton;

    /// <summary>
    /// These four are found under this object by Init, while cooldownText, the two images and
    /// activationButton are found under the shared SkillCanvas.
    /// </summary>
    private Text costText;
    private Text upgradeText;
    private Text levelText;
    private Text statusText;
    private Text cooldownText;
    private Image fillImage;
    private Image bgImage;
    private Button activationButton;
    private Button buySkillButton;

    /// <summary>
    /// Price of the next level in game money. It starts at the per-type base in Init and is
    /// multiplied on each purchase, so AUTOTAP's 10000 becomes 2000000 after the first buy.
    /// </summary>
    private double cost = 0;

    /// <summary>
    /// level 0 means never bought, and Init sets maxLevel to 20 for every type; tps is the AUTOTAP
    /// taps per second.
    /// </summary>
    private int level = 0, maxLevel = 0, tps = 0;

    /// <summary>
    /// duration is the active time in seconds, and initialDuration is the base the Duration setters
    /// add to. timePassed counts elapsed cooldown seconds and is the value saved and restored. The
    /// two percentages feed UpdateCooldown.
    /// </summary>
    private float duration = 0.0f, initialDuration = 0.0f, timePassed = 0.0f, targetCooldownDecreasePercentage, allCooldownDecreasePercentage;
    /// <summary>
    /// Kept out of Unity serialization, so Inspector values never reach it; Init sets cooldown, and
    /// UpdateCooldown rescales it from initialCooldown.
    /// </summary>
    [NonSerialized]
    public float cooldown, initialCooldown;

    /// <summary>
    /// Current effect values for the owned level; only the one matching skillType is ever applied.
    /// </summary>
    private float tapDamage = 0, dpsMultiplier = 0, criticalDamage = 0, criticalChance = 0;
    /// <summary>
    /// Copies taken at activation so the end of the buff removes exactly the amount that was added,
    /// even if a Buy during the active window changes the live value.
    /// </summary>
    private float originalCriticalChance = 0, originalCriticalDamage = 0, originalMultiplier = 0, originalTapDamage = 0;

    /// <summary>
    /// isBought gates activation and isActive spans the buff. isOnCooldown holds from activation
    /// until DecreaseCooldown finishes, which blocks reactivation in between.
    /// </summary>
    private bool isBought = false, isOnCooldown = false, isActive = false;

    private DamageSystem damageSystem;

    /// <summary>
    /// Seconds shown in cooldownText, counted down once per second by the two timer methods.
    /// </summary>
    private float durationLeft, cooldownLeft;

    /// <summary>
    /// Sent as the item id of the analytics event when the cooldown is bought with virtual
    /// currency.
    /// </summary>
    private string skillName = string.Empty;

    /// <summary>
    /// A single instance reused by StopInvoke to wait one second before restoring the text colour.
    /// </summary>
    WaitForSeconds normalWait = new WaitForSeconds(1.0f);          // Para segundos "normales" en partida

    /// <summary>
    /// Starting value and per-level increment of each effect, where the digit is the UI index from
    /// Init. Level L gives initial + (L-1) * upgrade, so AUTOTAP at level 3 gives 5 + 1 + 1 = 7
    /// taps per second.
    /// </summary>
    private int initial_skill_0 = 5;
    private int upgrade_skill_0 = 1;

    private int initial_skill_1 = 50;
    private int upgrade_skill_1 = 25;

    private int initial_skill_2 = 20;
    private int upgrade_skill_2 = 2;

    private int initial_skill_3 = 5;
    private int upgrade_skill_3 = 2;

    private int initial_skill_4 = 50;
    private int upgrade_skill_4 = 25;

    // SKILL COOLDOWN ITEM
    private int buyCooldownPrice;
    /// <summary>
    /// Set by SetBuyCooldownPrice; until then StopInvoke and LoadData don't show the cooldown
    /// purchase button.
    /// </summary>
    private bool cooldownPriceIsSet;

    // ----- ENUMS -----

    public enum SKILLTYPE{
        AUTOTAP,
        CRITICAL_CHANCE_INCREASE,
        CRITICAL_DAMAGE_INCREASE,
        DPS_INCREASE,
        TAP_DAMAGE_INCREASE
    }

    // ----- EVENTS -----

    void Start()
    {
        // Registers for Reset, for the storefront's skill-reset event, and for catalog
        // construction so the cooldown price can be read once the catalog exists.
        DataManager.ReseteableObjects.Add(this);
        StorefrontData.OnResetSkills += ResetCooldown;
        StoreController.OnCatalogConstructed += SetBuyCooldownPrice;

        // The slash starts invisible through zero alpha; ActivateSkill raises it to 1.
        if (skillType == SKILLTYPE.AUTOTAP)
            slashAnimation.skeleton.A = 0;

        // Init has to run before UpdateTexts and the cooldownText lines below, because it finds
        // those UI components.
        Init();

        damageSystem = GameObject.Find("GameController").GetComponent<DamageSystem>();

        // This listener is added here rather than in Init, so Reset calling Init again doesn't
        // attach a second Buy.
        buySkillButton = gameObject.transform.FindChild("BuyButton").GetComponent<Button>();
        buySkillButton.onClick.AddListener(delegate () {
            Buy();
        });

        UpdateTexts();

        // Initial Setting for the skill cooldown
        cooldownText.text = Utils.FloatToTime(duration);
        cooldownText.color = Color.white;
        cooldownText.enabled = false;

        GameController.OnCheckMoneyAvailableEvent += CheckIfCostReached;
        // Stays disabled until GameController raises its money event and CheckIfCostReached finds
        // enough money.
        buySkillButton.interactable = false;

        buyCooldownButton.onClick.AddListener(delegate () {
            BuyResetCooldown();
        });

        DataManager.DataObjects.Add(this);
    }

    /// <summary>
    /// Finds this skill's UI and sets base cost, duration, effect and cooldown for its type, then
    /// clears level, timers and flags. Reset calls it again to bring the skill back to a
    /// never-bought state.
    /// </summary>
    private void Init()
    {
        costText = gameObject.transform.FindChild("BuyButton/coste").GetComponent<Text>();
        upgradeText = gameObject.transform.FindChild("BuyButton/upgrade_text").GetComponent<Text>();
        levelText = gameObject.transform.FindChild("level scroll/nivel").GetComponent<Text>();
        statusText = gameObject.transform.FindChild("status_text").GetComponent<Text>();

        switch (skillType)
        {
            case SKILLTYPE.AUTOTAP:
                cooldownText = GameObject.Find("SkillCanvas/SkillTimes/Skill0Time").GetComponent<Text>();
                // The images and the activation button are reached through the parent of
                // cooldownText's parent, so SkillTimes, SkillImages and SkillActivationButtons
                // have to stay siblings under SkillCanvas.
                fillImage = cooldownText.gameObject.transform.parent.parent.FindChild("SkillImages/Skill0Image").GetComponent<Image>();
                bgImage = cooldownText.gameObject.transform.parent.parent.FindChild("SkillImages/Skill0ImageBackground").GetComponent<Image>();
                activationButton = cooldownText.gameObject.transform.parent.parent.FindChild("SkillActivationButtons/Skill0Button").GetComponent<Button>();

                // AUTOTAP base: the first level costs 10000, the buff lasts 30 seconds and the
                // cooldown is 600 seconds.
                cost = 10000;
                duration = 30.0f;
                tps = initial_skill_0;
                cooldown = 600;

                skillName = "skill_autotap";
                break;
            case SKILLTYPE.DPS_INCREASE:
                cooldownText = GameObject.Find("SkillCanvas/SkillTimes/Skill1Time").GetComponent<Text>();
                fillImage = cooldownText.gameObject.transform.parent.parent.FindChild("SkillImages/Skill1Image").GetComponent<Image>();
                bgImage = cooldownText.gameObject.transform.parent.parent.FindChild("SkillImages/Skill1ImageBackground").GetComponent<Image>();
                activationButton = cooldownText.gameObject.transform.parent.parent.FindChild("SkillActivationButtons/Skill1Button").GetComponent<Button>();

                cost = 185000;
                duration = 30.0f;
                dpsMultiplier = initial_skill_1;
                cooldown = 900;

                skillName = "skill_dps_increase";
                break;
            case SKILLTYPE.CRITICAL_CHANCE_INCREASE:
                cooldownText = GameObject.Find("SkillCanvas/SkillTimes/Skill2Time").GetComponent<Text>();
                fillImage = cooldownText.gameObject.transform.parent.parent.FindChild("SkillImages/Skill2Image").GetComponent<Image>();
                bgImage = cooldownText.gameObject.transform.parent.parent.FindChild("SkillImages/Skill2ImageBackground").GetComponent<Image>();
                activationButton = cooldownText.gameObject.transform.parent.parent.FindChild("SkillActivationButtons/Skill2Button").GetComponent<Button>();

                cost = 110300000;
                duration = 30.0f;
                criticalChance = initial_skill_2;
                cooldown = 1800;

                skillName = "skill_critchance_increase";
                break;
            case SKILLTYPE.CRITICAL_DAMAGE_INCREASE:
                cooldownText = GameObject.Find("SkillCanvas/SkillTimes/Skill3Time").GetComponent<Text>();
                fillImage = cooldownText.gameObject.transform.parent.parent.FindChild("SkillImages/Skill3Image").GetComponent<Image>();
                bgImage = cooldownText.gameObject.transform.parent.parent.FindChild("SkillImages/Skill3ImageBackground").GetComponent<Image>();
                activationButton = cooldownText.gameObject.transform.parent.parent.FindChild("SkillActivationButtons/Skill3Button").GetComponent<Button>();

                cost = 15000000000;
                duration = 30.0f;
                criticalDamage = initial_skill_3;
                cooldown = 3600;

                skillName = "skill_critdamage_increase";
                break;
            case SKILLTYPE.TAP_DAMAGE_INCREASE:
                cooldownText = GameObject.Find("SkillCanvas/SkillTimes/Skill4Time").GetComponent<Text>();
                fillImage = cooldownText.gameObject.transform.parent.parent.FindChild("SkillImages/Skill4Image").GetComponent<Image>();
                bgImage = cooldownText.gameObject.transform.parent.parent.FindChild("SkillImages/Skill4ImageBackground").GetComponent<Image>();
                activationButton = cooldownText.gameObject.transform.parent.parent.FindChild("SkillActivationButtons/Skill4Button").GetComponent<Button>();

                cost = 109000000000000;
                duration = 30.0f;
                tapDamage = initial_skill_4;
                cooldown = 3600;

                skillName = "skill_tapdamage_increase";
                break;
        }

        // Listeners are cleared first because Init runs again on every Reset; otherwise each reset
        // would add one more ActivateSkill call per click.
        activationButton.onClick.RemoveAllListeners();
        activationButton.onClick.AddListener(delegate
        {
            ActivateSkill();
        });

        // CheckIfCostReached, Buy and UpdateTexts all compare level against this cap.
        maxLevel = 20;
        level = 0;
        timePassed = 0.0f;

        // Skill cooldown initialization
        isBought = false;
        isOnCooldown = false;
        isActive = false;

        // Base values are kept so the Duration setters and UpdateCooldown compute from them
        // instead of compounding on already modified values.
        initialDuration = duration;
        durationLeft = duration;

        initialCooldown = cooldown;
        cooldownLeft = cooldown;
    }

    /// <summary>
    /// Handler for GameController's money event. The buy button is usable only when the balance
    /// covers the next level and the cap isn't reached; Reset passes 0 to force it off.
    /// </summary>
    private void CheckIfCostReached(double money)
    {
        if (money >= cost && level != maxLevel)
        {
            buySkillButton.interactable = true;
        }
        else
        {
            buySkillButton.interactable = false;
        }
    }

    /// <summary>
    /// At level 0 the upgrade text previews the initial value and the status reads +0. After that
    /// it previews the per-level increment and shows the current effect, each type with its own
    /// localized suffix.
    /// </summary>
    private void UpdateTexts()
    {
        switch (skillType)
        {
            case SKILLTYPE.AUTOTAP:
                if (level == 0)
                {
                    upgradeText.text = "+" + initial_skill_0;
                    statusText.text = "+0 " + LM.GetText(Global.GlobalConstants.T_ACTIVE_SKILLS, 6);
                }
                else
                {
                    upgradeText.text = "+" + upgrade_skill_0;
                    statusText.text = "+" + tps + " " + LM.GetText(Global.GlobalConstants.T_ACTIVE_SKILLS, 6);
                }
                break;
            case SKILLTYPE.DPS_INCREASE:
                if (level == 0)
                {
                    upgradeText.text = "+" + initial_skill_1 + "%";
                    statusText.text = "+0% " + LM.GetText(Global.GlobalConstants.T_ACTIVE_SKILLS, 7);
                }
                else
                {
                    upgradeText.text = "+" + upgrade_skill_1 + "%";
                    statusText.text = "+" + dpsMultiplier + "% " + LM.GetText(Global.GlobalConstants.T_ACTIVE_SKILLS, 7);
                }
                break;
            case SKILLTYPE.CRITICAL_CHANCE_INCREASE:
                if (level == 0)
                {
                    upgradeText.text = "+" + initial_skill_2 + "%";
                    statusText.text = "+0% " + LM.GetText(Global.GlobalConstants.T_ACTIVE_SKILLS, 8);
                }
                else
                {
                    upgradeText.text = "+" + upgrade_skill_2 + "%";
                    statusText.text = "+" + criticalChance + "% " + LM.GetText(Global.GlobalConstants.T_ACTIVE_SKILLS, 8);
                }
                break;
            case SKILLTYPE.CRITICAL_DAMAGE_INCREASE:
                if (level == 0)
                {
                    // Critical damage is shown ten times larger, so an effect of 5 reads +50% and
                    // each upgrade of 2 reads +20%.
                    upgradeText.text = "+" + initial_skill_3*10 + "%";
                    statusText.text = "+0% " + LM.GetText(Global.GlobalConstants.T_ACTIVE_SKILLS, 9);
                }
                else
                {
                    upgradeText.text = "+" + upgrade_skill_3 * 10 + "%";
                    statusText.text = "+" + criticalDamage*10 + "% " + LM.GetText(Global.GlobalConstants.T_ACTIVE_SKILLS, 9);
                }
                break;
            case SKILLTYPE.TAP_DAMAGE_INCREASE:
                if (level == 0)
                {
                    upgradeText.text = "+" + initial_skill_4 + "%";
                    statusText.text = "+0% " + LM.GetText(Global.GlobalConstants.T_ACTIVE_SKILLS, 10);
                }
                else
                {
                    upgradeText.text = "+" + upgrade_skill_4 + "%";
                    statusText.text = "+" + tapDamage + "% " + LM.GetText(Global.GlobalConstants.T_ACTIVE_SKILLS, 10);
                }
                break;
        }

        // At the cap the cost label becomes a localized text and the upgrade preview is cleared,
        // since no further level can be bought.
        if (level == maxLevel)
        {
            costText.text = LM.GetText(Global.GlobalConstants.T_ACTIVE_SKILLS, 0);
            levelText.text = level.ToString();
            upgradeText.text = string.Empty;
        }
        else
        {
            costText.text = Utils.ParseNumber(cost);
            levelText.text = level.ToString();
        }
    }

    /// <summary>
    /// Spends money for one level. It reveals the UI on the first purchase, sets the effect for the
    /// new level and multiplies cost by a per-type factor. The guard repeats the money and cap
    /// test, so a click is refused even if the button was still enabled.
    /// </summary>
    private void Buy()
    {
        if (cost <= GameController.money && level < maxLevel)
        {
            // Activacion de objetos la primera vez que se compra
            if (!isBought)
            {
                isBought = true;
                costText.gameObject.SetActive(true);
                upgradeText.gameObject.SetActive(true);
                levelText.gameObject.SetActive(true);
                statusText.gameObject.SetActive(true);
                cooldownText.gameObject.SetActive(true);
                fillImage.gameObject.SetActive(true);
                bgImage.gameObject.SetActive(true);
                skillButton.SetActive(true);
                activationButton.gameObject.SetActive(true);
            }

            // Seteo de la barra de vida de cooldowns
            fillImage.fillAmount = 1;

            // Restado de dinero
            GameController.SubtractMoney(cost);

            // Cost factors are 200, 190, 180, 170 and 160 by type, and LoadData uses the same
            // factors to rebuild cost from a saved level.
            switch (skillType)
            {
                // AUTO TAP SKILL -----------------------------------------------------------------------------------------------
                case SKILLTYPE.AUTOTAP:
                    // The first purchase sets the initial value and each later one adds the
                    // increment, so after n purchases AUTOTAP has 5 + (n-1) taps per second.
                    if (level == 0)
                    {
                        tps = initial_skill_0;
                    }
                    else
                    {
                        tps = Mathf.RoundToInt(tps + upgrade_skill_0);
                    }

                    // Aumento de coste de la mejora
                    cost = cost * 200;
                    break;
                // DPS INCREASE SKILL -----------------------------------------------------------------------------------------------
                case SKILLTYPE.DPS_INCREASE:
                    if (level == 0)
                    {
                        dpsMultiplier = initial_skill_1; 
                    }
                    else
                    {
                        dpsMultiplier = Mathf.RoundToInt(dpsMultiplier + upgrade_skill_1);
                    }

                    // Aumento de coste de la mejora
                    cost = cost * 190;
                    break;
                // CRITICAL CHANCE INCREASE SKILL -----------------------------------------------------------------------------------------------
                case SKILLTYPE.CRITICAL_CHANCE_INCREASE:
                    if (level == 0)
                    {
                        criticalChance = initial_skill_2; 
                    }
                    else
                    {
                        criticalChance = Mathf.RoundToInt(criticalChance + upgrade_skill_2);
                    }

                    // Aumento de coste de la mejora
                    cost = cost * 180;
                    break;
                // CRITICAL DAMAGE INCREASE SKILL -----------------------------------------------------------------------------------------------
                case SKILLTYPE.CRITICAL_DAMAGE_INCREASE:
                    if (level == 0)
                    {
                        criticalDamage = initial_skill_3; 
                    }
                    else
                    {
                        criticalDamage = Mathf.Floor(criticalDamage + upgrade_skill_3);
                    }

                    // Aumento de coste de la mejora
                    cost = cost * 170;
                    break;
                // TAP DAMAGE INCREASE SKILL -----------------------------------------------------------------------------------------------
                case SKILLTYPE.TAP_DAMAGE_INCREASE:
                    if (level == 0)
                    {
                        tapDamage = initial_skill_4; 
                    }
                    else
                    {
                        tapDamage = Mathf.RoundToInt(tapDamage + upgrade_skill_4);
                    }

                    // Aumento de coste de la mejora
                    cost = cost * 160;
                    break;
            }

            // Aumento del nivel actual
            level++;

            // Actualizacion de textos
            UpdateTexts();

            // Checking stuff
            if (GameController.money < cost)
            {
                // Checked after the cost increase, so the button turns off as soon as the next
                // level is unaffordable, without waiting for the next money event.
                buySkillButton.interactable = false;
            }
        }
        else
        {
            buySkillButton.interactable = false;
        }
    }

    /// <summary>
    /// Starts the buff only when the skill is owned and neither active nor cooling down. Both flags
    /// are set together, so further clicks are refused until DecreaseCooldown clears isOnCooldown.
    /// </summary>
    public void ActivateSkill()
    {
        if (isBought && !isActive && !isOnCooldown)
        {
            // Seteo de la barra de vida de cooldowns
            fillImage.fillAmount = 0;
            // Timers restart from the current duration and cooldown, so changes from the Duration
            // setters or UpdateCooldown apply from the next activation on.
            durationLeft = duration;
            cooldownLeft = cooldown;

            // Cooldown initial setting
            cooldownText.enabled = true;
            cooldownText.color = Color.yellow;
            cooldownText.text = Utils.FloatToTime(durationLeft);

            // timePassed counts cooldown seconds, so it restarts at zero and stays there during
            // the buff, because only DecreaseCooldown advances it.
            timePassed = 0.0f;
            isOnCooldown = true;
            isActive = true;

            // Performing skill action
            switch (skillType)
            {
                case SKILLTYPE.AUTOTAP:
                    slashAnimation.skeleton.A = 1;
                    slashAnimation.state.SetAnimation(0, "Idle", true);
                    // DamageSystem calls AutoTap tps times a second (every 0.2 seconds at 5 taps
                    // per second) until StopInvoke or CancelSkills cancels it.
                    damageSystem.InvokeRepeating("AutoTap", 0.0f, (1.0f / tps));
                    break;
                case SKILLTYPE.CRITICAL_CHANCE_INCREASE:
                    // The applied amount is remembered so StopInvoke removes the same amount even
                    // if a purchase changes criticalChance while the buff runs.
                    originalCriticalChance = criticalChance;
                    GameController.IncreaseCriticalChance(criticalChance);
                    break;
                case SKILLTYPE.CRITICAL_DAMAGE_INCREASE:
                    originalCriticalDamage = criticalDamage;
                    GameController.IncreaseCriticalDamage(criticalDamage);
                    break;
                case SKILLTYPE.DPS_INCREASE:
                    isOnCooldown = true;
                    isActive = true;

                    originalMultiplier = dpsMultiplier;
                    // Passed as a factor: an effect of 50 gives 1.5, and StopInvoke sets it back
                    // to 1.
                    GameController.SetDamageSkillDPS(1f+dpsMultiplier/100f);
                    break;
                case SKILLTYPE.TAP_DAMAGE_INCREASE:
                    originalTapDamage = tapDamage;
                    // Passed as a fraction, so 50 becomes 0.5; StopInvoke subtracts the remembered
                    // value divided by 100.
                    GameController.IncreaseDamageSkillDPT(tapDamage/100f);
                    break;
            }

            // Counts durationLeft down once a second for the display, starting immediately;
            // StopInvoke, not this counter, ends the buff.
            InvokeRepeating("IncreaseActivationTime", 0.0f, 1.0f);
            StartCoroutine(StopInvoke());
        }
    }

    /// <summary>
    /// Waits out the active time and reverts the effect ActivateSkill applied. It then offers the
    /// paid cooldown reset and starts the cooldown ticks. Reset stops this coroutine with
    /// StopAllCoroutines before it can revert and calls CancelSkills instead.
    /// </summary>
    IEnumerator StopInvoke()
    {
        yield return new WaitForSeconds(duration - 1);          // Apaño (-1) para que no de tiempo a sumar el cooldown activo antes de poder comprar el boton, ya que el tiempo se suma cada segundo (pasan como 1,1 segundos aprox)

        switch (skillType)
        {
            case SKILLTYPE.AUTOTAP:
                damageSystem.CancelInvoke("AutoTap");
                break;
            case SKILLTYPE.CRITICAL_CHANCE_INCREASE:
                GameController.DecreaseCriticalChance(originalCriticalChance);
                break;
            case SKILLTYPE.CRITICAL_DAMAGE_INCREASE:
                GameController.DecreaseCriticalDamage(originalCriticalDamage);
                break;
            case SKILLTYPE.DPS_INCREASE:
                isActive = false;

                // No uso la funcion aqui porque ya le resetea el valor cuando cambia el dps
                GameController.SetDamageSkillDPS(1.0f);
                break;
            case SKILLTYPE.TAP_DAMAGE_INCREASE:
                GameController.DecreaseDamageSkillDPT(originalTapDamage/100);
                break;
        }

        Debug.Log("[SkillController] Skill finished");

        // Seteo de booleanos para re used de la skill
        isActive = false;

        // The reset offer appears only when the store price is known and the device reports a
        // connection; otherwise the button is hidden.
        if (cooldownPriceIsSet)
        {
            if (InternetChecker.IsConnected(true))
            {
                buyCooldownButton.gameObject.SetActive(true);
            }
            else
            {
                buyCooldownButton.gameObject.SetActive(false);
            }
        }

        // Called only after the duration is over
        InvokeRepeating("DecreaseCooldown", 1.0f, 1.0f);

        // One second later the countdown text turns from the yellow of the active phase to white
        // for the cooldown.
        yield return normalWait;
        cooldownText.color = Color.white;
    }

    /// <summary>
    /// Runs once a second after activation. It decrements durationLeft and shows it, and on the
    /// tick after it reaches 0 it hides the AUTOTAP slash and cancels itself, about 30 seconds in
    /// for a 30 second duration.
    /// </summary>
    public void IncreaseActivationTime()
    {
        if (durationLeft > 0)
        {
            durationLeft--;

            cooldownText.text = Utils.FloatToTime(durationLeft);
        }
        else
        {
            if (skillType == SKILLTYPE.AUTOTAP)
            {
                slashAnimation.skeleton.A = 0;
                slashAnimation.state.ClearTracks();
            }

            CancelInvoke("IncreaseActivationTime");
        }
    }

    /// <summary>
    /// Runs once a second during cooldown. The fill is set from timePassed before it increments, so
    /// it rises from 0 towards 1 (300 of 600 gives 0.5). When timePassed reaches cooldown, the
    /// skill becomes usable again and the paid reset button is hidden.
    /// </summary>
    private void DecreaseCooldown()
    {
        if (timePassed < cooldown)
        {
            fillImage.fillAmount = (timePassed / cooldown);

            timePassed++;
            cooldownLeft--;

            cooldownText.text = Utils.FloatToTime(cooldownLeft);
        }
        else
        {
            if (skillType == SKILLTYPE.AUTOTAP)
            {
                slashAnimation.skeleton.A = 0;
            }

            // Seteo del fill amount y de cooldown para el restart
            fillImage.fillAmount = 1;

            // Seteo del cooldown y del color del texto para el restart
            cooldownText.enabled = false;
            cooldownText.color = Color.white;

            // Seteo de booleanos para re used de la skill
            isOnCooldown = false;

            CancelInvoke("DecreaseCooldown");
            buyCooldownButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Rebuilds cooldown from the base as initial * (1 + (target + all) / 100), so 600 with 10 and
    /// 5 gives 690. cooldownLeft then counts from the elapsed timePassed plus one, as in LoadData:
    /// 690 - 100 + 1 = 591. Values below 1 become 0.
    /// </summary>
    private void UpdateCooldown()
    {
        cooldown = initialCooldown + (initialCooldown * (targetCooldownDecreasePercentage + allCooldownDecreasePercentage)/100);
        cooldownLeft = cooldown - timePassed + 1;

        // Overflow detection
        if (cooldownLeft < 1.0f)
            cooldownLeft = 0.0f;
    }

    public double GetCost()
    {
        return cost;
    }

    public int GetLevel()
    {
        return level;
    }

    // ----- RESET FUNCTIONS ------

    public void Reset()
    {
        // Timers and coroutines are stopped first, so no pending tick or StopInvoke runs against
        // the fresh values Init sets next.
        cooldownText.text = string.Empty;

        CancelInvoke();
        StopAllCoroutines();

        // Has to follow StopAllCoroutines, because the stopped StopInvoke will no longer undo
        // anything.
        CancelSkills();

        Init();
        UpdateTexts();

        fillImage.fillAmount = 0;

        isBought = false;

        cooldownText.gameObject.SetActive(false);
        fillImage.gameObject.SetActive(false);
        bgImage.gameObject.SetActive(false);
        skillButton.SetActive(false);

        // Passing 0 disables the buy button until the next money event reports enough.
        CheckIfCostReached(0);

        buyCooldownButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Ends the cooldown early by marking it fully elapsed; the running DecreaseCooldown sees this
    /// on its next tick and clears isOnCooldown. It is raised by the storefront reset event and
    /// after a paid reset succeeds.
    /// </summary>
    private void ResetCooldown()
    {
        timePassed = cooldown;

        buyCooldownButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Stops the AUTOTAP repeating call and sets the DPS multiplier back to 1; the other types have
    /// no action here. isActive is cleared for every type.
    /// </summary>
    void CancelSkills()
    {
        switch (skillType)
        {
            case SKILLTYPE.AUTOTAP:
                damageSystem.CancelInvoke("AutoTap");
                break;
            case SKILLTYPE.CRITICAL_CHANCE_INCREASE:
                break;
            case SKILLTYPE.CRITICAL_DAMAGE_INCREASE:
                break;
            case SKILLTYPE.DPS_INCREASE:
                isActive = false;
                GameController.SetDamageSkillDPS(1);
                break;
            case SKILLTYPE.TAP_DAMAGE_INCREASE:
                break;
        }

        isActive = false;

        cooldownText.color = Color.white;
    }

    #region Getters & Setters
    /// <summary>
    /// Each of the four percentage setters replaces one of the two percentages and at once
    /// recomputes cooldown and cooldownLeft through UpdateCooldown; the Local variants do the same.
    /// </summary>
    public float TargetCooldownDecreasePercentage
    {
        set
        {
            targetCooldownDecreasePercentage = value;
            UpdateCooldown();
        }
    }

    public float AllCooldownDecreasePercentage
    {
        set
        {
            allCooldownDecreasePercentage = value;
            UpdateCooldown();
        }
    }

    public float TargetCooldownDecreasePercentageLocal
    {
        set
        {
            targetCooldownDecreasePercentage = value;
            UpdateCooldown();
        }
    }

    public float AllCooldownDecreasePercentageLocal
    {
        set
        {
            allCooldownDecreasePercentage = value;
            UpdateCooldown();
        }
    }

    /// <summary>
    /// Both duration setters add a bonus to Init's base instead of accumulating, so setting 10
    /// twice still gives 40 for a 30 second skill. ActivateSkill reads the new value at the next
    /// activation.
    /// </summary>
    public float Duration
    {
        set
        {
            duration = initialDuration + value;
        }
    }

    public float DurationLocal
    {
        set
        {
            duration = initialDuration + value;
        }
    }

    /// <summary>
    /// Setting cooldown here bypasses UpdateCooldown, so the next percentage change recomputes it
    /// from initialCooldown and overwrites this value.
    /// </summary>
    public float Cooldown
    {
        get
        {
            return cooldown;
        }
        set
        {
            cooldown = value;
        }
    }

    public double Cost
    {
        get
        {
            return cost;
        }
        set
        {
            cost = value;
        }
    }

    /// <summary>
    /// Setting level changes neither cost nor the effect values; only Buy and LoadData derive
    /// those.
    /// </summary>
    public int Level
    {
        get
        {
            return level;
        }
        set
        {
            level = value;
        }
    }

    public int MaxLevel
    {
        get
        {
            return maxLevel;
        }
        set
        {
            maxLevel = value;
        }
    }

    public int Tps
    {
        get
        {
            return tps;
        }
        set
        {
            tps = value;
        }
    }

    public bool IsBought
    {
        get
        {
            return isBought;
        }
        set
        {
            isBought = value;
        }
    }

    public bool IsActive
    {
        get
        {
            return isActive;
        }
        set
        {
            isActive = value;
        }
    }

    public bool IsOnCooldown
    {
        get
        {
            return isOnCooldown;
        }
        set
        {
            isOnCooldown = value;
        }
    }
    #endregion

    #region Callbacks

    /// <summary>
    /// When the app pauses during a buff, timePassed is set to 1 and saved. A later LoadData then
    /// sees a nonzero value and treats the skill as cooling down, with the time away counted.
    /// </summary>
    private void OnApplicationPause(bool isPaused)
    {
        if (isPaused && isActive)
        {
            timePassed = 1.0f;
            SaveData();
        }
    }

    #endregion

    #region Buy cooldown PlayFab

    /// <summary>
    /// Runs when the store catalog is built. The index follows Init's type order and selects this
    /// skill's item price in the store's virtual currency, truncated to int.
    /// </summary>
    void SetBuyCooldownPrice()
    {
        int i = 0;
        switch (skillType)
        {
            case SKILLTYPE.AUTOTAP:
                i = 0;
                break;
            case SKILLTYPE.CRITICAL_CHANCE_INCREASE:
                i = 2;
                break;
            case SKILLTYPE.CRITICAL_DAMAGE_INCREASE:
                i = 3;
                break;
            case SKILLTYPE.DPS_INCREASE:
                i = 1;
                break;
            case SKILLTYPE.TAP_DAMAGE_INCREASE:
                i = 4;
                break;
        }

        buyCooldownPrice = (int)StoreController.skillsItems[i].VirtualCurrencyPrices[StoreController.VC];

        Text price = buyCooldownButton.transform.FindChild("PriceText").GetComponent<Text>();
        price.text = buyCooldownPrice.ToString();
        // From here on, StopInvoke and LoadData may show the cooldown purchase button.
        cooldownPriceIsSet = true;
    }

    /// <summary>
    /// Opens the confirmation screen and subscribes the purchase action to its confirm event;
    /// nothing is charged until the player confirms.
    /// </summary>
    void BuyResetCooldown()
    {
        BuyConfirmation.confirmBuy += BuyResetCooldownAction;
        BuyConfirmation.ShowScreen(true, 0);
    }

    /// <summary>
    /// Disables the button for the length of the request so repeat taps can't start a second
    /// purchase. Without a connection or a login it restores the button, shakes it and hides the
    /// loading display.
    /// </summary>
    void BuyResetCooldownAction(int id)
    {
        buyCooldownButton.interactable = false;

        if (InternetChecker.IsConnected(true) && PlayFabClientAPI.IsClientLoggedIn())
        {
            BuyConfirmation.ShowLoading(true);

            // The balance is fetched first so SubtractVC can compare it with the price before
            // asking PlayFab to subtract.
            PlayFabClientAPI.GetUserCombinedInfo(
                new GetUserCombinedInfoRequest{
                    GetVirtualCurrency = true
                }, SubtractVC, GetInfoFailed, null);
        }
        else
        {
            buyCooldownButton.interactable = true;

            // Button shake
            buyCooldownButton.transform.DOShakeScale(0.6f, 0.5f, 10, 90);

            BuyConfirmation.ShowLoading(false);
        }
    }

    /// <summary>
    /// The balance request failed: the button is restored and shaken, as in the offline case.
    /// </summary>
    void GetInfoFailed(PlayFabError error)
    {
        Debug.Log("[SkillController] GetUserCombinedInfo Error: " + error.ErrorMessage);

        buyCooldownButton.interactable = true;

        // Button shake
        buyCooldownButton.transform.DOShakeScale(0.6f, 0.5f, 10, 90);

        BuyConfirmation.ShowLoading(false);
    }

    /// <summary>
    /// Subtracts the price only if the fetched balance covers it. Otherwise it restores the button
    /// with a shake and leaves the cooldown running.
    /// </summary>
    void SubtractVC(GetUserCombinedInfoResult result)
    {
        if (result.VirtualCurrency[StoreController.VC] >= buyCooldownPrice)
        {
            SubtractUserVirtualCurrencyRequest request = new SubtractUserVirtualCurrencyRequest
            {
                Amount = buyCooldownPrice,
                VirtualCurrency = StoreController.VC
            };
            PlayFabClientAPI.SubtractUserVirtualCurrency(request, OnSubstractedVirtualCurrency, OnSubstractionFailed, null);
        }
        else
        {
            buyCooldownButton.interactable = true;

            // Button shake
            buyCooldownButton.transform.DOShakeScale(0.6f, 0.5f, 10, 90);

            BuyConfirmation.ShowLoading(false);
        }
    }

    /// <summary>
    /// Subtraction failed: the button is re-enabled without a shake, and the cooldown stays as it
    /// is.
    /// </summary>
    void OnSubstractionFailed(PlayFabError error)
    {
        Debug.Log("[SkillController] Error: " + error.ErrorMessage + " | " + error.ErrorDetails);
        buyCooldownButton.interactable = true;
        BuyConfirmation.ShowLoading(false);
    }

    /// <summary>
    /// After a successful charge it records a sink resource event with the balance change and
    /// skillName and notifies the back end. Only then does it end the cooldown through
    /// ResetCooldown.
    /// </summary>
    void OnSubstractedVirtualCurrency(ModifyUserVirtualCurrencyResult result)
    {
        GameAnalyticsSDK.GameAnalytics.NewResourceEvent(
           GameAnalyticsSDK.GAResourceFlowType.Sink,
           StoreController.VC,
           result.BalanceChange,
           "skill",
           skillName);

        BackEndManager.SendEventVirtualCurrencyModified();

        buyCooldownButton.interactable = true;

        BuyConfirmation.ShowLoading(false);

        ResetCooldown();
    }

    #endregion

    /// <summary>
    /// Restores level, cost, effect and elapsed cooldown, reading PlayerPrefs first and falling
    /// back to ObscuredPrefs when the plain key is missing. It then resumes an unfinished cooldown,
    /// counting the time since the last save. If neither store has the key, the fields keep Init's
    /// values.
    /// </summary>
    public void LoadData()
    {
        // Seteo de la barra de vida de cooldowns
        fillImage.fillAmount = 1;

        bool prefExists = false;
        // A second load (cloud data) finds cost and effects already raised to the level it read before
        int loadedLevel = level;

        switch (skillType)
        {
            case SKILLTYPE.AUTOTAP:

                prefExists = PlayerPrefs.HasKey(Global.GlobalConstants.SKILL_AUTO_TAP);

                if (prefExists || CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey(Global.GlobalConstants.SKILL_AUTO_TAP))
                {
                    // Plain PlayerPrefs win when the key exists there; SaveData writes only to
                    // those, so ObscuredPrefs is the fallback source.
                    level = prefExists ? PlayerPrefs.GetInt(Global.GlobalConstants.SKILL_AUTO_TAP) : CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt(Global.GlobalConstants.SKILL_AUTO_TAP);

                    // Any saved level above 0 shows the skill UI. Cost scales by the difference
                    // from loadedLevel: a first load of level 3 turns 10000 into 10000 * 200^3 =
                    // 8e10, a later load of level 5 multiplies that by 200^2, and a lower level
                    // gives a negative power and divides.
                    if (level > 0)
                    {
                        CheckIfBought();
                    }

                    // Cost logic
                    cost = cost * Math.Pow(200, level - loadedLevel);
                    
                    // TPS logic
                    if (level == 0)
                    {
                        tps = 10;
                    }
                    else
                    {
                        // Rebuilds the effect as Buy would have, from the initial value plus one
                        // increment per level after the first.
                        tps = initial_skill_0;
                        for (int i = 1; i < level; i++)
                        {
                            tps = Mathf.RoundToInt(tps + upgrade_skill_0);
                        }
                    }

                    // Elapsed cooldown seconds, read from the same store as the level.
                    timePassed = prefExists ? PlayerPrefs.GetFloat(Global.GlobalConstants.CD_SKILL_AUTO_TAP) : CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetFloat(Global.GlobalConstants.CD_SKILL_AUTO_TAP);
                }
                break;
            case SKILLTYPE.CRITICAL_CHANCE_INCREASE:

                prefExists = PlayerPrefs.HasKey(Global.GlobalConstants.SKILL_CRITICAL_CHANCE);

                if (prefExists || CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey(Global.GlobalConstants.SKILL_CRITICAL_CHANCE))
                {
                    level = prefExists ? PlayerPrefs.GetInt(Global.GlobalConstants.SKILL_CRITICAL_CHANCE) : CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt(Global.GlobalConstants.SKILL_CRITICAL_CHANCE);

                    if (level > 0)
                    {
                        CheckIfBought();
                    }

                    // Cost logic
                    cost = cost * Math.Pow(180, level - loadedLevel);
                    
                    // Critical chance logic
                    if (level == 0)
                    {
                        criticalChance = 20;
                    }
                    else
                    {
                        // Level L gives 20 + 2 * (L-1), so level 4 gives 26.
                        criticalChance = initial_skill_2;
                        for (int i = 1; i < level; i++)
                        {
                            criticalChance = Mathf.RoundToInt(criticalChance + upgrade_skill_2);
                        }
                    }

                    timePassed = prefExists ? PlayerPrefs.GetFloat(Global.GlobalConstants.CD_SKILL_CRITICAL_CHANCE) : CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetFloat(Global.GlobalConstants.CD_SKILL_CRITICAL_CHANCE);
                }
                break;
            case SKILLTYPE.CRITICAL_DAMAGE_INCREASE:

                prefExists = PlayerPrefs.HasKey(Global.GlobalConstants.SKILL_CRITICAL_DAMAGE);

                if (prefExists || CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey(Global.GlobalConstants.SKILL_CRITICAL_DAMAGE))
                {
                    level = prefExists ? PlayerPrefs.GetInt(Global.GlobalConstants.SKILL_CRITICAL_DAMAGE) : CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt(Global.GlobalConstants.SKILL_CRITICAL_DAMAGE);

                    if (level > 0)
                    {
                        CheckIfBought();
                    }

                    // Cost logic
                    cost = cost * Math.Pow(170, level - loadedLevel);
                    
                    // Critical damage logic
                    if (level == 0)
                    {
                        criticalDamage = 10;
                    }
                    else
                    {
                        // Level L gives 5 + 2 * (L-1), which UpdateTexts shows ten times larger.
                        criticalDamage = initial_skill_3;
                        for (int i = 1; i < level; i++)
                        {
                            criticalDamage = Mathf.RoundToInt(criticalDamage + upgrade_skill_3);
                        }
                    }

                    timePassed = prefExists ? PlayerPrefs.GetFloat(Global.GlobalConstants.CD_SKILL_CRITICAL_DAMAGE) : CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetFloat(Global.GlobalConstants.CD_SKILL_CRITICAL_DAMAGE);
                }
                break;
            case SKILLTYPE.DPS_INCREASE:

                prefExists = PlayerPrefs.HasKey(Global.GlobalConstants.SKILL_DPS_INCREASE);

                if (prefExists || CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey(Global.GlobalConstants.SKILL_DPS_INCREASE))
                {
                    level = prefExists ? PlayerPrefs.GetInt(Global.GlobalConstants.SKILL_DPS_INCREASE) : CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt(Global.GlobalConstants.SKILL_DPS_INCREASE);

                    if (level > 0)
                    {
                        CheckIfBought();
                    }

                    // Cost logic
                    cost = cost * Math.Pow(190, level - loadedLevel);

                    // DPS logic
                    if (level == 0)
                    {
                        dpsMultiplier = 100;
                    }
                    else
                    {
                        // Level L gives 50 + 25 * (L-1); level 3 gives 100, applied at activation
                        // as a 2.0 multiplier.
                        dpsMultiplier = initial_skill_1;
                        for (int i = 1; i < level; i++)
                        {

                            dpsMultiplier = Mathf.RoundToInt(dpsMultiplier + upgrade_skill_1);
                        }
                    }

                    timePassed = prefExists ? PlayerPrefs.GetFloat(Global.GlobalConstants.CD_SKILL_DPS_INCREASE) : CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetFloat(Global.GlobalConstants.CD_SKILL_DPS_INCREASE);
                }
                break;
            case SKILLTYPE.TAP_DAMAGE_INCREASE:

                prefExists = PlayerPrefs.HasKey(Global.GlobalConstants.SKILL_TAP_DAMAGE);

                if (prefExists || CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey(Global.GlobalConstants.SKILL_TAP_DAMAGE))
                {
                    level = prefExists ? PlayerPrefs.GetInt(Global.GlobalConstants.SKILL_TAP_DAMAGE) : CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt(Global.GlobalConstants.SKILL_TAP_DAMAGE);

                    if (level > 0)
                    {
                        CheckIfBought();
                    }

                    // Cost logic
                    cost = cost * Math.Pow(160, level - loadedLevel);

                    // Tap damage logic
                    if (level == 0)
                    {
                        tapDamage = 100;
                    }
                    else
                    {
                        // Level L gives 50 + 25 * (L-1), passed at activation as that number
                        // divided by 100.
                        tapDamage = initial_skill_4;
                        for (int i = 1; i < level; i++)
                        {
                            tapDamage = Mathf.RoundToInt(tapDamage + upgrade_skill_4);
                        }
                    }

                    timePassed = prefExists ? PlayerPrefs.GetFloat(Global.GlobalConstants.CD_SKILL_TAP_DAMAGE) : CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetFloat(Global.GlobalConstants.CD_SKILL_TAP_DAMAGE);
                }
                break;
        }

        UpdateTexts();

        // A nonzero saved timePassed means a cooldown was running or the app paused during a buff,
        // so the cooldown is resumed.
        if (timePassed != 0)
        {
            isOnCooldown = true;

            if (cooldownPriceIsSet)
            {
                if (InternetChecker.IsConnected(true))
                {
                    buyCooldownButton.gameObject.SetActive(true);
                }
                else
                {
                    buyCooldownButton.gameObject.SetActive(false);
                }
            }

            // Time away is measured from the saved timestamp, read from PlayerPrefs or else
            // ObscuredPrefs, like the skill keys.
            DateTime currentDate = GlobalMethods.GetCurrentTime();

            TimeSpan difference = PlayerPrefs.HasKey(GlobalConstants.LAST_SAVED_TIME) ? 
                 GlobalMethods.CalculateTimeDifference(currentDate, GlobalMethods.ConvertKeyToDateTime(PlayerPrefs.GetString(GlobalConstants.LAST_SAVED_TIME)))
                :
                 GlobalMethods.CalculateTimeDifference(currentDate, GlobalMethods.ConvertKeyToDateTime(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString(GlobalConstants.LAST_SAVED_TIME)));

            double totalSeconds = difference.TotalSeconds;

            // Time counted as away is capped at 30000 seconds.
            if (totalSeconds > 30000)
            {
                totalSeconds = 30000;
            }

            // Total time + time that has passed since the player closed the game
            timePassed = timePassed + (float)totalSeconds;

            // Clamped so the fill and the countdown never pass a full cooldown. For example, 100
            // saved plus 200 away with a 600 cooldown gives timePassed 300, cooldownLeft 301 and
            // fill 0.5.
            if (timePassed >= cooldown)
            {
                timePassed = cooldown;
            }

            cooldownLeft = cooldown - timePassed + 1;

            // Overflow detection
            if (cooldownLeft < 1.0f)
                cooldownLeft = 0.0f;

            cooldownText.enabled = true;
            cooldownText.text = Utils.FloatToTime(cooldownLeft);
            fillImage.fillAmount = timePassed / cooldown;

            // Starts ticking at once, unlike the one-second delay in StopInvoke; if timePassed
            // already equals cooldown, the first tick ends the cooldown.
            InvokeRepeating("DecreaseCooldown", 0, 1);
        }
    }

    /// <summary>
    /// Marks the skill owned and shows the same UI as Buy's first purchase, without charging money.
    /// </summary>
    void CheckIfBought()
    {
        isBought = true;
        costText.gameObject.SetActive(true);
        upgradeText.gameObject.SetActive(true);
        levelText.gameObject.SetActive(true);
        statusText.gameObject.SetActive(true);
        cooldownText.gameObject.SetActive(true);
        fillImage.gameObject.SetActive(true);
        bgImage.gameObject.SetActive(true);
        skillButton.SetActive(true);
        activationButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// Writes level and elapsed cooldown seconds to plain PlayerPrefs under this type's keys;
    /// LoadData rebuilds cost and effects from the level and resumes the cooldown from timePassed.
    /// </summary>
    public void SaveData()
    {
        switch (skillType)
        {
            case SKILLTYPE.AUTOTAP:
                PlayerPrefs.SetInt(Global.GlobalConstants.SKILL_AUTO_TAP, level);
                PlayerPrefs.SetFloat(Global.GlobalConstants.CD_SKILL_AUTO_TAP, timePassed);
                break;
            case SKILLTYPE.CRITICAL_CHANCE_INCREASE:
                PlayerPrefs.SetInt(Global.GlobalConstants.SKILL_CRITICAL_CHANCE, level);
                PlayerPrefs.SetFloat(Global.GlobalConstants.CD_SKILL_CRITICAL_CHANCE, timePassed);
                break;
            case SKILLTYPE.CRITICAL_DAMAGE_INCREASE:
                PlayerPrefs.SetInt(Global.GlobalConstants.SKILL_CRITICAL_DAMAGE, level);
                PlayerPrefs.SetFloat(Global.GlobalConstants.CD_SKILL_CRITICAL_DAMAGE, timePassed);
                break;
            case SKILLTYPE.DPS_INCREASE:
                PlayerPrefs.SetInt(Global.GlobalConstants.SKILL_DPS_INCREASE, level);
                PlayerPrefs.SetFloat(Global.GlobalConstants.CD_SKILL_DPS_INCREASE, timePassed);
                break;
            case SKILLTYPE.TAP_DAMAGE_INCREASE:
                PlayerPrefs.SetInt(Global.GlobalConstants.SKILL_TAP_DAMAGE, level);
                PlayerPrefs.SetFloat(Global.GlobalConstants.CD_SKILL_TAP_DAMAGE, timePassed);
                break;
        }
    }
}
