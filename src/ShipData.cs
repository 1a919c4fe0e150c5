using Core.Utils;
using Kanga.Market;
using UnityEngine;
using LevelStats = ApolloServerObjects.ShipData.LevelStats;
using UpgradeCost = ApolloServerObjects.ShipData.LevelStats.UpgradeCost;

/// <summary>
/// One rocket of the collection: the art and text key set in the asset, the server document that
/// ShipCollection merges in, and the player's saved level. Level 0 is locked; level n uses
/// statsByLevel[n - 1], and the costs of statsByLevel[n] buy level n + 1.
/// </summary>
[CreateAssetMenu(menuName = "Apollo/Ship/ShipData")]
public class ShipData : ScriptableObject
{
    private const string UPGRADE_LEVEL_KEY = "ship_level_";

    public string title;
    public Sprite image;
    public GameObject model;
    /// <summary>
    /// The server's base_inventory_item_code of this rocket.
    /// </summary>
    public string code;
    public ApolloProducts.Type iapProduct;
    /// <summary>
    /// The basic rocket starts at level 1; every other one starts locked.
    /// </summary>
    public bool ownedFromStart;

    [System.NonSerialized]
    public ApolloServerObjects.ShipData serverData;

    public string shipID
    {
        get { return code; }
    }

    public string upgradeID
    {
        get { return serverData.upgradeInventoryItemCode; }
    }

    public string iapCode
    {
        get { return ApolloProducts.GetShipProduct(iapProduct); }
    }

    public int upgradeLevel
    {
        get
        {
            // A rocket whose first level is sold in the store has level 1 once bought, as nothing
            // else raises it.
            int level = SaveDataManager.GetInt(UPGRADE_LEVEL_KEY + code, ownedFromStart ? 1 : 0);
            return level == 0 && FirstCost(0) == null && MonoSingleton<ProductManager>.Instance.HasBought(iapCode) ? 1 : level;
        }
        set { SaveDataManager.SetInt(UPGRADE_LEVEL_KEY + code, value); }
    }

    public int maxUpgradeLevel
    {
        get { return serverData.statsByLevel.Length; }
    }

    public bool isLocked
    {
        get { return upgradeLevel == 0; }
    }

    public bool HasMaxedUpgrades()
    {
        return upgradeLevel >= maxUpgradeLevel;
    }

    /// <summary>
    /// The first cost of the next level; null when maxed or when that level has no cost (bought
    /// in the store only).
    /// </summary>
    public UpgradeCost nextUpgradeCost
    {
        get { return HasMaxedUpgrades() ? null : FirstCost(upgradeLevel); }
    }

    /// <summary>
    /// The first cost of the level held, the one paid last; null while locked. A level with no
    /// cost was bought in the store: its cost names the store product.
    /// </summary>
    public UpgradeCost upgradeCost
    {
        get { return isLocked ? null : FirstCost(upgradeLevel - 1) ?? new UpgradeCost { relatedObjectType = iapCode, value = 1 }; }
    }

    public float currentStartCharge
    {
        get { return CurrentStats().startCharge; }
    }

    public float currentChargeSpeed
    {
        get { return CurrentStats().chargeSpeed; }
    }

    /// <summary>
    /// A locked rocket shows its first level's stats.
    /// </summary>
    private LevelStats CurrentStats()
    {
        return serverData.statsByLevel[Mathf.Max(0, Mathf.Min(upgradeLevel, maxUpgradeLevel) - 1)];
    }

    private UpgradeCost FirstCost(int levelIndex)
    {
        UpgradeCost[] costs = serverData.statsByLevel[levelIndex].upgradeCosts;
        return costs.Length == 0 ? null : costs[0];
    }
}
