/*
 * Holds the game's ships and their powerups as an asset and merges server ship data into it. Init
 * requests the ship list and subscribes to game events. GetShipsSuccess, called through
 * ShipDataServer for both cached and fresh responses, copies each server object onto local ships
 * with a matching code and then recomputes the charge limits. Coin changes, inventory fetches and
 * equips all funnel into CurrencyUpdated, which turns or clears upgrade and unlock notifications
 * depending on affordability.
 */
using UnityEngine;
using System.Collections.Generic;
using ApolloServerObjects;
using KangaObjects;
using Core.Events;
using Core.Notifications;
using System.Collections;
using Kanga;
using Kanga.Market;
using Core.Utils;

[CreateAssetMenu(menuName = "Apollo/Ship/ShipCollection")]
public class ShipCollection : ScriptableObjectBase, ShipDataServer.IDelegate
{
    /// <summary>
    /// Notification categories: INVENTORY marks a locked ship, keyed by shipID; UPGRADE marks an
    /// upgrade, keyed by upgradeID.
    /// </summary>
    public const string INVENTORY = "inventory";
    public const string UPGRADE = "upgrade";

    public List<ShipData> ships;
    public PowerupData nukePowerup;
    public PowerupData flarePowerup;
    public PowerupData shieldPowerup;

    /// <summary>
    /// Computed by CalculateStatExtremes after each ship data response; any values set in the asset
    /// are overwritten.
    /// </summary>
    public Vector2 chargeSpeedLimits;
    public Vector2 chargeStartLimits;

    ShipDataServer m_shipDataServer;

    /// <summary>
    /// Each call adds another set of event handlers, so it should run once; boot calls it from
    /// Start.
    /// </summary>
    public void Init()
    {
        FetchShipData();
        KangaEvents.NewPlayer += HandleNewPlayer;
        CurrencyEvents.CurrencyUpdated += CurrencyUpdated;
        InventoryEvents.InventoryFetched += RefreshShipNotifications;
        UIEvents.ItemEquipped += HandleItemEquipped;
    }

    /// <summary>
    /// Needs at least one ship, ships[0]'s serverData set, and non-empty statsByLevel; a ship the
    /// server did not send counts for no limit. chargeSpeedLimits ends as the lowest first-level
    /// speed and the highest last-level speed; for first levels 1.0 and 0.8 and last levels 2.0 and
    /// 2.5, that gives (0.8, 2.5). chargeStartLimits is found the same way.
    /// </summary>
    void CalculateStatExtremes()
    {
        ApolloServerObjects.ShipData.LevelStats[] stats = ships[0].serverData.statsByLevel;
        chargeSpeedLimits.x = stats[0].chargeSpeed;
        chargeSpeedLimits.y = stats[stats.Length - 1].chargeSpeed;
        chargeStartLimits.x = stats[0].startCharge;
        chargeStartLimits.y = stats[stats.Length-1].startCharge;
        // Starts at 1 because ship 0 already seeded the limits above.
        for (int i = 1; i < ships.Count; i++)
        {
            if (ships[i].serverData == null)
            {
                continue;
            }
            stats = ships[i].serverData.statsByLevel;
            if(stats[0].chargeSpeed < chargeSpeedLimits.x)
            {
                chargeSpeedLimits.x = stats[0].chargeSpeed;
            }
            if (stats[stats.Length - 1].chargeSpeed > chargeSpeedLimits.y)
            {
                chargeSpeedLimits.y = stats[stats.Length - 1].chargeSpeed;
            }
            if (stats[0].startCharge < chargeStartLimits.x)
            {
                chargeStartLimits.x = stats[0].startCharge;
            }
            if (stats[stats.Length - 1].startCharge > chargeStartLimits.y)
            {
                chargeStartLimits.y = stats[stats.Length-1].startCharge;
            }
        }
    }
      
    void HandleNewPlayer(Player player)
    {
        FetchShipData();
    }

    void HandleItemEquipped(InventoryItemAccessor itemInfo)
    {
        RefreshShipNotifications(false);
    }

    /// <summary>
    /// fromCache is ignored; it re-runs the currency check with the current coin balance.
    /// </summary>
    public void RefreshShipNotifications(bool fromCache)
    {
        CurrencyUpdated(BankManager.Instance.GetCurrencyBalance("coin"));
    }

