/*
 * Turns one piece of a boss's armor into an invisible clickable target with its own health bar.
 * SetUp must run once, after Boss, Bone, ArmorAttachment and ArmorButton are assigned. It sizes
 * the button to the attachment, attaches a hidden slider, and instantiates the break effect ahead
 * of time. Update keeps the button over the bone each frame. Clicks reach DamagePart, which deals
 * damage only while the boss is IDLE. At zero hitpoints DestroyArmorPart plays the break effect,
 * disables the button and counts the piece off the boss, which becomes active when no parts
 * remain.
 */
using Spine;
using UnityEngine;
using UnityEngine.UI;

public class ArmorPiece : MonoBehaviour
{
    private double hitpoints;
    private double maxHitpoints;
    private int pieceID;
    private Bone armorBone;
    private RegionAttachment armorAttachment;
    private Button armorButton;
    private Boss boss;
    private Slider hpSlider;
    private Image shieldImage;
    private Image sliderBGImage;
    private GameObject breakableObject;
    private S_Controller s_controller;

    #region Getters and Setters
    public double Hitpoints
    {
        get { return hitpoints; }
        set { hitpoints = value; }
    }
    public double MaxHitpoints
    {
        get { return maxHitpoints; }
        set { maxHitpoints = value; }
    }
    public Boss Boss
    {
        get { return boss; }
        set { boss = value; }
    }
    public Bone Bone
    {
        get { return armorBone; }
        set { armorBone = value; }
    }
    public RegionAttachment ArmorAttachment
    {
        get { return armorAttachment; }
        set { armorAttachment = value; }
    }
    public Button ArmorButton
    {
        get { return armorButton; }
        set { armorButton = value; }
    }
    #endregion

    void Update()
    {
        // Bone world coordinates are used as the local position inside the boss canvas, so the
        // button tracks the skeleton's animation.
        armorButton.transform.localPosition = new Vector3(Bone.worldX, Bone.worldY, 0);
    }

    public void SetUp(int identifier)
    {
        pieceID = identifier;

        s_controller = GameObject.Find("Game").GetComponent<S_Controller>();

        //Configuración del botón
        armorButton.transform.SetParent(Boss.BossCanvas.transform);
        armorButton.GetComponent<RectTransform>().sizeDelta = new Vector2(armorAttachment.width, armorAttachment.height);

        // PlayerCanAttack is read at click time, so the check is repeated on every tap rather than
        // fixed at setup.
        armorButton.onClick.AddListener(() =>
        {
            if (s_controller.PlayerCanAttack)
                DamagePart();
        });

        // Only the alpha is set to zero, so the button is invisible but still receives clicks
        // until DestroyArmorPart turns off its raycast target.
        Color tmp = armorButton.GetComponent<Image>().color;
        tmp.a = 0;
        armorButton.GetComponent<Image>().color = tmp;

        //Slider de vida
        GameObject hpSliderPrefab = Resources.Load("Prefabs/Shichibukai/ArmorPieceHPSlider") as GameObject;
        GameObject hpBar = Instantiate(hpSliderPrefab);
        // The bar is 60% of the attachment width and keeps the prefab's height. For example, a
        // 200-wide attachment gives a 120-wide bar.
        hpBar.GetComponent<RectTransform>().sizeDelta = new Vector2(armorAttachment.width * 0.6f, hpBar.GetComponent<RectTransform>().sizeDelta.y);
        hpBar.transform.SetParent(armorButton.gameObject.transform);
        // Half the button's height above its centre puts the bar at the button's top edge.
        hpBar.transform.localPosition = new Vector3(0, armorButton.GetComponent<RectTransform>().sizeDelta.y * 0.5f, 0);
        hpSlider = hpBar.GetComponent<Slider>();

        //Configuracion del slider
        Hitpoints = MaxHitpoints = s_controller.CalculateHitpoints();
        // The slider works in a normalized 0 to 1 range, while the real hitpoints stay in the
        // double fields and are converted in DamagePart.
        hpSlider.maxValue = 1;
        hpSlider.value = 1;

        //Imagen de defensa
        shieldImage = hpBar.transform.FindChild("ShieldImage").GetComponent<Image>();
        sliderBGImage = hpBar.transform.FindChild("SliderBG").GetComponent<Image>();
        Vector2 barSize = hpBar.GetComponent<RectTransform>().sizeDelta;
        // The shield icon sits left of the bar's left edge by 0.7 of its own width, level with the
        // slider background.
        shieldImage.transform.localPosition = new Vector3(sliderBGImage.transform.localPosition.x - (barSize.x / 2) - shieldImage.GetComponent<RectTransform>().sizeDelta.x * 0.7f, sliderBGImage.transform.localPosition.y, 0);

        //Desaparece el HP Bar
        hpBar.transform.FindChild("Background").GetComponent<Image>().CrossFadeAlpha(0, 0, true);
        hpBar.transform.FindChild("Fill Area/Fill").GetComponent<Image>().CrossFadeAlpha(0, 0, true);
        shieldImage.CrossFadeAlpha(0, 0, true);
        sliderBGImage.CrossFadeAlpha(0, 0, true);

        //Instancia del objeto que queda cuando se rompe
        GameObject pieceBreak = Resources.Load("Prefabs/Shichibukai/Boss " + Boss.BossID + "/boss_" + Boss.BossID + "_armor" + pieceID + "_break") as GameObject;
        breakableObject = Instantiate(pieceBreak);
        breakableObject.transform.SetParent(Boss.BossCanvas.transform);
        // The effect waits at x = -3000 until DestroyArmorPart moves it onto the bone.
        breakableObject.transform.localPosition = new Vector3(-3000, 0, 0);
    }

