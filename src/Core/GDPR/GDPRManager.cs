using Core.Ads;
using Core.Analytics;
using Core.Localisation;
using Core.Utils;
using UnityEngine;

namespace Core.GDPR
{
    /// <summary>
    /// Asks for ad consent once; the answer is kept and handed to the ads on every start.
    /// </summary>
    public class GDPRManager : MonoSingleton<GDPRManager>
    {
        private const string KEY_CONSENT = "gdpr_consent";
        private const string POPUP_PATH = "Prefabs/PopUps/PopupYesNo";

        private GDPRData m_data;

        public void SetGDPRData(GDPRData data)
        {
            m_data = data;
        }

        /// <summary>
        /// The saved answer is 1 (agreed) or 0 (declined); -1 means not asked yet.
        /// </summary>
        public void CheckGPDR()
        {
            int consent = PlayerPrefs.GetInt(KEY_CONSENT, -1);
            if (consent >= 0)
            {
                AdsManager.Instance.SetConsent(consent == 1);
                return;
            }

            Dispatcher.SendEvent(Core.Analytics.Events.GDPR_POPUP_SHOWN);
            PopupYesNo popup = PopupBase.ShowPopup<PopupYesNo>(POPUP_PATH, OnConsentAnswered);
            popup.Init(TextManager.Get("GDPR.Title"), TextManager.Get("GDPR.Message"), null, null);
        }

        private void OnConsentAnswered(int button)
        {
            bool agreed = button == 0;
            Dispatcher.SendEvent(agreed ? Core.Analytics.Events.GDPR_I_AGREE_OK_PRESSED : Core.Analytics.Events.GDPR_NO_THANKS_PRESSED);
            PlayerPrefs.SetInt(KEY_CONSENT, agreed ? 1 : 0);
            AdsManager.Instance.SetConsent(agreed);
        }
    }
}
