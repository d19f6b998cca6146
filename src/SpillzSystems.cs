/*
 * System IDs run upward from 33; MAX_SYSTEMS ends at 41 and bounds the range.
 */
using UnityEngine;

public class SpillzSystems
{
    public enum Systems
    {
        SPILLZ_SERVER = 33,
        MENU_MEDIATOR,
        RATE_APP_MANAGER,
        GAME_SETTINGS,
        LEVEL_MANAGER,
        FACEBOOK_LOGIN,
        ADVENTURE_PROGRESS,
        LEADERBOARD,
        MAX_SYSTEMS
    }
}