    /// <summary>
    /// Only ships with server data whose next upgrade costs currency are handled. With 100 coins
    /// and a cost of 80 on an upgrade that is not maxed, a locked ship gets an unlock notification
    /// and the equipped ship an upgrade notification. Any other affordable ship has its upgrade
    /// notification marked read. A cost of 120, or maxed upgrades, marks the matching notification
    /// read instead.
    /// </summary>
    void CurrencyUpdated(int amount)
    {
        List<Notification> readList = new List<Notification>();
        ShipData equippedShip = GetEquippedShip();
        for (int i = 0; i < ships.Count; i++)
        {
            if(ships[i].serverData != null && ships[i].nextUpgradeCost != null && ships[i].nextUpgradeCost.relatedObjectType == "currency")
            {
                //can afford upgrade->add notification
                if(amount >= ships[i].nextUpgradeCost.value && !ships[i].HasMaxedUpgrades())
                {
                    if(ships[i].isLocked)
                    {
                        MonoSingleton<NotificationRefresher>.Instance.SendLocalNotification(ships[i].shipID, INVENTORY);
                    }
                    else if(ships[i] == equippedShip)
                    {
                        MonoSingleton<NotificationRefresher>.Instance.SendLocalNotification(ships[i].upgradeID, UPGRADE);
                    }
                    else
                    {
                        var notif = new Notification(ships[i].upgradeID, UPGRADE);
                        readList.Add(notif);
                    }
                }
                //cant afford upgrade->remove notifiaction
                else
                {
                    Notification notif = null;
                    if (ships[i].isLocked)
                    {
                        notif = new Notification(ships[i].shipID, INVENTORY);
                    }
                    else
                    {
                        notif = new Notification(ships[i].upgradeID, UPGRADE);
                    }
                    readList.Add(notif);
                }
            }
        }
        //if theres any mass remove notifications, call here instead of individually
        if(readList.Count > 0)
        {
            // Marks every collected notification read in one call rather than one at a time.
            MonoSingleton<NotificationRefresher>.Instance.SetNotificationsRead(readList.ToArray());
        }
    }

    /// <summary>
    /// Builds a fresh ShipDataServer on each call, replacing the one held before.
    /// </summary>
    public void FetchShipData()
    {
        m_shipDataServer = new ShipDataServer(this);
        m_shipDataServer.GetShips();
    }

    public ShipData GetEquippedShip()
    {
        // The saved value is matched against ship titles; an empty or unmatched value falls back
        // to ships[0].
        string shipString = SaveDataManager.GetString("equipped_ship", string.Empty);
        for (int i = 0; i < ships.Count; i++)
        {
            if(ships[i].title == shipString)
            {
                return ships[i];
            }
        }
        //if no ship with title saved, return basic ship
        return ships[0];
    }

    public PowerupData GetEquippedPowerup()
    {
        ShipData ship = GetEquippedShip();
        // Any powerupType other than flares or nuke, including shield, yields the shield powerup.
        if(ship.serverData.powerupType == PowerupData.FLARES)
        {
            return flarePowerup;
        }
        else if(ship.serverData.powerupType == PowerupData.NUKE)
        {
            return nukePowerup;
        }
        else if (ship.serverData.powerupType == PowerupData.SHIELD)
        {
            return shieldPowerup;
        }
        return shieldPowerup;
    }

    public void GetShipsSuccess(ResponseObjectHandler objHandler)
    {
        // Server objects are walked in response order; an object whose code matches no local ship
        // is dropped, and a code shared by several ships goes to all of them.
        string[] objectKeys = objHandler.GetOrder();

        for (int i = 0; i < objectKeys.Length; i++)
        {
            ApolloServerObjects.ShipData shipData = objHandler.GetHit<ApolloServerObjects.ShipData>(objectKeys[i]);
            for (int j = 0; j < ships.Count; j++)
            {
                if(ships[j].code == shipData.baseInventoryItemCode)
                {
                    ships[j].serverData = shipData;
                }
            }
        }
        // Runs after the merge. The cache callback and the fresh response each trigger this.
        CalculateStatExtremes();
    }

    /// <summary>
    /// Failure is ignored, so ships keep whatever server data they already had.
    /// </summary>
    public void GetShipsFail(Hashtable error)
    {

    }
}
