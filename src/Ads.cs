/*
 * Shows an ad after death on a coin flip, keeping the restart and home buttons hidden until the ad
 * has finished or none became ready. Other scripts reach it through the static main set in Start.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Advertisements;

public class Ads : MonoBehaviour
{
    public static Ads main;
    [SerializeField]
    private GameObject restart, home;

    private void Start()
    {
        main = this;
    }
    public void ShowAd()
    {
        StartCoroutine(LoadAndPlayAd());
    }

    private IEnumerator LoadAndPlayAd()
    {
        restart.SetActive(false);
        home.SetActive(false);
        if (UnityEngine.Random.Range(0, 2) == 1)
        {
            yield return new WaitForSecondsRealtime(1);
            // Waiting stops after five real seconds even if no ad loads.
            float giveUp = Time.realtimeSinceStartup + 5;
            yield return new WaitUntil(() => Advertisement.IsReady() || Time.realtimeSinceStartup > giveUp);
            if (Advertisement.IsReady())
            {
                Advertisement.Show();
                yield return new WaitUntil(() => !Advertisement.isShowing);
            }

        }

        restart.SetActive(true);
        home.SetActive(true);
    }
}
