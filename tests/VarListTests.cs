using UnityEngine;
using Xunit;

public class VarListTests
{
    static void Same(Color expected, Color actual)
    {
        Assert.Equal(expected.r, actual.r, 3);
        Assert.Equal(expected.g, actual.g, 3);
        Assert.Equal(expected.b, actual.b, 3);
    }

    [Fact]
    public void BlockColourBandsBlendByHp()
    {
        Color first = new Color(229 / 255f, 188 / 255f, 57 / 255f), third = new Color(68 / 255f, 156 / 255f, 216 / 255f);
        Color fourth = new Color(155 / 255f, 50 / 255f, 204 / 255f), last = new Color(214 / 255f, 30 / 255f, 30 / 255f);
        // Bands of 10 while fullHp is at most 50: hp 25 of 30 lies halfway between bands 2 and 3.
        Same(Color.Lerp(third, fourth, 0.5f), VarList.GetBlockColor(25, 30));
        Same(first, VarList.GetBlockColor(0, 30));
        // Past 50, the band is fullHp / 5, and a full block shows the last colour.
        Same(last, VarList.GetBlockColor(100, 100));
        Same(third, VarList.GetBlockColor(40, 100));
    }
}
