/*
 * Drives one card in the ship carousel: it shows a ship's title, image, 3D model, stat bars and
 * powerup, and swaps between locked, unlock, upgrade and fully-upgraded layouts by invoking
 * inspector-wired events. Configure must run first; it stores the ship and collection that every
 * later refresh reads. SetValues is the central refresh, re-run after purchases, upgrades and
 * currency changes. Which ship is equipped is held in one static title shared by all cells, so
 * selecting one cell changes what every other cell reports from IsSelected.
 */
using System.Collections.Generic;
using Core.Analytics;
using Core.Audio;
using Core.Localisation;
using Core.Notifications;
using Core.Utils;
using Kanga.Market;
using UnityEngine;
using UnityEngine.UI;
using Param = Core.Analytics.Dispatcher.Param;

public class ShipCell : BaseBehaviour
{
    /// <summary>
    /// Placeholder material put on a locked ship's model; the model's own material is kept in
    /// m_originalMaterial so OnUnlock can put it back.
    /// </summary>
    [SerializeField] Material m_unknowMaterial;

    [Header("UI hookups")]
    [SerializeField] private Text m_title;
    [SerializeField] private Image m_shipImage;
    [SerializeField] private Image m_selected;
    [SerializeField] private PowerupWidget m_powerup;
    [SerializeField] private PowerBar m_startCharge;
    [SerializeField] private PowerBar m_chargeSpeed;    
    [SerializeField] private LayoutElement m_layoutElement;
    [SerializeField] private AnimationCurve m_alphaTransition;
    [SerializeField] private AnimationCurve m_heightTransition;
    [SerializeField] private RectTransform m_container;
    [SerializeField] private CanvasGroup m_canvasGroup;
    [SerializeField] private Transform m_3dContainer;
    [SerializeField] private Button m_selectButton;
    [SerializeField] private Text m_selectButtonText;
    [SerializeField] private GameObject m_padlockObject;
    [SerializeField] private AnimationCurve m_statsCurve;

    [Header("Unlock/Upgrade Widgets")]
    [SerializeField] IAPToUnlockWidget m_iapToUnlockWidget;
    [SerializeField] CoinsToUnlockWidget m_coinsToUnlockWidget;
    [SerializeField] AdsToUnlockWidget m_adsToUnlockWidget;
    [SerializeField] CoinsToUnlockWidget m_coinsToUpgradeWidget;
    [SerializeField] AdsToUnlockWidget m_adsToUpgradeWidget;

    [SerializeField] GameObject m_selectedBorder;

    [SerializeField] NotificationHolder m_shipNotification;
    [SerializeField] NotificationHolder m_upgradeNotification;

    private ShipData m_ship;
    private NotificationWidget m_shipNotificationWidget;
    private NotificationWidget m_upgradeNotificationWidget;
    private ShipCollection m_shipCollection;
    private GameObject m_3dModel;
    /// <summary>
    /// Static, so all cells compare against the same equipped title; Configure and SelectShip both
    /// overwrite it.
    /// </summary>
    private static string s_equippedShipTitle;
    private Material m_originalMaterial;
    
    [Header("Powerup Data")]
    [SerializeField] private PowerupData m_shieldPowerUp;
    [SerializeField] private PowerupData m_nukePowerUp;
    [SerializeField] private PowerupData m_flarePowerUp;

    [Space(10)]
    [SerializeField] private UnityEngine.Events.UnityEvent m_configureLocked = null;
    [SerializeField] private UnityEngine.Events.UnityEvent m_configureUnlocked = null;
    [SerializeField] private UnityEngine.Events.UnityEvent m_configureCoinUnlock = null;
    [SerializeField] private UnityEngine.Events.UnityEvent m_configureAdUnlock = null;
    [SerializeField] private UnityEngine.Events.UnityEvent m_configureIAPUnlock = null;
    [SerializeField] private UnityEngine.Events.UnityEvent m_configureFullyUpgraded = null;

