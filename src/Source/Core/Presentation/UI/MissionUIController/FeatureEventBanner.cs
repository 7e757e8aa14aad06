/*
 * Runs once at start: with no running promo events the banner is hidden. Otherwise it shows the
 * wide banner of the last listed event, staying hidden if that event has no texture.
 */
using UnityEngine;
using UnityEngine.UI;

public class FeatureEventBanner : MonoBehaviour
{
    [SerializeField]
    RawImage eventBannerImage;
    
    // Use this for initialization
    void Start ()
    {
        // if 0 promo events don't show anything
        if (GameManager.instance.runningPromoEventIds.Count == 0)
		{
            eventBannerImage.enabled = false;
        }
        else
        {
            int eventIx = GameManager.instance.runningPromoEventIds.Count - 1;
            var promoEvent = PromoEventsDatabase.instance.GetPromoEvent(GameManager.instance.runningPromoEventIds[eventIx]);
            Texture bannerTex = promoEvent.bannerWideTexture;
            eventBannerImage.enabled = bannerTex != null;
            eventBannerImage.texture = bannerTex;
        }
	}
}
