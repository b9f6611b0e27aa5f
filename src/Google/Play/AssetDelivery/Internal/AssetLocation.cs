/*
 * Wraps Play Core asset delivery results for Unity code. AssetDeliveryAsyncOperation counts as
 * successful only when it has finished and its error code is NoError. AssetLocationImpl copies a
 * Java pack location's path, offset and size into managed properties and disposes the Java object
 * once it has read them.
 */
using Google.Play.Common.Internal;
using System.Text;
using UnityEngine;
 
namespace Google.Play.AssetDelivery.Internal
{
    internal class AssetDeliveryAsyncOperation<TResult>
        : PlayAsyncOperationImpl<TResult, AssetDeliveryErrorCode>
    {
        public override bool IsSuccessful
        {
            get { return IsDone && Error == AssetDeliveryErrorCode.NoError; }
        }
    }
 
    public class AssetLocationImpl : AssetLocation
    {
        public AssetLocationImpl(AndroidJavaObject packLocation)
        {
            // The using block disposes packLocation, so the caller hands over the Java reference
            // and must not use it after construction.
            using (packLocation)
            {
                Path = packLocation.Call<string>("path");
                Offset = (ulong)packLocation.Call<long>("offset");
                Size = (ulong)packLocation.Call<long>("size");
            }
        }
 
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendFormat("path: {0}\n", Path);
            sb.AppendFormat("offset: {0}\n", Offset);
            sb.AppendFormat("size: {0}\n", Size);
            return sb.ToString();
        }
    }
}
