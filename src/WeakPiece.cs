/*
 * Turns one bone of a Spine boss skeleton into an invisible, clickable weak spot. Boss, PieceBone,
 * PieceButton and PieceAttachment must be set before SetUp and before the first Update. Update
 * moves the button to the bone's world position each frame. SetUp parents the button to the boss
 * canvas, sizes it and makes it transparent, then leaves it disabled until MakePartActive(true).
 */
using UnityEngine;
using Spine.Unity;
using Spine;
using UnityEngine.UI;

public class WeakPiece : MonoBehaviour
{
    private Bone pieceBone;
    private RegionAttachment pieceAttachment;
    private Button pieceButton;
    private Image imgButton;
    private Boss boss;

    private S_Controller s_controller;

    public Boss Boss
    {
        get{ return boss; }
        set{ boss = value; }
    }

    public Bone PieceBone
    {
        get { return pieceBone; }
        set { pieceBone = value; }
    }

    public Button PieceButton
    {
        get { return pieceButton; }
        set { pieceButton = value; }
    }

    public RegionAttachment PieceAttachment
    {
        get { return pieceAttachment; }
        set { pieceAttachment = value; }
    }

    void Update()
    {
        pieceButton.transform.localPosition = new Vector3(PieceBone.worldX, PieceBone.worldY, 0);
    }

    public void SetUp()
    {

        s_controller = GameObject.Find("Game").GetComponent<S_Controller>();

        pieceButton.transform.SetParent(Boss.BossCanvas.transform);
        // The button is 1.4 times the attachment: a 100 by 50 attachment gives a 140 by 70 hit
        // area.
        pieceButton.GetComponent<RectTransform>().sizeDelta = new Vector2(pieceAttachment.width*1.4f, pieceAttachment.height*1.4f);

        pieceButton.onClick.AddListener(delegate
        {

            // Clicks are ignored while the controller disallows attacks, even when the part is
            // active.
            if (s_controller.PlayerCanAttack) {
            DamageWeakPart ();

            }
        }
        );

        imgButton = pieceButton.GetComponent<Image>();

        Color _color = imgButton.color;
        // Alpha 0 hides the image, but it can still take clicks while raycastTarget is on.
        _color.a = 0;
        imgButton.color = _color;

        MakePartActive(false);
    }

    void DamageWeakPart()
    {
     
        Boss.DamageBoss(true);
    }

    public void MakePartActive(bool flag)
    {
        // Both switches move together: raycastTarget lets the image receive clicks, and
        // interactable lets the button act on them.
        imgButton.raycastTarget = flag;
        pieceButton.interactable = flag;
    }




}
