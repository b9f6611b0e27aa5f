/*
 * Proxies the Java AssetPackStateUpdateListener interface: each Java onStateUpdate callback is
 * wrapped in an AssetPackState, and the C# event is raised through PlayCoreEventHandler.
 */
using Google.Play.Core.Internal;
using System;
using UnityEngine;
 
namespace Google.Play.AssetDelivery.Internal
{
    internal class AssetPackStateUpdateListener : AndroidJavaProxy
    {
        /// <summary>
        /// Starts with an empty handler, so raising the event with no subscribers does not throw.
        /// </summary>
        public event Action<AssetPackState> OnStateUpdateEvent =
            (AssetPackState packState) => { };
 
        public AssetPackStateUpdateListener()
            : base("com.google.android.play.core.assetpacks.AssetPackStateUpdateListener")
        {
        }
 
        public void onStateUpdate(AndroidJavaObject assetPacksState)
        {
            AssetPackState packState = new AssetPackState(assetPacksState);
            PlayCoreEventHandler.HandleEvent(() => OnStateUpdateEvent(packState));
        }
    }
}
