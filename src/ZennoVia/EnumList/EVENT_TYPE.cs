/*
 * Message names used with the event manager's AddListener and PostNotification. Each event's param
 * type is agreed between whoever posts it and its listeners.
 */
namespace ZennoVia.EnumList
{
    public enum EVENT_TYPE
    {
        CHANGE_SCENE,
        ADD_LISTENER,
        REMOVE_LISTENER,

        INIT_EVENT_LISTENER_IN_MANAGER,
        INIT_GAME,

        INIT_UI_PANEL,
        TOUCH_PANEL,
        UPDATE_IS_BGM_MUTE,
        UPDATE_IS_EFFECT_MUTE,
        UPDATE_DB_IS_BUY_NO_ADS,
        UPDATE_DB_IS_BUY_DOUBLE_COIN,
        UPDATE_DB_VISIT_COUNT,
        UPDATE_DB_COMPLATE_TUTORIAL,

        UPDATE_DB_NOW_COIN,
        UPDATE_DB_BEST_STAGE,
        UPDATE_DB_BALL_LEVEL,
        UPDATE_DB_NOW_BALL_DECK,
        UPDATE_DB_IS_GOT_HIDDEN_COIN,
        UPDATE_DB_IS_SHOW_NEW_BALL,
        UPDATE_DB_IS_COMPLATE_5_BALL_DECK,

        CAMERA_SHAKE,
        BALL_PARTICLE,
        BLOCK_BREAK_PARTICLE,
        CLEAR_BALL_PARTICLE,

        /// <summary>
        /// The touch panel expects the new ball's GameObject as param and caches its body and
        /// transform.
        /// </summary>
        SET_NOW_BALL,
        GAME_OVER,
        /// <summary>
        /// Carries a bool: true enables aiming in the touch panel, which posts false after each
        /// shot.
        /// </summary>
        READY_SHOT,
        DIE_BALL,

        CREATE_BLOCK_HP_TEXT,
        ADD_SCORE,

        NEXT_BALL_UI,
        NEXT_BALL_GAME_FLOW,

        CHANGE_COUNT_CREATE_BALL,
        CHANGE_COUNT_ADD_BALL_COUNT,

        CREATE_GET_COIN_PARTICLE,
        ADD_IN_AND_OUT,
        REMOVE_IN_AND_OUT,
        PLAY_IN_AND_OUT,

        SET_BALL_LIST,
        INIT_BALL_LIST,
        INIT_STAGE_HP,
        CLEAR_STAGE,
        SET_CAMERA_RANGE,

        SET_COIN_UI_TRANS,
        GAIN_COIN,

        CLICK_START_GAME,
        /// <summary>
        /// Posted by the touch panel with true for a layer-11 shot and false otherwise.
        /// </summary>
        BLOCK_TRIGGER_CONTROL,

        /// <summary>
        /// Carries the Vector2 force just applied to a layer-12 ball.
        /// </summary>
        SHOT_RELAY_BALL,

        CREATE_SPLASH,

        CREATE_COPY_BALL,

        CONVERT_BALL_DECK_LIST,

        REMOVE_TITLE_BACK_BALL,

        VIDEO_REWARD,
        TUTORIAL_READY_1,
        TUTORIAL_READY_1_2,
        TUTORIAL_READY_2,
        TUTORIAL_READY_3,

        INIT_BALL_BOUNCE_TO_OBJECT,

        END_INTERSTITIAL,

        BUY_COIN,

        RETURN_BALL,
        SET_BALL_INFO,
        /// <summary>
        /// Posted with false by the touch panel at launch.
        /// </summary>
        INACTIVE_BALL_INFO,

        INIT_STAGE_BEFORE,

        DIE_REVIVE,

        BUY_IN_APP_BALL_ACTIVE,
        BUY_NO_ADS,
        BUY_DOUBLE_COIN,

        BALL_INACTIVE,

        UPGRADE_BALL,

        ONE_MORE_PLAY,

        BREAK_BLOCK
    }
}
