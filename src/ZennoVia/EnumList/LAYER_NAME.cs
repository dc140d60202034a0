namespace ZennoVia.EnumList
{
    /// <summary>
    /// Physics layers of the legendary balls that O_Ball tells apart; 11, 12 and 13 (ghost, relay,
    /// splash) are compared as plain numbers elsewhere, so these stay clear of them.
    /// </summary>
    public enum LAYER_NAME
    {
        REVIVE_BALL = 14,
        MONEY_BALL = 15,
        COPY_BALL = 16
    }
}
