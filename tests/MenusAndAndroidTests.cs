/*
 * Checks the main menu buttons and the effect of each custom event the Android side sends through
 * LiveWallpaper: hiding and showing the menu, activity teardown, request failure, billing and
 * purchases, the pro flag, ads, and the import of old preference colours and theme files. Events
 * go in either as host event commands or through direct LiveWallpaper.SendCustomEvent calls. The
 * calls the program makes back appear in the output as lines starting with android:. OldColours
 * builds the legacy colour text, and Old gives the colour that the same index should become, so
 * migrated parts can be compared.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using LostPolygon.uLiveWallpaper;
using MiviRo;
using UnityEngine;
using Xunit;

// The main menu and the Android messages, performance, the store bridge, ads, legacy migration.
public class MenusAndAndroidTests : HostTest
{
	GiraffeUIManager UI { get { return GiraffeUIManager.SInstance; } }

	/// <summary>
	/// Read on each use, so after a new Start or a clock change it gives the clock now on show.
	/// </summary>
	ClockActual Clock { get { return ClockManager.Instance.ClockCurrent; } }

	static int Count(string text, string part)
	{
		// Splitting on part gives one more piece than there are matches: "a,b,a" split on "a"
		// gives three pieces, so the count is 2.
		return text.Split(part).Length - 1;
	}

	// An old colour string: Name{R+G+B+...} with 16 colours, colour i = (k*i, 2k*i, 3k*i) mod 256.
	static string OldColours(string name, int k)
	{
		// With k = 9, colour 1 is 9+18+27 and colour 15 is 135+14+149, since 270 % 256 = 14 and
		// 405 % 256 = 149; colour 0 is 0+0+0 for any k.
		return name + "{" + string.Join("+", Enumerable.Range(0, 16).Select(i => (k * i % 256) + "+" + (2 * k * i % 256) + "+" + (3 * k * i % 256))) + "}";
	}

	static Color Old(int k, int i)
	{
		// The colour that index i should turn into, each component divided by 255: Old(9, 1) = (9,
		// 18, 27) / 255.
		return new Color((k * i % 256) / 255f, (2 * k * i % 256) / 255f, (3 * k * i % 256) / 255f);
	}

	// What AdManager's 180 s wait ends with (it measures the system clock, which tests do not wait for).
	void WaitIsOver()
	{
		// Sets the private ad_flag through reflection; the name must match the field in AdManager,
		// or GetField returns null and SetValue throws.
		typeof(AdManager).GetField("ad_flag", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(UI.AM, true);
	}

	[Fact]
	public void AFreeUserSeesTheAdTextTheButtonAsksForTheFullVersionExitAndBackFlagExit()
	{
		Start();
		MenuMain main = UI.MMain.GetComponent<MenuMain>();
		// A free user sees the ad text and not the eye.
		Assert.True(main.GOAdText.activeInHierarchy);
		Assert.False(main.GOEye.activeInHierarchy);

		string said = Run("call MenuMain.ClickAdOrPreview", "call MenuMain.ClickExit", "event back_pressed");

		Assert.Contains("android: RequestGetFullVersion(yes)", said);
		// ClickExit and the back press on the main menu each send FlagExit, and the main menu
		// stays shown.
		Assert.Equal(2, Count(said, "android: FlagExit()"));
		Assert.True(UI.MMain.gameObject.activeInHierarchy);
	}

	[Fact]
	public void EachMainMenuButtonOpensItsMenuAndBackReturns()
	{
		Start();
		string[] clicks = { "ClickClockGallery", "ClickLayout", "ClickClockStudio", "ClickSceneStudio" };
		RectTransform[] menus = { UI.MClockGallery, UI.MLayout, UI.MClockStudio, UI.MSceneStudio };
		for (int i = 0; i < clicks.Length; i++)
		{
			// Each button opens its menu within two frames, and a back press returns to the main
			// menu.
			Run("call MenuMain." + clicks[i], "frames 2");
			Assert.True(menus[i].gameObject.activeInHierarchy, clicks[i]);
			Run("event back_pressed", "frames 2");
			Assert.True(UI.MMain.gameObject.activeInHierarchy, clicks[i]);
		}

		// Performance opens a panel inside the main menu, not a menu of its own.
		Run("call MenuMain.ClickPerformance", "frames 3");

		Assert.True(UI.MMain.GetComponent<MenuMain>().RTPerformance.gameObject.activeInHierarchy);
	}

	[Fact]
	public void AProUsersEyeOpensTheFullscreenPreviewAndBackReturns()
	{
		Start();
		// PremiumToggle(true) switches the main menu to the pro state, where the button opens the
		// preview.
		UI.MMain.GetComponent<MenuMain>().PremiumToggle(true);

		Assert.DoesNotContain("RequestGetFullVersion", Run("call MenuMain.ClickAdOrPreview"));
		Assert.True(UI.MFullscreenPreview.gameObject.activeInHierarchy);
		Run("event back_pressed");
		Assert.True(UI.MMain.gameObject.activeInHierarchy);
	}

	[Fact]
	public void HideMenuShowsTheSavedPaintAndShowMenuBringsTheUnsavedPaintBackEvenAfterASecondHide()
	{
		Start();
		Color saved = Clock.Groups[0].Parts[0].GetColor();
		// Red is picked for the Hour Wheel but not saved.
		Run("call MenuMain.ClickClockStudio", "call MenuClockStudio.ClickPainter", "frames 2", "click Hour Wheel", "call GiraffeSimpleColorPickerController.PickColor 1 0 0");

		// Hiding turns off the UI and puts the saved colour back on the clock.
		Run("event hide_menu");
		Assert.False(UI.GOUI.activeSelf);
		Assert.Equal(saved, Clock.Groups[0].Parts[0].GetColor());
		// A second hide before the show must not overwrite the kept red, which the show brings
		// back together with the paint menu.
		Run("event hide_menu", "event show_menu");

		Assert.True(UI.MStudioPaint.gameObject.activeInHierarchy);
		Assert.Equal(new Color(1f, 0f, 0f), Clock.Groups[0].Parts[0].GetColor());
	}

	[Fact]
	public void HideMenuPutsBackWhatTheGalleryBackgroundAndSceneLoadMenusPreview()
	{
		Start();
		// The gallery previews clk_skeleton; hiding shows the default clock, and showing brings
		// the preview back.
		Run("call MenuMain.ClickClockGallery", "call MenuClockGallery.ClickNext", "event hide_menu");
		Assert.Equal("clock_default", Clock.GetSku());
		Run("event show_menu");
		Assert.Equal("clk_skeleton", Clock.GetSku());

		Run("call MenuClockGallery.ClickRevert", "call MenuMain.ClickSceneStudio", "click BgImage", "click Feature", "click Beach", "event hide_menu");
		Assert.Null(SettingsManager_Scene.Instance.Background.sprite);
		Run("event show_menu");
		Assert.NotNull(SettingsManager_Scene.Instance.Background.sprite);

		// Sea is saved from the current scene data, which holds the Beach preview, so loading it
		// later shows a sprite.
		SceneThemeManager.SaveSceneTheme("Sea", SettingsManager_Scene.Instance.GetData());
		UI.MSceneLoad.GetComponent<MenuSceneLoad>().is_powerful = true;
		// Revert clears the background, then Sea is loaded as a preview before the hide.
		Run("call MenuSceneBackground.ClickRevert", "frames 2", "call MenuSceneStudio.ClickLoad", "click Sea", "event hide_menu");
		Assert.Null(SettingsManager_Scene.Instance.Background.sprite);
		Run("event show_menu");
		Assert.NotNull(SettingsManager_Scene.Instance.Background.sprite);
	}

	[Fact]
	public void ActivityDestroyEmptiesTheListsShowsTheEmptyMenuResetsTheFocusAndDisconnectsTheStore()
	{
		Start();
		Run("call MenuMain.ClickClockStudio", "call MenuClockStudio.ClickPainter", "frames 2", "click Hour Wheel");
		MenuStudioPainter painter = UI.MStudioPaint.GetComponent<MenuStudioPainter>();

		// Teardown empties the painter's list, shows the empty menu, resets the clock holder scale
		// to one and unloads the store.
		Run("event activity_destroy", "frames 1");

		Assert.Equal(0, painter.RTListParentPort.childCount);
		Assert.True(UI.MEmpty.gameObject.activeInHierarchy);
		Assert.Equal(Vector3.one, ClockManager.Instance.ClockHolder.localScale);
		Assert.False(BillingManager.Instance.StoreLoaded);
	}

	[Fact]
	public void AFailedRequestEndsTheLoadLockOnTheMainMenuWithAToast()
	{
		Start();
		Run("call MenuMain.ClickLayout");
		// The load lock is started by hand, so the Apply click after it is refused.
		GiraffeUIManager.StartLoadLock();
		Assert.Contains("refused: the load lock is shown", Run("call MenuSettingsLayout.ClickApply"));

		// result_fail shows a toast, takes the lock down and returns to the main menu.
		Assert.Contains("android: RequestToast(Request FAILED)", Run("event result_fail"));
		Assert.False(UI.RTLoadLock.gameObject.activeSelf);
		Assert.True(UI.MMain.gameObject.activeInHierarchy);
	}

	[Fact]
	public void AppliedQualityIsKeptForTheNextStartAndRevertPutsItBack()
	{
		Start();
		// Quality -2 sets masterTextureLimit to 2, and AA 2 sets 4 samples.
		Run("call MenuMain.ClickPerformance", "call MenuPerformance.OnValueChangedQuality -2", "call MenuPerformance.OnValueChangedAA 2", "call MenuPerformance.ClickApply");
		Assert.Equal(2, QualitySettings.masterTextureLimit);
		Assert.Equal(4, QualitySettings.antiAliasing);

		// After a restart the applied values are in force again, and the slider shows -2.
		Start();
		Assert.Equal(2, QualitySettings.masterTextureLimit);
		Assert.Equal(4, QualitySettings.antiAliasing);
		Run("call MenuMain.ClickPerformance");
		Assert.Equal(-2f, UI.MMain.GetComponent<MenuMain>().RTPerformance.GetComponent<MenuPerformance>().SQuality.value);
		// Revert puts back the applied values, not the 0 and 3 just chosen.
		Run("call MenuPerformance.OnValueChangedQuality 0", "call MenuPerformance.OnValueChangedAA 3", "call MenuPerformance.ClickRevert");
		Assert.Equal(2, QualitySettings.masterTextureLimit);
		Assert.Equal(4, QualitySettings.antiAliasing);
	}

	[Fact]
	public void ListedPricesShowInTheGalleryAndBackgroundAndAnUnpaidPurchaseLeavesThePackUnowned()
	{
		Start();
		// The store connects, lists two prices and finishes with code 0.
		Run("event billing_start_connecting 0", "event billing_items_available clk_skeleton,$1.99", "event billing_items_available img_space,$0.99", "event billing_end_connecting 0");
		Run("call MenuMain.ClickClockGallery", "call MenuClockGallery.ClickNext");
		// The gallery's second clock shows the price listed for clk_skeleton, and the background
		// menu two pages on shows the price of img_space.
		Assert.Contains("Price \"$1.99\"", Run("show BuyGroup"));
		Run("call MenuClockGallery.ClickRevert", "call MenuMain.ClickSceneStudio", "click BgImage", "call MenuSceneBackground.ClickNextPage", "call MenuSceneBackground.ClickNextPage");
		Assert.Contains("Price \"$0.99\"", Run("show BuyGroup"));

		// Buying sends the purchase, which ends unpaid and leaves img_space unowned.
		string said = Run("click Buy", "frames 2");

		Assert.Contains("android: BillingPurchase(img_space)", said);
		Assert.Contains("android: RequestToast(Transaction incomplete.)", said);
		Assert.False(BillingManager.IsSkuOwned("img_space"));
	}

	[Fact]
	public void AStoreRestartDropsPurchasesAndAFailedEndLeavesTheStoreUnloaded()
	{
		Start();
		// DeliverPurchaseResult marks clk_skeleton owned without going through the store.
		BillingManager.DeliverPurchaseResult("clk_skeleton");
		Assert.True(BillingManager.IsSkuOwned("clk_skeleton"));

		// A new connection clears bought skus, and an end code of 3 leaves the store unloaded,
		// while clock_default and img_free stay owned.
		Run("event billing_start_connecting 0", "event billing_end_connecting 3");

		Assert.False(BillingManager.IsSkuOwned("clk_skeleton"));
		Assert.True(BillingManager.IsSkuOwned("clock_default") && BillingManager.IsSkuOwned("img_free"));
		Assert.False(BillingManager.Instance.StoreLoaded);
		Run("call MenuMain.ClickClockGallery", "call MenuClockGallery.ClickNext");
		// With the store unloaded, Buy sends nothing to Android.
		Assert.DoesNotContain("BillingPurchase", Run("click Buy"));
	}

	[Fact]
	public void ARevokedProClockOnShowIsRevertedByTheOwnershipCheck()
	{
		Start();
		// power_overwhelming with OK turns on the pro state, which lets the gallery show clk_pro.
		LiveWallpaper.SendCustomEvent("power_overwhelming", "OK");
		Run("call MenuMain.ClickClockGallery", "call MenuClockGallery.ClickNext");
		Assert.Equal("clk_pro", Clock.GetSku());

		// NO revokes the pro state, and the clock on show returns to the default at once, with no
		// menu step.
		LiveWallpaper.SendCustomEvent("power_overwhelming", "NO");

		Assert.Equal("clock_default", Clock.GetSku());
	}

	[Fact]
	public void AfterTheWaitAMenuAsksForAnAdAndWithNoneReadyTheHouseAdCountsDownAndEnds()
	{
		Start();
		AdManager ad = UI.AM;
		// Ends the 180 s wait, so the next menu opening asks for an ad.
		WaitIsOver();

		// No ad is ready, so the house ad starts counting at 3.
		Assert.Contains("android: IsAdReady()", Run("call MenuMain.ClickLayout", "frames 1"));
		Assert.Equal("3", ad.TAdTimer.text);
		// Leaving the menu asks nothing again; the count steps to 2 after 30 frames and to 1 after
		// 60.
		Assert.DoesNotContain("IsAdReady", Run("call MenuSettingsLayout.ClickRevert", "frames 30"));
		Assert.Equal("2", ad.TAdTimer.text);
		Run("frames 30");
		Assert.Equal("1", ad.TAdTimer.text);
		Assert.False(ad.GOEnd.activeSelf);
		// Thirty-two more frames bring the end button and hide the count text.
		Run("frames 32");
		Assert.True(ad.GOEnd.activeSelf);
		Assert.False(ad.GOCountText.activeSelf);
		// wait 12 lets the house ad close on its own, and the wait starts over, so the next menu
		// opening asks nothing.
		Run("wait 12");

		Assert.False(ad.GOHouseAd.activeSelf);
		Assert.DoesNotContain("IsAdReady", Run("call MenuMain.ClickLayout"));
	}

	[Fact]
	public void ClosingTheHouseAdEndsItAtOnce()
	{
		Start();
		// A no to the ad question starts the house ad.
		Run("event ad_question_response no", "frames 1");
		Assert.True(UI.AM.GOHouseAd.activeSelf);

		// Closing the house ad after four seconds ends it at once, so IsShowingAd turns false.
		Run("wait 4", "call AdManager.ClickEndHouseAd");

		Assert.False(UI.AM.GOHouseAd.activeSelf);
		Assert.False(UI.AM.IsShowingAd());
	}

	[Fact]
	public void AProUserIsNeverAskedForAnAd()
	{
		Start();
		// Even with the wait over, the pro state stops the ad request.
		WaitIsOver();
		LiveWallpaper.SendCustomEvent("power_overwhelming", "OK");

		Assert.DoesNotContain("IsAdReady", Run("call MenuMain.ClickLayout"));
	}

	[Fact]
	public void OldPreferenceColoursPaintTheClockAreSavedAndMarkedDone()
	{
		Start();
		// The old colours are applied, saved and marked done with u_old_prefs = 1, and Android is
		// told the check has ended.
		string said = Run("event old_preference_data " + OldColours("Old", 9), "frames 4");

		Assert.Contains("android: SignalEndOldThemeCheck()", said);
		Assert.Equal(1, PlayerPrefs.GetInt("u_old_prefs"));
		Start();
		// The mapping checked here: colour 1 goes to group 0's second part, colour 7 to group 6's
		// first part, and colour 15 to group 7's third part, each kept across the restart.
		Assert.Equal(Old(9, 1), Clock.Groups[0].Parts[1].GetColor());
		Assert.Equal(Old(9, 7), Clock.Groups[6].Parts[0].GetColor());
		Assert.Equal(Old(9, 15), Clock.Groups[7].Parts[2].GetColor());
	}

	[Fact]
	public void OldThemeFilesBecomeThemesOfTheCurrentClockAndLeaveTheLiveClockAsItWas()
	{
		Start();
		string old = Path.Combine(Data, "old");
		Directory.CreateDirectory(old);
		File.WriteAllText(Path.Combine(old, "a.txt"), OldColours("Sunset", 3));
		File.WriteAllText(Path.Combine(old, "b.txt"), OldColours("Ocean", 7));
		// The live colour of group 6 is kept to show that the import leaves the clock alone.
		Color live = Clock.Groups[6].GetColor();

		// An event with no path prints no error.
		Assert.DoesNotContain("error", Run("event old_preference_txt_files"));
		Run("event old_preference_txt_files " + old, "frames 2");

		Assert.Equal(live, Clock.Groups[6].Parts[0].GetColor());
		// Each file becomes a theme of the Classic clock under the name before its braces, not the
		// file name.
		Assert.Equal(new[] { "Ocean", "Sunset" }, ThemeManager.GetThemesForClock("Classic").OrderBy(n => n));
		ThemeManager.LoadTheme("Ocean", "Classic", false, false);
		// Loading Ocean paints group 6's first part with colour 7 of k = 7, which is (49, 98, 147)
		// / 255.
		Assert.Equal(Old(7, 7), Clock.Groups[6].Parts[0].GetColor());
	}
}
