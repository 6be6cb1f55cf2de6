using KangaRequests;
using SpillzServerObjects;

/// <summary>
/// Downloads and uploads the player's challenge progress per cup and hands downloads to its
/// delegate (a cached copy first, then the server's).
/// </summary>
public class AdventureProgressServer
{
    public interface IDelegate
    {
        void GotAdventureProgress(AdventureProgress progress);
        void GotAdventureFriendsProgress(AdventureProgress progress);
    }

    private const string REQUEST_GROUP = "adventure_progress";
    /// <summary>
    /// A cached download older than a day is not used.
    /// </summary>
    private const long CACHE_TIME_OUT = 24 * 60 * 60 * 1000L;

    private IDelegate m_delegate;

    public AdventureProgressServer(IDelegate progressDelegate)
    {
        m_delegate = progressDelegate;
    }

    private BaseOptions CreateOptions()
    {
        return new BaseOptions { requestGroupId = REQUEST_GROUP, cacheTimeOut = CACHE_TIME_OUT };
    }

    public void GetAdventureData(string cupId)
    {
        SpillzRequests.AdventureProgress.DownloadProgress(CreateOptions(), cupId, new CacheSearchCriteria(), null, HandleProgress, HandleProgress);
    }

    /// <summary>
    /// The server's answer is read back into the progress object itself.
    /// </summary>
    public void UpdateAdventureData(AdventureProgress progress, string cupId)
    {
        SpillzRequests.AdventureProgress.UploadProgress(CreateOptions(), cupId, progress, null, null, null);
    }

    private void HandleProgress(ResponseObjectHandler response)
    {
        m_delegate.GotAdventureProgress(response.GetServerObject<AdventureProgress>());
    }
}
