/*
 * Reports whether the player is signed in, as FacebookAuth reports it.
 */
namespace Core.Facebook
{
    public static class FacebookHelper
    {
        public static bool IsLoggedIn()
        {
            return FacebookAuth.IsLoggedIn();
        }
    }
}
