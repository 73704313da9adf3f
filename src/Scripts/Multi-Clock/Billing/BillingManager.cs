/*
 * Keeps the store state: prices of clk and img products and the set of owned SKUs, reached through
 * static methods on the single Instance and fed by events that SettingsActivityListenner routes
 * from Android. A load runs PrepareForStoreInventoryInfo, then PrepareProductListing and
 * MarkSkuAsOwned per item, then FinishLoadingStoreInventoryInfo. PurchaseItem allows one pending
 * request, which DeliverPurchaseResult completes by running the stored callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BillingManager : MonoBehaviour {

    public static BillingManager Instance;

    [HideInInspector]
    public bool StoreLoaded = false;

    public SortedDictionary<string, string> Skus_Clocks;
    public SortedDictionary<string, string> Skus_StockImagePacks;
    public SortedDictionary<string, string> Skus_Owned;

    private SimpleCallback simple_callback;
    private bool waiting_flag;

    void Start()
    {
        // A second copy destroys its own GameObject so only the first remains as Instance.
        if (Instance != null)
        {
            Destroy(this.gameObject);
            return;
        }
        else
        {
            Skus_Clocks = new SortedDictionary<string, string>();
            Skus_StockImagePacks = new SortedDictionary<string, string>();
            Skus_Owned = new SortedDictionary<string, string>();
            StoreLoaded = false;
            waiting_flag = false;
            simple_callback = null;
            Instance = this;
            // These two are owned from the start and are re-added on every reset in
            // PrepareForStoreInventoryInfo.
            MarkSkuAsOwned("clock_default");
            MarkSkuAsOwned("img_free");
        }

    }

    public static void MarkSkuAsOwned(string sku)
    {
        // Add throws on a duplicate key or a missing Instance; the catch swallows it, so marking a
        // SKU twice leaves one entry.
        try
        {
            Instance.Skus_Owned.Add(sku, sku);
        }
        catch (System.Exception) { }
    }

    public static void RevokeSku(string sku)
    {
        try
        {
            Instance.Skus_Owned.Remove(sku);
        }
        catch(System.Exception){}
    }

    /// <summary>
    /// The first three characters pick the table; other prefixes are dropped, a SKU shorter than
    /// three characters throws, and Add throws on a SKU already listed.
    /// </summary>
    public static void PrepareProductListing(string sku, string price)
    {
        switch (sku.Substring(0, 3))
        {
            case "clk":
                {
                    Instance.Skus_Clocks.Add(sku, price);
                }
                break;
            case "img":
                {
                    Instance.Skus_StockImagePacks.Add(sku, price);
                }
                break;
        }
    }

    public static string GetPriceForSku(string sku)
    {
        string ret = string.Empty;

        switch (sku.Substring(0, 3))
        {
            case "clk":
                {
                    Instance.Skus_Clocks.TryGetValue(sku, out ret);
                }
                break;
            case "img":
                {
                    Instance.Skus_StockImagePacks.TryGetValue(sku, out ret);
                }
                break;
        }

        // TryGetValue sets ret to null on a miss, so this turns both an unknown SKU and an unknown
        // prefix into an empty string.
        return ret ?? string.Empty;
    }

    public static bool IsSkuOwned(string sku)
    {
        return Instance.Skus_Owned.ContainsKey(sku);
    }

    public static void PrepareForStoreInventoryInfo()
    {
        Instance.StoreLoaded = false;
        Instance.Skus_Clocks.Clear();
        Instance.Skus_StockImagePacks.Clear();
        Instance.Skus_Owned.Clear();

        MarkSkuAsOwned("clock_default");
        MarkSkuAsOwned("img_free");
    }

    public static void FinishLoadingStoreInventoryInfo(bool IsSuccessful)
    {
        Instance.StoreLoaded = IsSuccessful;
        GiraffeUIManager.NotifyDoneCheckingBilling();
    }

    public static void PurchaseItem(string sku, SimpleCallback callback)
    {
        // While a purchase is pending, further calls return at once and their callback is never
        // stored or run.
        if(Instance.waiting_flag)
        {
            return;
        }

        Instance.simple_callback = callback;
        Instance.waiting_flag = true;
        AndroidRelay.CallAndroidFunction("BillingPurchase", sku);
    }

    public static void DeliverPurchaseResult(string result)
    {
        // "0" marks failure; any other value is added as the SKU bought.
        if(!result.Equals("0"))
        {
            Instance.Skus_Owned.Add(result, result);
        }

        if (Instance.simple_callback != null)
        {
            Instance.simple_callback(result);
        }

        // Cleared after the callback, so a purchase started from inside the callback is ignored.
        Instance.waiting_flag = false;
    }

    public static void NotifyDisconnect()
    {
        // The SKU tables are kept; only the loaded flag drops.
        Instance.StoreLoaded = false;
    }

    public void ClickBuyProVersion()
    {
        AndroidRelay.CallAndroidFunction("RequestGetFullVersion", "yes");
    }

    public delegate void SimpleCallback(string message);
}
