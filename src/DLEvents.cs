/// <summary>
/// Names of the UI events sent through Messenger. They share one table with the events named by
/// string literals, so every value here differs from those too.
/// </summary>
public static class DLEvents
{
    public const string UI_ADD_GOLD = "ui-add-gold";
    public const string UI_CUT_GOLD = "ui-cut-gold";
    public const string UI_UPDATE_GEM_AMOUNT = "ui-update-gem-amount";
    public const string UI_PREMIUM_USER = "ui-premium-user";
    public const string UI_UPGRADES = "ui-upgrades";
    public const string UI_START_MISSION = "ui-start-mission";
    public const string UI_END_MISSION = "ui-end-mission";
    public const string UI_NEW_TIP_SHOW = "ui-new-tip-show";
    public const string UI_NEW_TIP_HIDE = "ui-new-tip-hide";
    public const string UI_TIME_MACHINE_NEW_CARD_TIP = "ui-time-machine-new-card-tip";
    public const string UI_SWITCH_BUY_CUBE_BUTTON = "ui-switch-buy-cube-button";
    public const string UI_ADS_TIME_OVER = "ui-ads-time-over";
    public const string UI_AUTO_MERGE_SWITCH = "ui-auto-merge-switch";
    public const string UI_AUTO_MERGE_UNLOCKED = "ui-auto-merge-unlocked";
    public const string UI_DOUBLE_SPEED_UNLOCKED = "ui-double-speed-unlocked";
    public const string UI_DOUBLE_ATTACK = "ui-double-attack";
    public const string UI_NEW_ENEMY = "ui-new-enemy";
    public const string UI_DELETE_ENEMY = "ui-delete-enemy";
    public const string UI_FLUSH_CARD_SHOP = "ui-flush-card-shop";
    public const string UI_UPDATE_CARD_LIST = "ui-update-card-list";
}
