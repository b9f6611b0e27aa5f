/*
 * Plain record of one alliance log entry: tick time, type code, text and event type.
 */
namespace Civilization.GameLogic.Service
{
    public class AllianceLog
    {

        public long timeTick;
        public int type;
        public string content;
        public AliLogEventType AliLogEventType;
    }
}
