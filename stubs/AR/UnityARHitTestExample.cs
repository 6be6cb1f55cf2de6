using UnityEngine;

// Stand-in for the AR plugin's hit test sample on the AR arena. There is no AR device: the host
// reports what the device does, as it finds a surface (SurfaceFound) and loses it (SurfaceLost),
// and the player's tap on it (TapSurface), and this raises the game's AREvents as the sample's
// surface tracking would.
public class UnityARHitTestExample : MonoBehaviour
{
    private Camera m_camera;
    private bool m_surfaceFound;

    public void SetCamera(Camera camera)
    {
        m_camera = camera;
    }

    public void SurfaceFound()
    {
        m_surfaceFound = true;
        AREvents.SendSurfaceDetected();
    }

    public void SurfaceLost()
    {
        m_surfaceFound = false;
        AREvents.SendSurfaceLost();
    }

    /// <summary>
    /// A tap places the platform only on a found surface, seen through the AR camera.
    /// </summary>
    public void TapSurface()
    {
        if (m_surfaceFound && m_camera != null)
        {
            AREvents.SendPlatformPlaced();
        }
    }
}
