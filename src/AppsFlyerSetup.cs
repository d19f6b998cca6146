using Core.Utils;

/// <summary>
/// Starts the install-attribution SDK once, when first touched.
/// </summary>
public class AppsFlyerSetup : MonoSingleton<AppsFlyerSetup>
{
    private const string DEV_KEY = "example-dev-key";
    private const string APP_ID = "example-app-id";

    protected override void Init()
    {
        AppsFlyer.initSDK(DEV_KEY, APP_ID);
        AppsFlyer.startSDK();
    }
}
