/*
 * Drives a promotion panel. Clicking the ad reports the click for clickGameId, opens urlLink and
 * closes the panel, while the close button only closes it.
 */
using UnityEngine;
using UnityEngine.UI;

public class JalterenGameAds : MonoBehaviour {

    public delegate void ResultDelegate();
    public Button gameAdsButton;
    public Image gameAdsImage;
    [HideInInspector] public string urlLink;
    [HideInInspector] public string clickGameId;
    [HideInInspector] public ResultDelegate resultDelegate;
    [HideInInspector] public GameObject overlay;

    public void OnClickAds()
    {
        ServiceControl.Send_ClickPromotion(clickGameId, null, null);
        Application.OpenURL(urlLink);

        if(resultDelegate != null)
        {
            resultDelegate();
        }

        SelfDestroy();
    }

    public void OnClickClose()
    {
        if (resultDelegate != null)
        {
            resultDelegate();
        }

        SelfDestroy();
    }

    /// <summary>
    /// Both buttons notify resultDelegate before this runs, and the optional overlay is destroyed
    /// along with the panel.
    /// </summary>
    void SelfDestroy()
    {
        if (overlay != null)
        {
            Destroy(overlay);
        }
        Destroy(gameObject);
    }
}
