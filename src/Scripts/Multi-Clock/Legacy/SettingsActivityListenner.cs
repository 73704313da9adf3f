/*
 * Receives named string events from the Android side through uLiveWallpaper's CustomEventReceived
 * and routes each one to the UI, the save menus, billing, ads or legacy theme import. Image data
 * reaches SettingsManager_Scene one frame later through a coroutine. Pro status switches premium
 * flags on menus and AdManager and grants or revokes the pro SKUs. Save, cancel and clear clicks
 * go to the clock or scene save menu chosen by SetSavePartner.
 */
using UnityEngine;
using System.Collections;
using System;
using MiviRo;

public class SettingsActivityListenner : MonoBehaviour {

	public MenuSave MSave;
	public MenuSceneSave MSceneSave;
	public AdManager AM;
    public PersistenceManager PM;

    /// <summary>
    /// Defaults to ClockSave, the enum's first value, until SetSavePartner is called.
    /// </summary>
    private AndroidSavePartner save_partner;

	void Start () {
		LostPolygon.uLiveWallpaper.LiveWallpaper.CustomEventReceived += CustomEventReceiver;
	}

	void CustomEventReceiver (string eventName, string eventData)
	{

        Debug.Log("EVENT NAME: " + eventName);

        if (eventName.Equals("show_menu"))
		{
			GiraffeUIManager.SInstance.ShowMenuMessage();
		}
		else if (eventName.Equals("hide_menu"))
		{
			GiraffeUIManager.SInstance.HideMenuMessage();
		}
		else if(eventName.Equals("return_image"))
		{
			StartCoroutine(DelayedDecode(eventData, false));
		}
		else if(eventName.Equals("return_image_thumb"))
		{
			StartCoroutine(DelayedDecode(eventData, true));
		}
		else if(eventName.Equals("power_overwhelming"))
		{
			// Only the exact data "OK" grants pro; anything else revokes it, and in both cases the
			// UI learns that the pro check is done.
			if(eventData.Equals("OK"))
			{
				PowerOverwhelming();
			}else
			{
				Powerless();
			}

			GiraffeUIManager.NotifyDoneCheckingPro();
		}
		else if(eventName.Equals("click_save"))
		{
			if(save_partner == AndroidSavePartner.ClockSave)
			{
				// The first two characters are flags, true when "1", and the rest is the name;
				// "10MyClock" gives true, false, "MyClock". The scene save skips the flags too,
				// and data shorter than two characters throws.
				MSave.ClickSaveFromAndroid((eventData.Substring(0,1).Equals("1")), (eventData.Substring(1,1).Equals("1")), eventData.Substring(2, eventData.Length-2));
			}else
			{
				MSceneSave.ClickSaveFromAndroid(eventData.Substring(2, eventData.Length-2));
			}
		}
		else if(eventName.Equals("click_cancel"))
		{
			if(save_partner == AndroidSavePartner.ClockSave)
			{
				MSave.ClickCancelFromAndroid();
			}else
			{
				MSceneSave.ClickCancelFromAndroid();
			}
		}
		else if(eventName.Equals("click_clear"))
		{
			if(save_partner == AndroidSavePartner.ClockSave)
			{
				MSave.ClickClearFromAndroid();
			}else
			{
				MSceneSave.ClickClearFromAndroid();
			}
		}
		else if(eventName.Equals("back_pressed"))
		{
			GiraffeUIManager.NotifyBackPressed();
		}
		else if(eventName.Equals("activity_destroy"))
		{
			// Closing the Android activity tears down menus, frees clock and unused assets, resets
			// the focus offset and marks the store not loaded until the next billing load.
			GiraffeUIManager.CleanMenus();

			GiraffeUIManager.EndLoadLock(GiraffeUIManager.SInstance.MEmpty);
			ClockManager.CleanForPerformance();
			Resources.UnloadUnusedAssets();
			ClockManager.ResetFocusOffsetToZero();
			BillingManager.NotifyDisconnect();
		}
		else if(eventName.Equals("result_fail"))
		{
			GiraffeUIManager.EndLoadLock(GiraffeUIManager.SInstance.MMain);
			AndroidRelay.PostToast("Request FAILED");
		}

        /*      BILLING        */
        else if(eventName.Equals("billing_start_connecting"))
        {
            BillingManager.PrepareForStoreInventoryInfo();
        }
        else if(eventName.Equals("billing_items_available"))
        {
            // Data is "sku,price", split at the first comma: "clk_x,1.99" gives sku "clk_x" and
            // price "1.99". Without a comma IndexOf gives -1 and Substring throws.
            BillingManager.PrepareProductListing(eventData.Substring(0,eventData.IndexOf(",")), eventData.Substring(eventData.IndexOf(",")+1));
        }
        else if(eventName.Equals("billing_items_owned"))
        {
            BillingManager.MarkSkuAsOwned(eventData);
        }
        else if(eventName.Equals("billing_end_connecting"))
        {
            // "0" means success; any other code leaves StoreLoaded false.
            BillingManager.FinishLoadingStoreInventoryInfo(eventData.Equals("0"));
        }
        else if(eventName.Equals("billing_purchase_response"))
        {
            BillingManager.DeliverPurchaseResult(eventData);
        }
        else if(eventName.Equals("ad_question_response"))
        {
            AM.RespondToAdRequest(eventData.Equals("yes"));
        }
        else if(eventName.Equals("ad_end_show"))
        {
            AM.NotifyEndOfAdShow();
        }   
        else if(eventName.Equals("old_preference_data"))
        {
            // Repaints the current clock from the old colour string, persists the result, tells
            // Android the check is over and records u_old_prefs as 1.
            LegacyColorSchemeConverter.PaintHypnoClockFromString(eventData);
            PM.SavePersistentState();
            AndroidRelay.CallAndroidFunction("SignalEndOldThemeCheck");
            PlayerPrefs.SetInt("u_old_prefs", 1);
            PlayerPrefs.Save();
        }
        else if(eventName.Equals("old_preference_txt_files"))
        {
            // An empty path means there are no old save files; only a non-empty one is passed to
            // the UI.
            if(eventData.Equals(string.Empty))
            {
                //Do nothing
            }
            else
            {
                GiraffeUIManager.SInstance.NotifyOldSavesPath(eventData);
            }
        }
    }

