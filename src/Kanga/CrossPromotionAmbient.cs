using System.Collections.Generic;
using Core.Utils;
using Kanga;
using UnityEngine;

/// <summary>
/// A promotion placed in a screen. It hides itself when its location has nothing to promote;
/// otherwise its visual dependencies take their given states. Global: SettingsPopup names it
/// without importing Kanga.
/// </summary>
public class CrossPromotionAmbient : BaseBehaviour
{
    public void Init(CrossPromotionLocations location, string locationName, List<CrossPromotion.VisualDependency> dependencies = null)
    {
        bool show = CrossPromotionManager.Instance.CanShowCrossPromotionAtLocation(location);
        gameObject.SetActive(show);
        if (show && dependencies != null)
        {
            foreach (CrossPromotion.VisualDependency dependency in dependencies)
            {
                dependency.target.SetActive(dependency.activeState);
            }
        }
    }
}
