/*
 * Downloads and uploads the adventure progress for one cup and reports the first progress object
 * of each response to the delegate. GetAdventureData and UpdateAdventureData set the request group
 * on the options and pass them to SpillzRequests.AdventureProgress. The network success and cache
 * success callbacks both go through GetPlayerProgressData, so the delegate can be reached from
 * either path. If an upload response carries a deleted dependant object id, the progress for that
 * cup is downloaded again.
 */
using Core.Utils;
using Evrario;
using EvrarioRequests;
using SpillzRequests;
using SpillzServerObjects;
using System;
using System.Collections;

public class AdventureProgressServer : BaseServer
{
    /// <summary>
    /// Implemented by the receiver of progress results. The constructor also casts the implementer
    /// to RequestBaseBehaviour for the base class.
    /// </summary>
    public interface IDelegate
    {
        void GotAdventureProgress(SpillzServerObjects.AdventureProgress playerProgress);

        void GotAdventureFriendsProgress(SpillzServerObjects.AdventureProgress playerProgress);
    }

    private AdventureProgressServer.IDelegate m_delegate;

    /// <summary>
    /// The `as` cast yields null for a delegate that is not a RequestBaseBehaviour, and the base
    /// constructor gets that null.
    /// </summary>
    public AdventureProgressServer(AdventureProgressServer.IDelegate myDelegate) : base(myDelegate as RequestBaseBehaviour)
    {
        m_delegate = myDelegate;
    }

    public void GetAdventureData(string cup)
    {
        EvrarioRequests.BaseOptions baseOptions = new EvrarioRequests.BaseOptions();
        baseOptions.requestGroupId = GetRequestGroup();
        // The cache search matches stored AdventureProgress objects whose cup_type field equals
        // the requested cup.
        CacheSearchCriteria cacheSearchCriteria = new CacheSearchCriteria();
        cacheSearchCriteria.type = typeof(SpillzServerObjects.AdventureProgress);
        cacheSearchCriteria.fieldData.Add("cup_type", cup);
        cacheSearchCriteria.includeInServerResponse = false;
        SpillzRequests.AdventureProgress.DownloadProgress(baseOptions, cup, cacheSearchCriteria, GetAdventureDataFailedCallback, GetAdventureDataSuccessCallback, GetAdventureDataCacheSuccessCallback);
    }

    public void GetAdventureDataSuccessCallback(ResponseObjectHandler objHandler)
    {
        GetPlayerProgressData(objHandler);
    }

    public void GetAdventureDataCacheSuccessCallback(ResponseObjectHandler objHandler)
    {
        GetPlayerProgressData(objHandler);
    }

    public void GetAdventureDataFailedCallback(Hashtable error)
    {
    }

    public void UpdateAdventureData(SpillzServerObjects.AdventureProgress progress, string cup)
    {
        EvrarioRequests.BaseOptions baseOptions = new EvrarioRequests.BaseOptions();
        baseOptions.requestGroupId = GetRequestGroup();
        // The stamp is set on the object before UploadProgress turns it into request arguments, so
        // the server-adjusted epoch milliseconds travel with the upload.
        progress.updatedOn = MonoSingleton<Evrario.Server>.Instance.GetServerAdjustedEpochTimeMills();

        SpillzRequests.AdventureProgress.UploadProgress(baseOptions, cup, progress, UpdateAdventureDataFailedCallback, UpdateAdventureDataSuccessCallback, UpdateAdventureDataCacheSuccessCallback);
        // Runs as soon as the upload is queued. It is not tied to any of the callbacks.
        MonoSingleton<Evrario.Server>.Instance.WriteOutCache();
    }

    public void UpdateAdventureDataSuccessCallback(ResponseObjectHandler objHandler)
    {
        GetPlayerProgressData(objHandler);
        // When the response carries a deleted dependant id, the cup of the returned progress is
        // downloaded again. The delegate then gets a second report when that GET completes.
        if (objHandler.DeletedDependantObjectID != null)
        {
            SpillzServerObjects.AdventureProgress hitFromIndex = objHandler.GetHitFromIndex<SpillzServerObjects.AdventureProgress>(0);
            GetAdventureData(hitFromIndex.cupType);
        }
    }

    public void UpdateAdventureDataCacheSuccessCallback(ResponseObjectHandler objHandler)
    {
        GetPlayerProgressData(objHandler);
    }

    public void UpdateAdventureDataFailedCallback(Hashtable error)
    {
    }

    private void GetPlayerProgressData(ResponseObjectHandler objHandler)
    {
        // Only hit 0 is read. Any further hits in the response are ignored.
        SpillzServerObjects.AdventureProgress hitFromIndex = objHandler.GetHitFromIndex<SpillzServerObjects.AdventureProgress>(0);
        m_delegate.GotAdventureProgress(hitFromIndex);
    }
}