    IEnumerator DelayedImageNotify()
    {
        yield return null;
        SettingsManager_Scene.NotifyImageReady();        
    }

    IEnumerator DelayedDecode(string eventData, bool isThumb)
    {
        yield return null;
        SettingsManager_Scene.ReceiveStringImage(eventData, isThumb);
    }

    /// <summary>
    /// Grants both pro SKUs locally and sets is_powerful on the gallery, the scene load menu and
    /// AdManager, which keeps IsItTimeForAd false.
    /// </summary>
    void PowerOverwhelming()
    {
        GiraffeUIManager.SInstance.MMain.GetComponent<MenuMain>().PremiumToggle(true);
        BillingManager.MarkSkuAsOwned("clk_pro");
        BillingManager.MarkSkuAsOwned("img_pro");
        GiraffeUIManager.SInstance.MClockGallery.GetComponent<MenuClockGallery>().is_powerful = true;
		GiraffeUIManager.SInstance.MSceneLoad.GetComponent<MenuSceneLoad>().is_powerful = true;
		AM.is_powerful = true;
    }

    /// <summary>
    /// Reverses PowerOverwhelming; removing a SKU that is not owned does nothing.
    /// </summary>
    void Powerless()
    {
        GiraffeUIManager.SInstance.MMain.GetComponent<MenuMain>().PremiumToggle(false);
		BillingManager.RevokeSku("clk_pro");
		BillingManager.RevokeSku("img_pro");
		GiraffeUIManager.SInstance.MClockGallery.GetComponent<MenuClockGallery>().is_powerful = false;
		GiraffeUIManager.SInstance.MSceneLoad.GetComponent<MenuSceneLoad>().is_powerful = false;
		AM.is_powerful = false;
    }

	public void SetSavePartner(AndroidSavePartner AndroidPartner)
	{
		this.save_partner = AndroidPartner;
	}

	public enum AndroidSavePartner
	{
		ClockSave,SceneSave
	}
}
