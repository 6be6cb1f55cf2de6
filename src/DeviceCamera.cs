using System.Runtime.InteropServices;
using UnityEngine;

public class DeviceCamera
{
#if UNITY_IOS
    [DllImport ("__Internal", EntryPoint="_GetCameraAuthorised")]
    private static extern int _GetCameraAuthorised();

    [DllImport ("__Internal", EntryPoint="_RequestCameraAuthorisation")]
    private static extern bool _RequestCameraAuthorisation();
#endif
    public enum AccessStatus 
    {
        NOT_DETERMINED,
        RESTRICTED,
        DENIED,
        AUTHORISED
    };

    public delegate void CameraAuthorisedDelegate( bool granted );
    public static event CameraAuthorisedDelegate CameraAuthorised;

    public static AccessStatus GetCameraAuthorised()
    {
#if UNITY_IOS
        return (AccessStatus)_GetCameraAuthorised();
#else
        return AccessStatus.NOT_DETERMINED;
#endif
    }

    public static void RequestCameraAuthorisation()
    {
#if UNITY_IOS
        _RequestCameraAuthorisation();
#endif
    }

    public static void OnCameraAuthorised( bool granted )
    {
        if( CameraAuthorised != null )
            CameraAuthorised(granted);
    }
}
