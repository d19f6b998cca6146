/*
 * Names the haptic patterns and forwards them to HapticEngine.Play as strings. Impact and
 * selection patterns are shared Haptic instances that send their enum name as it is, so
 * HEAVY_IMPACT_HAPTIC plays "HEAVY_IMPACT". The notifier prefixes its type, so WARNING plays
 * "NOTIFICATION_WARNING".
 */
using Haptics;

namespace Core.Utils
{
    public static class HapticFeedbackManager
    {
        public enum Type
        {
            SELECTION,
            HEAVY_IMPACT,
            MEDIUM_IMPACT,
            LIGHT_IMPACT
        }

        public class Haptic
        {
            private readonly Type m_type;

            public Haptic(Type type)
            {
                m_type = type;
            }

            public void Trigger(bool force = false)
            {
                HapticEngine.Play(m_type.ToString());
            }
        }

        public class HapticNotifier
        {
            /// <summary>
            /// Inside HapticNotifier this nested Type hides the outer Type, so Trigger takes
            /// notification kinds, not impact kinds.
            /// </summary>
            public enum Type
            {
                SUCCESS,
                WARNING,
                FAILURE
            }

            public void Trigger(Type type, bool force = false)
            {
                HapticEngine.Play("NOTIFICATION_" + type);
            }
        }

        public static readonly Haptic SELECTION_HAPTIC = new Haptic(Type.SELECTION);
        public static readonly Haptic HEAVY_IMPACT_HAPTIC = new Haptic(Type.HEAVY_IMPACT);
        public static readonly Haptic MEDIUM_IMPACT_HAPTIC = new Haptic(Type.MEDIUM_IMPACT);
        public static readonly Haptic LIGHT_IMPACT_HAPTIC = new Haptic(Type.LIGHT_IMPACT);
        public static readonly HapticNotifier NOTIFICATION_HAPTIC = new HapticNotifier();
    }
}
