// Stand-in for Boomlagoon's JSON object: string values by key.
using System.Collections.Generic;

namespace Boomlagoon.JSON
{
    public class JSONObject
    {
        readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public string GetString(string key)
        {
            string value;
            return values.TryGetValue(key, out value) ? value : null;
        }
    }
}
