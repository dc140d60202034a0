/*
 * Game manager states for the title, stage and store screens.
 */
namespace ZennoVia.EnumList
{
    public enum STATE_TYPE
    {
        GAMEMANAGER_TITLE,
        GAMEMANAGER_STAGE,
        GAMEMANAGER_STORE
    }
}
