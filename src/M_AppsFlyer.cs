/*
 * Keeps the first M_AppsFlyer as the shared Instance and turns a purchase into one af_purchase
 * rich event for AppsFlyer, with the product, price and category under their af_ keys.
 */
using System.Collections.Generic;
using UnityEngine;

public class M_AppsFlyer : MonoBehaviour
{
    private static M_AppsFlyer instance = null;

    public static M_AppsFlyer Instance
    {
        get { return instance; }
        // Assignments are ignored, so only Awake sets the instance.
        set { }
    }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            // Removes only the extra component, not its GameObject.
            DestroyImmediate(this);
        }
    }

    /// <summary>
    /// Sends one purchase event: the product, its price and its category.
    /// </summary>
    public void TrackRichEvent(string product, string price, string category)
    {
        Dictionary<string, string> values = new Dictionary<string, string>();
        values.Add("af_content_id", product);
        values.Add("af_revenue", price);
        values.Add("af_content_type", category);
        AppsFlyer.trackRichEvent("af_purchase", values);
    }
}
