/*
 * Holds one public unsigned integer field, uiLimitDownloadSpeed, as plain data.
 */
namespace Civilization.Lanuch.DownLoad
{
    public class parm
    {
        public uint uiLimitDownloadSpeed;
    }
}
