/*
 * Internal record pairing a game id with icon and store URL strings.
 */
using UnityEngine;

namespace Percent.Badge
{
    public struct BadgeData
    {
        internal int gameId;
        internal string iconUrl;
        internal string storeUrl;
    }
}
