/*
 * Pairs a byte buffer with a count; a default instance has count 0 and a null buffer.
 */
namespace Civilization.GameLogic.UI
{
    public struct LocalRegion
    {
        public int count;
        public byte[] bytes;
    }
}
