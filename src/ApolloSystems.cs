/// <summary>
/// Systems enum passed to the debugger; MAX_SYSTEMS follows Apollo_SERVER, so it equals 39.
/// </summary>
public class ApolloSystems {
public enum Systems {
    Apollo_SERVER = 38,
	MAX_SYSTEMS
}
}
