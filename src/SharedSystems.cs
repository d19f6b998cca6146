/// <summary>
/// Lists the shared systems in a nested enum whose members number from zero in order. MAX_SYSTEMS,
/// placed last, therefore equals the count of systems above it, 33 here, and stays correct only
/// while new systems are added before it.
/// </summary>
public class SharedSystems
{
    public enum Systems
    {
        // Core
        KANGA,
        OS_MESSAGES,
        HTTP_REQUEST,
        HTTP_RESPONSE,
        HTTP_PRETTY_RESPONSE,
        SERVER_OBJECT,
        SERVER_CACHE,
        ANALYTICS,
        UA_ANALYTICS,
        AUDIO,
        SCREEN_MANAGER,
        POPUP_MANAGER,
        DRAG_AND_DROP,
        QUEST,
        UIIMAGE_PICKER,
        CAMERA_FEED,
        CORE,
        WEB_IMAGE,
        FACEBOOK_HELPER,
        MARKET,
        ADS,
        GDPR,
        TEXT_MANAGER,
        APPS_FLYER,
        DEBUG_UTILS,
		MENU_MEDIATOR,
        NOTIFICATIONS,
        SAVE_DATA,
        EVERYPLAY,
        CROSS_PROMOTION,
        GAME_SETTINGS,
        MUTATION_HISTORY,
        SPECIAL_OFFER,

        // Control variable
        MAX_SYSTEMS
    }
}
