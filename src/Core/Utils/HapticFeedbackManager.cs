/*
 * Turns each haptic request into a text name handed to HapticDevice.Play. An impact gets its
 * strength as a Type when it is built and reuses it on every Trigger. The notifier instead takes
 * its kind on each call and prefixes it with "NOTIFICATION_". The static fields below are the
 * shared instances callers use.
 */
namespace Core.Utils
{
    /// <summary>
    /// The haptic feedbacks the game plays: impacts of a strength, the selection tick and
    /// notifications. Each one is handed to the device's haptic engine.
    /// </summary>
    public class HapticFeedbackManager
    {
        /// <summary>
        /// Names of these members reach the device as text, so renaming one changes what is played.
        /// </summary>
        public enum Type
        {
            SELECTION,
            HEAVY_IMPACT,
            MEDIUM_IMPACT,
            LIGHT_IMPACT
        }

        public class HapticImpact
        {
            private readonly Type m_type;

            public HapticImpact(Type type)
            {
                m_type = type;
            }

            public void Trigger()
            {
                HapticDevice.Play(m_type.ToString());
            }
        }

        public class HapticNotifier
        {
            public enum Type
            {
                SUCCESS,
                WARNING,
                FAILURE
            }

            public void Trigger(Type type)
            {
                // WARNING, for example, is sent as "NOTIFICATION_WARNING".
                HapticDevice.Play("NOTIFICATION_" + type);
            }
        }

        public static readonly HapticImpact SELECTION_HAPTIC = new HapticImpact(Type.SELECTION);
        public static readonly HapticImpact HEAVY_IMPACT_HAPTIC = new HapticImpact(Type.HEAVY_IMPACT);
        public static readonly HapticImpact MEDIUM_IMPACT_HAPTIC = new HapticImpact(Type.MEDIUM_IMPACT);
        public static readonly HapticImpact LIGHT_IMPACT_HAPTIC = new HapticImpact(Type.LIGHT_IMPACT);
        public static readonly HapticNotifier NOTIFICATION_HAPTIC = new HapticNotifier();
    }
}
