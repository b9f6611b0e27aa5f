/*
 * Reads a photo item rule row from XML and keeps its ID, PhotoID and IconName attributes as
 * unparsed strings with read-only access.
 */
using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer 
{
	public class DPhotoItemRuleInfo : DInfoBase 
	{
		public DPhotoItemRuleInfo(XMLNode table) 
		{
			ID = table.GetValue("@ID");
			PhotoID = table.GetValue("@PhotoID");
			IconName = table.GetValue("@IconName");
		}		

		public string ID { get; private set; }
		public string PhotoID { get; private set; }
		public string IconName { get; private set; }
	}
}
