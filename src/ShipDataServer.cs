/*
 * Wraps the ship list request for an owner that implements IDelegate. GetShips sets a cache
 * timeout and this server's request group, asks for a cache search on ShipData, and hands the
 * callbacks to ShipDataRequest to queue. Failure goes to GetShipsFail. Both a cache hit and the
 * server response go to GetShipsSuccess, so the delegate may be called twice per request.
 */
using ApolloServerObjects;
using ApolloRequests;
using Kanga;
using System.Collections;
using KangaRequests;
using Core.Utils;

public class ShipDataServer : BaseServer
{
    public interface IDelegate
    {
        void GetShipsSuccess(ResponseObjectHandler objHandler);
        void GetShipsFail(Hashtable error);
    }

    IDelegate m_delegate;
    
    public ShipDataServer(IDelegate myDelegate)
        : base(myDelegate as RequestBaseBehaviour)
    {
        m_delegate = myDelegate;
    }

// ********************************************************************************************************************
//
//                                                  GetShipsRequest
//
// ********************************************************************************************************************

    public void GetShips()
        {
            var options = new BaseOptions();
            options.cacheTimeOut = 5000; 
            options.requestGroupId = GetRequestGroup();
            var cacheSearch = new CacheSearchCriteria();
            cacheSearch.type = typeof(ApolloServerObjects.ShipData);
            // The cache search result is delivered on its own through CacheCallBack and is kept
            // out of the server response.
            cacheSearch.includeInServerResponse = false;
            ShipDataRequest.GetShips(
                options,
                cacheSearch, 
                GetShipsFailedCallback, 
                GetShipsSuccessCallback,
                CacheCallBack
            );
        }

    public void GetShipsSuccessCallback(ResponseObjectHandler objHandler)
    {
        m_delegate.GetShipsSuccess(objHandler);
    }
    public void GetShipsFailedCallback(Hashtable error)
    {
        m_delegate.GetShipsFail(error);
    }
    /// <summary>
    /// Routed to the same delegate method as a fresh response, so the delegate's handler must cope
    /// with being called twice.
    /// </summary>
    public void CacheCallBack(ResponseObjectHandler objHandler)
    {
        m_delegate.GetShipsSuccess(objHandler);
    }
}
