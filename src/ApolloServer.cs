using Core.Utils;
using Kanga;
using UI.Popups;

public class ApolloServer : Server
{
    public static new ApolloServer Instance
    {
        get
        {
            return GetTypedInstance<ApolloServer>();
        }
    }

    public bool HasAuthPlayer()
    {
        return AuthDetails != null;
    }

    protected override bool IsProjectVersion()
    {
        return true;
    }

    protected override void ProcessUpdateAvailable() 
    {
        base.ProcessUpdateAvailable();
        // Runs after the base handling so the force-upgrade popup appears once the update state is
        // set.
        PopupBase.ShowPopup<PopupForceUpgrade>("Prefabs/Popups/ForceUpgradePopup");
    }

    protected override void NewAuthPlayer()
    {
        base.NewAuthPlayer();
        // AuthDetails is created by the base call, so the game id can only be set after it.
        AuthDetails.authGameId = "apollo";
    }

    public override void RegisterServerObjects()
    {
        base.RegisterServerObjects();

        new ServerObjectDocument(); // dummy thing to stop ios linker removing things
       
        // Register all the types with our sever object factory so we can deserialise out the JSON that comes
        // back from the server
        ServerObjectFactory.RegisterType<ApolloServerObjects.ApolloGameSettings>("game");
        // These keys must match the type names in the server JSON or those objects will not
        // deserialise into these classes.
        ServerObjectFactory.RegisterType<ApolloServerObjects.ShipData>("apollo_rocket");
    }
}
