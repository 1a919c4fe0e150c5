/*
 * Shows a product's price and buys it on press, calling the unlock callback passed to Configure
 * when the purchase succeeds.
 */
using Core.Audio;
using Core.Utils;
using Kanga.Market;
using UnityEngine;
using UnityEngine.UI;

public class IAPToUnlockWidget : BaseBehaviour
{
    private const string NULL_PRODUCT_STRING = "NULL";

    [SerializeField]
    private Text m_priceText;

    private System.Action m_unlockCallback;
    private string m_id;

    public void Configure(string id, System.Action callback)
    {
        m_id = id;
        var product = MonoSingleton<ProductManager>.Instance.GetProduct(m_id);
        m_unlockCallback = callback;
        // An unknown product id shows the literal text NULL instead of a price.
        m_priceText.text = product == null ? NULL_PRODUCT_STRING : product.localizedPrice;
    }

    public void OnIAPUnlockPressed()
    {
        MonoSingleton<AudioManager>.Instance.Play(AudioClips.AUDIO_SELECT);
        bool hasInternetAccess = Application.internetReachability != NetworkReachability.NotReachable;

        // When offline, the no-connection popup is shown and no purchase is attempted.
        if (hasInternetAccess)
        {
            MonoSingleton<ProductManager>.Instance.BuyProduct(m_id, PurchaseCallback);
        }
        else
        {
            PopupBase.ShowPopup<PopupNoConnection>("Prefabs/PopUps/PopUpNoConnection", null);
        }
    }

    private void PurchaseCallback(Product product, ProductManager.PurchaseResult result)
    {
        // Only SUCCESS calls the unlock callback; CANNOT_AFFORD and any other result do nothing
        // here.
        switch(result)
        {
            case ProductManager.PurchaseResult.SUCCESS:
            m_unlockCallback();
            break;

            case ProductManager.PurchaseResult.CANNOT_AFFORD:
            break;
        }
    }
}
