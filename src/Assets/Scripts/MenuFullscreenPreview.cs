/*
 * Preview menu whose back button and device back key return to the main menu; Start disables the
 * component.
 */
using UnityEngine;

public class MenuFullscreenPreview : MonoBehaviour
{
    void Start()
    {
        enabled = false;
    }

    public void ClickBack()
    {
        GiraffeUIManager.ShowMenu(GiraffeUIManager.SInstance.MMain);
    }

    public void BackPressed()
    {
        ClickBack();
    }
}
