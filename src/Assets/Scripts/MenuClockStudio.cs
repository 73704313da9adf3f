/*
 * Handles the clock studio menu's buttons, each switching menus through GiraffeUIManager.ShowMenu.
 * Styler and painter first have ClockManager load that editor for the current clock. Save and load
 * hand the target menu one of its methods along with it. Back and the device back key return to
 * the main menu.
 */
using UnityEngine;

public class MenuClockStudio : MonoBehaviour
{
    public MenuStudioPainter MenuPainter;
    public MenuStudioStyler MenuStyler;

    public void ClickStyler()
    {
        ClockManager.LoadStylerForClock();
        GiraffeUIManager.ShowMenu(MenuStyler.GetComponent<RectTransform>());
    }

    public void ClickPainter()
    {
        ClockManager.LoadPainterForClock();
        GiraffeUIManager.ShowMenu(GiraffeUIManager.SInstance.MStudioPaint);
    }

    public void ClickBack()
    {
        GiraffeUIManager.CleanMenus();
        GiraffeUIManager.ShowMenu(GiraffeUIManager.SInstance.MMain);
    }

    public void ClickSave()
    {
        GiraffeUIManager.ShowMenu(
            GiraffeUIManager.SInstance.MSave,
            GiraffeUIManager.SInstance.MSave.GetComponent<MenuSave>().Prepare
        );
    }

    public void ClickLoad()
    {
        GiraffeUIManager.ShowMenu(
            GiraffeUIManager.SInstance.MClockGallery,
            GiraffeUIManager.SInstance.MClockGallery.GetComponent<MenuClockGallery>().LoadMenuInThemeOnlyMode
        );
    }

    public void BackPressed()
    {
        ClickBack();
    }
}
