/*
 * Maps haptic types to the shared haptic objects on HapticFeedbackManager and triggers them with
 * false. One method covers selection and the impact strengths; the other passes a notification
 * type straight through.
 */
using Core.Utils;
using UnityEngine;

public class HapticTrigger : MonoBehaviour 
{
    public void TriggerLightImpactHapticFeedback(HapticFeedbackManager.Type type)
    {
        // Enum values with no case do nothing.
        switch (type)
        {
            case HapticFeedbackManager.Type.SELECTION:
            {
                HapticFeedbackManager.SELECTION_HAPTIC.Trigger(false);
                break;
            }

            case HapticFeedbackManager.Type.HEAVY_IMPACT:
            {
                HapticFeedbackManager.HEAVY_IMPACT_HAPTIC.Trigger(false);
                break;
            }

            case HapticFeedbackManager.Type.MEDIUM_IMPACT:
            {
                HapticFeedbackManager.MEDIUM_IMPACT_HAPTIC.Trigger(false);
                break;
            }

            case HapticFeedbackManager.Type.LIGHT_IMPACT:
            {
                HapticFeedbackManager.LIGHT_IMPACT_HAPTIC.Trigger(false);
                break;
            }
        }
    }

    public void TriggerHapticNotification(HapticFeedbackManager.HapticNotifier.Type type)
    {
        HapticFeedbackManager.NOTIFICATION_HAPTIC.Trigger(type, false);
    }
}
