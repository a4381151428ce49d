/*
 * Shows a sale popup for one artifact, offering either half its price in fame directly or a
 * premium-currency route that requires an internet connection and a loaded store catalog. Init
 * must be called with the id, price and sprite before either button is used. Both routes disable
 * the buttons, play the same DOTween sequence, add fame, raise OnArtifactSold with the stored id
 * and destroy the popup. The premium route subscribes to BuyConfirmation events, then to
 * StoreController purchase events after confirmation, and unsubscribes from the store events on
 * success or failure.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;

public class SellArtifact : MonoBehaviour
{
    public Button sellNormalButton;
    public Button sellGemsButton;
    public Button closePopUpButton;
    public Text normalFameText;
    public Text gemsFameText;
    public Image artifactImage;
    public GameObject fameImage;
    public Image arrowImage;

    private long paidPrice;
    private int id;

    /// <summary>
    /// The catalog is checked only once, here, so the gems button stays disabled for this popup's
    /// lifetime if the catalog is not loaded at start.
    /// </summary>
    void Start()
    {
        sellNormalButton.onClick.AddListener(() => SellNormalFame());
        sellGemsButton.onClick.AddListener(() => SellGemsFame());
        closePopUpButton.onClick.AddListener(() => Destroy(this.gameObject));
        if (!StoreController.isCatalogLoaded)
        {
            sellGemsButton.interactable = false;
        }
    }

    public void Init(int artifactID, long artifactPrice, Sprite artifactSprite)
    {
        id = artifactID;
        paidPrice = artifactPrice;
        // Integer division on long rounds down, so a price of 25 shows 12 here while the gems text
        // shows 25.
        normalFameText.text = ((artifactPrice / 2).ToString());
        gemsFameText.text = ((artifactPrice).ToString());
        artifactImage.sprite = artifactSprite;
    }

    private void SellNormalFame()
    {
        // Disabling both buttons stops a second sale from starting while the animation runs.
        sellNormalButton.interactable = false;
        sellGemsButton.interactable = false;

        // The arrow fades over 0.1s, then the artifact and fame icon move to x 0 together over
        // 0.5s, the fame icon grows to 1.6 over 0.1s, and after a 1s delay child 1 shrinks over
        // 0.2s, about 1.9s in all.
        var seq = DOTween.Sequence();
        seq.Append(arrowImage.DOFade(0f, 0.1f));
        seq.Append(artifactImage.transform.DOLocalMoveX(0f, 0.5f).SetEase(Ease.InBack).OnComplete(delegate () { artifactImage.DOFade(0f, 0.1f); }));
        seq.Join(fameImage.transform.DOLocalMoveX(0f, 0.5f).SetEase(Ease.InBack));
        seq.Append(fameImage.transform.DOScale(1.6f, 0.1f));
        // Append returns the sequence, so OnComplete is attached to the whole sequence and runs
        // only after every step has finished; the shrink step relies on the popup having a child
        // at index 1.
        seq.Append(transform.GetChild(1).transform.DOScale(0f, 0.2f).SetDelay(1)).OnComplete(delegate () {

            GameController.AddObtainedFame(paidPrice / 2);
            // The static event is null when nothing is subscribed, so invoking it unchecked would
            // throw.
            if (OnArtifactSold != null)
            {
                OnArtifactSold(id);
            }
            Destroy(this.gameObject);
        });
    }

    private void SellGemsFame()
    {
        // On failure nothing is subscribed and the buttons keep their state; only the shake
        // signals the refusal.
        if (InternetChecker.IsConnected(true) && StoreController.isCatalogLoaded)
        {
            sellNormalButton.interactable = false;
            sellGemsButton.interactable = false;

            // Removing before adding keeps exactly one subscription even if the button is pressed
            // again after a cancel.
            BuyConfirmation.confirmBuy -= StartPurchase;
            BuyConfirmation.confirmBuy += StartPurchase;
            BuyConfirmation.cancelBuyEvent -= OnSellArtifactFailed;
            BuyConfirmation.cancelBuyEvent += OnSellArtifactFailed;

            BuyConfirmation.ShowScreen(true, 0);
        }
        else
        {
            Debug.Log("[SellArtifact] No internet or catalog not loaded");
            sellGemsButton.transform.DOShakePosition(0.5f, 2);
        }
    }

    private void StartPurchase(int i)
    {
        // The connection is checked again because time passes while the confirmation screen is
        // open.
        if (InternetChecker.IsConnected(true) && StoreController.sellArtifactItem != null)
        {
            StoreController.OnSuccessfulVirtualPurchase -= OnSellArtifactSuccessful;
            StoreController.OnSuccessfulVirtualPurchase += OnSellArtifactSuccessful;
            StoreController.OnFailedVirtualPurchase -= OnSellArtifactFailed;
            StoreController.OnFailedVirtualPurchase += OnSellArtifactFailed;

            StoreController.StartVirtualPurchase(StoreController.sellArtifactItem.ItemId,
                (int)StoreController.sellArtifactItem.VirtualCurrencyPrices[StoreController.VC],
                StoreController.sellArtifactItem.ItemClass, StoreController.sellArtifactItem.CatalogVersion);
        }
        else
        {
            Debug.Log("[SellArtifact] No internet or catalog not loaded after confirmation screen");
            sellNormalButton.interactable = true;
            sellGemsButton.interactable = true;
            sellGemsButton.transform.DOShakePosition(0.5f, 2);
        }
    }

    /// <summary>
    /// Unsubscribing first means later store purchases made elsewhere cannot trigger this popup's
    /// sale again.
    /// </summary>
    private void OnSellArtifactSuccessful(string itemID)
    {
        StoreController.OnSuccessfulVirtualPurchase -= OnSellArtifactSuccessful;
        StoreController.OnFailedVirtualPurchase -= OnSellArtifactFailed;

        var seq = DOTween.Sequence();
        seq.Append(arrowImage.DOFade(0f, 0.1f));
        seq.Append(artifactImage.transform.DOLocalMoveX(0f, 0.5f).SetEase(Ease.InBack).OnComplete(delegate () { artifactImage.DOFade(0f, 0.1f); }));
        seq.Join(fameImage.transform.DOLocalMoveX(0f, 0.5f).SetEase(Ease.InBack));
        seq.Append(fameImage.transform.DOScale(1.6f, 0.1f));
        seq.Append(transform.GetChild(1).transform.DOScale(0f, 0.2f).SetDelay(1)).OnComplete(delegate () {

            GameController.AddObtainedFame(paidPrice);
            if (OnArtifactSold != null)
            {
                OnArtifactSold(id);
            }
            Destroy(this.gameObject);
        });
    }

    /// <summary>
    /// Serves both as the confirmation cancel handler and the failed-purchase handler, re-enabling
    /// both buttons so the player can retry or sell normally.
    /// </summary>
    private void OnSellArtifactFailed()
    {
        Debug.Log("[SellArtifact] Failed to buy fame");
        StoreController.OnSuccessfulVirtualPurchase -= OnSellArtifactSuccessful;
        StoreController.OnFailedVirtualPurchase -= OnSellArtifactFailed;

        sellNormalButton.interactable = true;
        sellGemsButton.interactable = true;
        sellGemsButton.transform.DOShakePosition(0.5f, 2);
    }

    public delegate void ArtifactSoldEvent(int id);
    public static event ArtifactSoldEvent OnArtifactSold;
}
