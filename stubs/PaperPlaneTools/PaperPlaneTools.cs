// Stand-in for the PaperPlaneTools rate-box plug-in: its types only.
using UnityEngine;

namespace PaperPlaneTools
{
    public class Alert { }

    public class RateBoxPrefabScript : MonoBehaviour { }
}
