/*
 * On the first menu visit, shows the loading screen for seven seconds, then fades it out, hides
 * it, sets FirstStart so it does not show again, and shows an interstitial.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Loading : MonoBehaviour
{
    public MainManager MN;

    private void Start()
    {
        StartCoroutine(LoadingCorontine());
    }

    IEnumerator LoadingCorontine()
    {
        yield return new WaitForSeconds(7);
        MN.WhitePanel.Play("PanelClose");
        yield return new WaitForSeconds(0.2f);
        gameObject.SetActive(false);
        GlobalData.FirstStart = true;
        FindObjectOfType<Admob_Runner>().ShowInterstitial();
    }
}
