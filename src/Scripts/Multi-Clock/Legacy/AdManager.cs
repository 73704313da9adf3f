/*
 * Times ads: a coroutine arms ad_flag after 180 seconds (300 after each ad), and IsItTimeForAd
 * reports it unless is_powerful is set. ShowAd asks Android whether an ad is ready;
 * RespondToAdRequest then requests the real ad or runs a local house ad for up to 15 seconds. Both
 * paths end in NotifyEndOfAdShow, which clears the flags and restarts the timer.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class AdManager : MonoBehaviour
{
    [HideInInspector]
    public bool is_powerful;

    public GameObject GOHouseAd, GOCountText, GOEnd;
    public Text TAdTimer;

    private bool ad_flag, ad_showing_flag;

    private void Start()
    {
        GOHouseAd.SetActive(false);
        ad_showing_flag = false;
        ad_flag = false;

        StartCoroutine(AdRoutine(180));
    }

    IEnumerator AdRoutine(float WaitTime)
    {
        System.DateTime startTime = System.DateTime.UtcNow;

        // Checking wall-clock time in 10-second steps means the flag is set up to 10 s after
        // WaitTime has passed.
        while ((System.DateTime.UtcNow - startTime).TotalSeconds < WaitTime)
        {
            yield return new WaitForSeconds(10);
        }

        ad_flag = true;
    }

    public bool IsItTimeForAd()
    {
        return !is_powerful && ad_flag;
    }

    public void ShowAd()
    {
        ad_showing_flag = true;
        AndroidRelay.CallAndroidFunction("IsAdReady");
    }

    public void RespondToAdRequest(bool AdReady)
    {
        if (AdReady)
        {
            AndroidRelay.CallAndroidFunction("RequestAd");
        }
        else
        {
            StartCoroutine(ShowHouseAd());
        }
    }

    public void NotifyEndOfAdShow()
    {
        ad_showing_flag = false;
        ad_flag = false;
        StartCoroutine(AdRoutine(300));
    }

    public bool IsShowingAd()
    {
        return ad_showing_flag;
    }

    IEnumerator ShowHouseAd()
    {
        GOHouseAd.SetActive(true);
        GOCountText.gameObject.SetActive(true);
        GOEnd.SetActive(false);

        TAdTimer.text = "3";
        bool min_flag = false;

        float time_elapsed = 0;
        while(time_elapsed < 15)
        {
            if(!min_flag)
            TAdTimer.text = Mathf.RoundToInt(3 - time_elapsed).ToString() ;

            // After 3 seconds the countdown gives way to the end button; the ad stays until 15 s
            // pass or ClickEndHouseAd runs.
            if(!min_flag && time_elapsed > 3)
            {
                min_flag = true;
                GOEnd.SetActive(true);
                GOCountText.SetActive(false);
            }

            time_elapsed += Time.deltaTime;
            yield return null;
        }

        
        GOHouseAd.SetActive(false);

        NotifyEndOfAdShow();
    }

    public void ClickEndHouseAd()
    {
        // Stops the house ad loop before it can call NotifyEndOfAdShow a second time.
        StopAllCoroutines();
        GOHouseAd.SetActive(false);
        NotifyEndOfAdShow();
    }

}
