using System;

/// <summary>
/// Surface tracking events of an AR play. The AR hit test raises them as the device finds or
/// loses a surface and as the player places the platform on it.
/// </summary>
public static class AREvents
{
    public static event Action SurfaceDetected;
    public static event Action SurfaceLost;
    public static event Action PlatformPlaced;

    public static void SendSurfaceDetected()
    {
        if (SurfaceDetected != null)
        {
            SurfaceDetected();
        }
    }

    public static void SendSurfaceLost()
    {
        if (SurfaceLost != null)
        {
            SurfaceLost();
        }
    }

    public static void SendPlatformPlaced()
    {
        if (PlatformPlaced != null)
        {
            PlatformPlaced();
        }
    }
}
