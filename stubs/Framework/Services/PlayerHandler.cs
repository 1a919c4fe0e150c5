// Stand-in for the framework's PlayerHandler: records the install's attribution and reports it to analytics.
using Core.Analytics;
using Core.Utils;
using Newtonsoft.Json;

public class PlayerHandler : MonoSingleton<PlayerHandler>
{
    private const string ACQUISITION_KEY = "acquisition";

    public void HandleConversionData(KangaObjects.Player.Acquisition acquisition)
    {
        SaveDataManager.SetString(ACQUISITION_KEY, JsonConvert.SerializeObject(acquisition));
        Dispatcher.SendEvent("adAttribution", new Dispatcher.Param[]
        {
            new Dispatcher.Param("status", acquisition.status),
            new Dispatcher.Param("source", acquisition.source),
            new Dispatcher.Param("campaign", acquisition.campaign)
        });
    }
}
