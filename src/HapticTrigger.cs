/*
 * Fires device haptics by handing off to static haptic objects on HapticFeedbackManager: impacts
 * and selection are picked by an enum switch, and notifications go to one shared notifier.
 */
using Core.Utils;

using UnityEngine;

public class HapticTrigger : MonoBehaviour
{
    public void TriggerLightImpactHapticFeedback(HapticFeedbackManager.Type type)
    {
        // A type value not matched by these four cases triggers nothing, because the switch has no
        // default.
        switch (type)
        {
            case HapticFeedbackManager.Type.SELECTION:
                HapticFeedbackManager.SELECTION_HAPTIC.Trigger();
                break;
            case HapticFeedbackManager.Type.HEAVY_IMPACT:
                HapticFeedbackManager.HEAVY_IMPACT_HAPTIC.Trigger();
                break;
            case HapticFeedbackManager.Type.MEDIUM_IMPACT:
                HapticFeedbackManager.MEDIUM_IMPACT_HAPTIC.Trigger();
                break;
            case HapticFeedbackManager.Type.LIGHT_IMPACT:
                HapticFeedbackManager.LIGHT_IMPACT_HAPTIC.Trigger();
                break;
        }
    }

    public void TriggerHapticNotification(HapticFeedbackManager.HapticNotifier.Type type)
    {
        // Every notification kind uses this single notifier, and the type argument selects the
        // variant.
        HapticFeedbackManager.NOTIFICATION_HAPTIC.Trigger(type);
    }
}
