/*
 * Builds and queues requests that write or read adventure progress for one cup, with the cup name
 * as the request action on a shared endpoint.
 */
using System;
using System.Collections;
using Kanga;
using KangaRequests;
using SpillzServerObjects;

namespace SpillzRequests {
  public static class AdventureProgress {
    /// <summary>
    /// Sends the progress as a PUT that can be retried from disk.
    /// </summary>
    public static void UploadProgress (BaseOptions options, string cup, global::SpillzServerObjects.AdventureProgress progress, Action<Hashtable> errorCallback, Action<ResponseObjectHandler> successCallback, Action<ResponseObjectHandler> cacheCallback) {
      Request request = new Request {
        method = Request.Methods.PUT,
        endpoint = "spillz/adventure-progress",
        action = cup,
        retryRequestFromDisk = true
      };
      // The progress table replaces the request args before the options add theirs, so swapping
      // these two lines would discard the option args.
      request.requestData.args = progress.GenerateHashTable (true);
      options.UpdateArgs (request.requestData.args);

      var requestGroupId = options.requestGroupId;
      // The progress object is passed along with the request.
      SpillzServer.Instance.QueueRequest (request, requestGroupId, errorCallback, successCallback, cacheCallback, options.cacheTimeOut, progress, -1f);
    }

    /// <summary>
    /// Fetches progress with a GET whose response is cached to disk and matched by the given cache
    /// search.
    /// </summary>
    public static void DownloadProgress (BaseOptions options, string cup, CacheSearchCriteria cacheSearch, Action<Hashtable> errorCallback, Action<ResponseObjectHandler> successCallback, Action<ResponseObjectHandler> cacheCallback) {
      Request request = new Request {
        method = Request.Methods.GET,
        endpoint = "spillz/adventure-progress",
        action = cup,
        cacheToDisk = true,
        hitCacheSearch = cacheSearch
      };
      options.UpdateArgs (request.requestData.args);

      var requestGroupId = options.requestGroupId;
      // A read has no object to send, so null goes where the upload passes its progress.
      SpillzServer.Instance.QueueRequest (request, requestGroupId, errorCallback, successCallback, cacheCallback, options.cacheTimeOut, null, -1f);
    }
  }
}
