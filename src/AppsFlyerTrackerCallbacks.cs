/*
 * Turns a JSON conversion-data string into a player acquisition record and passes it to the
 * PlayerHandler singleton. The JSON is decoded into a Hashtable, its status is read, and source
 * and campaign are read only for non-organic installs. The other callback methods take no action.
 */
using UnityEngine;
using System.Collections;
using Core.Http;

public class AppsFlyerTrackerCallbacks : Core.Utils.MonoSingleton<AppsFlyerTrackerCallbacks>
{
    private static string CONVERSION_KEY_STATUS     = "af_status";
    private static string CONVERSION_KEY_CAMPAIGN   = "campaign";
    private static string CONVERSION_KEY_SOURCE     = "media_source";
    public static string CONVERSION_STATUS_ORGANIC = "Organic";
    public static string CONVERSION_STATUS_NONORGANIC = "Non-organic";

    protected override void Init() { }

    protected override void Update() { }

    public void didReceiveConversionData(string conversionData)
    {        
        // A null or empty payload is dropped, so PlayerHandler gets no acquisition at all.
        if (!string.IsNullOrEmpty(conversionData))
        {
            Hashtable conversionDataDictionary = JSON.JsonDecode(conversionData) as Hashtable;
            string source = null;
            string campaign = null;
            string afStatus = conversionDataDictionary[CONVERSION_KEY_STATUS] as string;
            // The status comparisons are exact and case-sensitive. For "Organic" or any other
            // value, source and campaign stay null.
            if (!string.IsNullOrEmpty(afStatus))
            {
                if (afStatus == CONVERSION_STATUS_ORGANIC) { }
                else if (afStatus == CONVERSION_STATUS_NONORGANIC)
                {
                    source = conversionDataDictionary[CONVERSION_KEY_SOURCE] as string;
                    campaign = conversionDataDictionary[CONVERSION_KEY_CAMPAIGN] as string;
                }
            }
            // A record is built even when the status key is absent, in which case all three fields
            // are null.
            KangaObjects.Player.Acquisition acq = new KangaObjects.Player.Acquisition()
            {
                status = afStatus,
                campaign = campaign,
                source = source
            };
            Core.Utils.MonoSingleton<PlayerHandler>.Instance.HandleConversionData(acq);
        }
    }

    public void didReceiveConversionDataWithError(string error)
    {
    }

    public void didFinishValidateReceipt(string validateResult)
    {
    }

    public void didFinishValidateReceiptWithError(string error)
    {
    }

    public void onAppOpenAttribution(string validateResult)
    {
    }

    public void onAppOpenAttributionFailure(string error)
    {
    }

    public void onInAppBillingSuccess()
    {
    }

    public void onInAppBillingFailure(string error)
    {
    }
}
