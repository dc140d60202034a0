namespace ZennoVia.EnumList
{
    /// <summary>
    /// The side of the field an O_RangeForGhost guards (its dirType).
    /// </summary>
    public enum GHOST_TYPE
    {
        LEFT,
        TOP,
        RIGHT
    }
}
