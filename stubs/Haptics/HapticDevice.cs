// Stand-in for the device's haptic engine (the phone's vibration motor): there is no device
// here, so each feedback it is asked to play is written to the log.
public static class HapticDevice
{
    public static void Play(string feedback)
    {
        UnityEngine.EngineHost.Log("[Haptics] " + feedback);
    }
}
