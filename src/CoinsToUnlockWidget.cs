using Core.Utils;
using Kanga.Market;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Coin price of a ship's next level. A press pays it and raises the level; with too few coins
/// nothing is paid.
/// </summary>
public class CoinsToUnlockWidget : BaseBehaviour
{
    [SerializeField]
    private Text m_costText;

    private ShipData m_ship;
    private System.Action m_callback;

    public void Configure(ShipData ship, System.Action callback)
    {
        m_ship = ship;
        m_callback = callback;
        m_costText.text = ship.nextUpgradeCost.value.ToString();
    }

    public void OnUnlockPressed()
    {
        var cost = m_ship.nextUpgradeCost;
        if (MonoSingleton<BankManager>.Instance.GetCurrencyBalance("coin") < cost.value)
        {
            return;
        }

        // The level rises before the payment, so the balance listeners already see the new level.
        m_ship.upgradeLevel++;
        MonoSingleton<MutationHistoryManager>.Instance.DoBankTransaction("coin", -cost.value, "Ship upgrade");
        m_callback();
    }
}