    /// <summary>
    /// Both events are static, so these handlers must be removed in OnDestroy or a destroyed cell
    /// would still be called.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        UIEvents.ItemEquipped += this.HandleItemEquipped;
        Core.Events.CurrencyEvents.CurrencyUpdated += this.HandleCurrencyUpdated;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Destroy(m_3dModel);
        UIEvents.ItemEquipped -= this.HandleItemEquipped;
        Core.Events.CurrencyEvents.CurrencyUpdated -= this.HandleCurrencyUpdated;
    }

    /// <summary>
    /// Any currency change reconfigures the whole cell, including the unlock and upgrade widgets.
    /// </summary>
    void HandleCurrencyUpdated(int amount)
    {
        SetValues();
    }

    /// <summary>
    /// Must run before any other method, since they all read m_ship and m_shipCollection set here.
    /// spacing becomes the layout's minimum width, so the screen passes its cell size here.
    /// </summary>
    public void Configure(ShipData ship, ShipCollection shipCollection, int spacing, string equippedShipTitle)
    {
        m_ship = ship;
        s_equippedShipTitle = equippedShipTitle;
        m_shipCollection = shipCollection;

        m_title.text = TextManager.Get(m_ship.title);
        m_shipImage.sprite = m_ship.image;
        m_layoutElement.minWidth = spacing;

        m_shipNotificationWidget = m_shipNotification.GetComponentInChildren<NotificationWidget>();
        m_upgradeNotificationWidget = m_upgradeNotification.GetComponentInChildren<NotificationWidget>();

        m_3dModel = Instantiate(ship.model, m_3dContainer);
        // The animator is turned off so the spawned model stays still inside the card.
        Animator m3dModelAnimator = m_3dModel.GetComponent<Animator>();
        if (m3dModelAnimator != null)
        {
            m3dModelAnimator.enabled = false;
        }

        m_padlockObject.SetActive(ship.isLocked);
        // A locked ship gets an "inventory" notification and the placeholder material; OnUnlock
        // later marks the same notification read and restores the stored material.
        if (ship.isLocked)
        {
            var notification = new Notification(ship.shipID, "inventory");
            m_shipNotificationWidget.Configure(new Notification[]{ notification }, true);

            MeshRenderer mr = m_3dModel.GetComponentInChildren<MeshRenderer>();
            m_originalMaterial = mr.material;
            mr.material = m_unknowMaterial;
        }

        // The upgrade notification is shown only while upgrades remain; OnUpgrade marks it read.
        if (!ship.HasMaxedUpgrades())
        {
            var notification = new Notification(ship.upgradeID, "upgrade");
            m_upgradeNotificationWidget.Configure(new Notification[]{ notification }, true);
        }

        SetValues();
    }

    /// <summary>
    /// The height curve is sampled at time, or at its last key time minus time when moving away, so
    /// leaving plays the curve backwards. With a height value of 0.9 the anchors become 0.1 to 0.9,
    /// a band centred vertically.
    /// </summary>
    public void VisualTransition(bool toCenter, float time)
    {
        float max = m_heightTransition.keys[m_heightTransition.keys.Length - 1].time;
        time = toCenter ? time : max - time;

        m_canvasGroup.alpha = m_alphaTransition.Evaluate(time);
        m_container.anchorMax = new Vector2(m_container.anchorMax.x, m_heightTransition.Evaluate(time));
        m_container.anchorMin = new Vector2(m_container.anchorMin.x, 1f - m_heightTransition.Evaluate(time));
    }

    public bool IsSelected()
    {
        return s_equippedShipTitle == m_ship.title;
    }

    /// <summary>
    /// A fully upgraded ship only invokes the fully-upgraded event and skips the widget, lock and
    /// upgrade-condition setup. Otherwise a null next cost means the ship is bought by in-app
    /// purchase rather than coins or ads.
    /// </summary>
    public void SetValues()
    {
        if(m_ship.HasMaxedUpgrades())
        {
            m_configureFullyUpgraded.Invoke();
        }
        else
        {
            if(m_ship.nextUpgradeCost != null)
            {
                m_coinsToUnlockWidget.Configure(m_ship, OnUnlock);
                m_coinsToUpgradeWidget.Configure(m_ship, OnUpgrade);
                m_adsToUnlockWidget.Configure(m_ship, OnUnlock);
                m_adsToUpgradeWidget.Configure(m_ship, OnUpgrade);
            }
            else
            {
                m_iapToUnlockWidget.Configure(m_ship.iapCode, OnUnlock);
            }
            
            SetLockedState();
            SetUpgradeConditions();
        }

        // Maps the start charge so limits.x gives 0 and limits.y gives 1, clamped. With limits
        // (10, 30) and a charge of 15, InverseLerp(30, 10, 15) is 0.75, so the value is 0.25
        // before the stats curve reshapes it.
        float value = 1f - Mathf.InverseLerp(m_shipCollection.chargeStartLimits.y, m_shipCollection.chargeStartLimits.x, m_ship.currentStartCharge);
        m_startCharge.Configure(m_statsCurve.Evaluate(value));
        
        value = Mathf.InverseLerp(m_shipCollection.chargeSpeedLimits.x, m_shipCollection.chargeSpeedLimits.y, m_ship.currentChargeSpeed);
        m_chargeSpeed.Configure(m_statsCurve.Evaluate(value));

        // Selected cells show a border and a disabled button so the equipped ship cannot be picked
        // again.
        bool isSelected = s_equippedShipTitle == m_ship.title;
        m_selectedBorder.SetActive(isSelected);

        m_selectButton.interactable = !isSelected;
        m_selectButtonText.text = isSelected ? 
                                    TextManager.Get("ShipSelectCell.Selected") : 
                                    TextManager.Get("ShipSelectCell.Select");

        SetPowerup();
    }

    /// <summary>
    /// Called back by the coin and ad upgrade widgets. GameEvents.SendUpgradedShip lets the screen
    /// refresh every cell, not just this one.
    /// </summary>
    void OnUpgrade()
    {
        MonoSingleton<AudioManager>.Instance.Play(AudioClips.ROCKET_UPGRADE);
        var notification = new Notification(m_ship.upgradeID, "upgrade");
        NotificationRefresher.Instance.SetNotificationsRead(new Notification[]{ notification });
        GameEvents.SendUpgradedShip();
        SetValues();
        UpgradeAnalyticEvent();
    }

    /// <summary>
    /// Called back by all three unlock widgets. A freshly unlocked ship is equipped at once through
    /// SelectShip.
    /// </summary>
    void OnUnlock()
    {
        MonoSingleton<AudioManager>.Instance.Play(AudioClips.ROCKET_PURCHASE);

        var notification = new Notification(m_ship.shipID, "inventory");
        NotificationRefresher.Instance.SetNotificationsRead(new Notification[]{ notification });

        SetValues();
        MeshRenderer mr = m_3dModel.GetComponentInChildren<MeshRenderer>();
        mr.material = m_originalMaterial;

        SelectShip();
        UpgradeAnalyticEvent();
    }

    public void OnSelectShipPressed()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.ROCKET_SELECTED, AudioChannels.CHANNEL_SFX, 1f);
        SelectShip();
    }

    /// <summary>
    /// Saves the choice, updates the shared static title and raises ItemEquipped; the screen
    /// handles that by running SetValues on every cell, which moves the border and button state to
    /// this ship.
    /// </summary>
    void SelectShip()
    {
        SaveDataManager.SetString("equipped_ship", m_ship.title);
        s_equippedShipTitle = m_ship.title;
                
        UIEvents.SendItemEquipped(null);
    }

    /// <summary>
    /// A powerup type matching none of the three strings leaves the widget as it was.
    /// </summary>
    void SetPowerup()
    {
        if (m_ship.serverData.powerupType == "flares")
        {
            m_powerup.Configure(m_flarePowerUp);
        }
        else if (m_ship.serverData.powerupType == "nuke")
        {
            m_powerup.Configure(m_nukePowerUp);
        }
        else if (m_ship.serverData.powerupType == "shield")
        {
            m_powerup.Configure(m_shieldPowerUp);
        }
    }

    void HandleItemEquipped (InventoryItemAccessor itemInfo)
    {
        SetLockedState();
    }

    void SetLockedState()
    {
        if (m_ship.isLocked)
        {
            m_configureLocked.Invoke();
        }
        else
        {
            m_configureUnlocked.Invoke();   
        }
    }

    /// <summary>
    /// With a next cost the event is picked by its related object type, and any type other than
    /// "currency" or "ad_watch" invokes nothing; without one the in-app purchase layout is used.
    /// </summary>
    void SetUpgradeConditions()
    {
        if (m_ship.nextUpgradeCost != null)
        {
            if (m_ship.nextUpgradeCost.relatedObjectType == "currency")
            {
                m_configureCoinUnlock.Invoke();
            }
            else if (m_ship.nextUpgradeCost.relatedObjectType == "ad_watch")
            {
                m_configureAdUnlock.Invoke();
            }
        }
        else
        {
            m_configureIAPUnlock.Invoke();
        }
    }
    
    void UpgradeAnalyticEvent()
    {
        List<Param> parameters = new List<Param>();
        parameters.Add(new Param("currency_type", m_ship.upgradeCost.relatedObjectType));
        parameters.Add(new Param("count", m_ship.upgradeCost.value));
        parameters.Add(new Param("level_of_upgrade", m_ship.upgradeLevel));
        // Reports the maximum as one less than maxUpgradeLevel, so a ship with maxUpgradeLevel 5
        // sends 4.
        parameters.Add(new Param("max_level_of_upgrade", m_ship.maxUpgradeLevel - 1));
        parameters.Add(new Param("vehicle_id", m_ship.code));

        Dispatcher.SendEvent("vehicle_upgrade", parameters.ToArray());
    }

    /// <summary>
    /// Public, for wiring from the inspector; sends the current coin balance and the ad-for-coins
    /// reward from game settings, tagged with this ship's code.
    /// </summary>
    public void SendEventCoinsTowardsShip()
    {
        var gameSettings = ApolloGameSettingsManager.Instance.GetGameSettings();
        int adForCoinsAmount = gameSettings.gameplaySettings.adForCoinsAmount;
        
		List<Param> parameters = new List<Param>();
        parameters.Add(new Param("vehicle_id", m_ship.code));
		parameters.Add(new Param("balance", MonoSingleton<BankManager>.Instance.GetCurrencyBalance("coin")));
		parameters.Add(new Param("amount", adForCoinsAmount));
		Dispatcher.SendEvent("coins_towards_vehicle", parameters.ToArray());
    }
}
