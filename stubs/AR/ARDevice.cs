// Stand-in for the AR device's session support check (the AR plugin's native interface). The
// host may set Supported to false to act as a device without world tracking.
public static class ARDevice
{
    public static bool Supported = true;

    public static bool IsWorldTrackingSupported()
    {
        return Supported;
    }
}
