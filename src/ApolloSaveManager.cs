using Core.Utils;

/// <summary>
/// The game's save manager. The saved values are SaveDataManager's; Touch at boot creates it.
/// </summary>
public class ApolloSaveManager : SaveDataManager
{
    public static new ApolloSaveManager Instance
    {
        get { return GetTypedInstance<ApolloSaveManager>(); }
    }
}