    /// <summary>
    /// Fades the four bar images to alpha 1 when flag is true and 0 when false, over 0.5 s. The
    /// button itself is untouched.
    /// </summary>
    public void ShowPiece(bool flag)
    {
        //Aparece el HP Bar
        hpSlider.transform.FindChild("Background").GetComponent<Image>().CrossFadeAlpha(flag ? 1 : 0, 0.5f, true);
        hpSlider.transform.FindChild("Fill Area/Fill").GetComponent<Image>().CrossFadeAlpha(flag ? 1 : 0, 0.5f, true);
        shieldImage.CrossFadeAlpha(flag ? 1 : 0, 0.5f, true);
        sliderBGImage.CrossFadeAlpha(flag ? 1 : 0, 0.5f, true);
    }

    void DamagePart()
    {
        double damage = s_controller.TapDamage;

        //Si el boss no está bloqueando
        if (boss.State == Boss.States.IDLE)
        {
            Hitpoints -= damage;
            // For example, 100 max hitpoints after two 25-damage taps leaves 50, giving a slider
            // value of 0.5.
            hpSlider.value = (float)(Hitpoints / MaxHitpoints);
            Vector3 pos = transform.InverseTransformDirection(armorBone.worldX, armorBone.worldY, 0);
            boss.TextManager.InstantiateText(damage, pos, TextsManager.TYPE.NORMAL_HIT);
            boss.AnimateArmor(pieceID);

            //Desaparecer pieza
            if (Hitpoints <= 0)
            {
                ShowPiece(false);
                DestroyArmorPart();
            }
        }
    }

    void DestroyArmorPart()
    {
        breakableObject.transform.localPosition = new Vector3(Bone.worldX, Bone.worldY, 0);
        breakableObject.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Explode", false);
        Boss.SmokeGO.transform.localPosition = new Vector3(Bone.worldX, Bone.worldY, 0);
        Boss.PlaySmoke();
        armorButton.interactable = false;
        // Removing listeners and, below, the raycast target stops further taps from reaching
        // DamagePart a second time.
        armorButton.onClick.RemoveAllListeners();

        boss.RemoveArmorAttachment(boss.BossID, pieceID);
        armorButton.gameObject.GetComponent<UnityEngine.UI.Image>().raycastTarget = false;
        boss.RemainingParts--;
        // Equality means the boss is activated on the one decrement that reaches zero.
        if (boss.RemainingParts == 0)
            boss.MakeBossActive(true);
    }
}
