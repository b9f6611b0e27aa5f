/*
 * Pairs an animation with a sound for one row of an XMLNode table. All three attributes are stored
 * as raw strings without any parsing, and the getters only return them.
 */
using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DAnimationSoundInfo : DInfoBase
    {
        private string mID;
        private string mAnimation;
        private string mSoundId;

        public DAnimationSoundInfo(XMLNode table)
        {
            mID = table.GetValue("@ID");
            mAnimation = table.GetValue("@Animation");
            mSoundId = table.GetValue("@SoundId");
        }

        public string ID
        {
            get { return mID; }
        }

        public string Animation
        {
            get { return mAnimation; }
        }

        public string SoundId
        {
            get { return mSoundId; }
        }
    }
}
