/*
 * Reads a Java asset pack location into managed form, taking the path and the storage method and
 * then disposing the Java object; ToString prints both values on separate lines.
 */
using Google.Play.Core.Internal;
using System.Text;
using UnityEngine;
 
namespace Google.Play.AssetDelivery.Internal
{
    internal class AssetPackLocation
    {
        public AssetPackLocation(AndroidJavaObject packLocation)
        {
            using (packLocation)
            {
                var pathObject = packLocation.Call<AndroidJavaObject>("path");
                // The path arrives as a Java object, so the helper converts it instead of reading
                // it with Call<string>.
                Path = PlayCoreHelper.ConvertJavaString(pathObject);
                PackStorageMethod = (AssetPackStorageMethod)packLocation.Call<int>("packStorageMethod");
            }
        }
 
        public string Path { get; private set; }
        public AssetPackStorageMethod PackStorageMethod { get; private set; }
 
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendFormat("path: {0}\n", Path);
            sb.AppendFormat("packStorageMethod: {0}\n", PackStorageMethod);
            return sb.ToString();
        }
    }
}
