/*
 * Two small enums: a three-step movement state and a content kind.
 */
namespace Civilization.Lanuch.SystemText
{
    public enum State
    {
        Start,
        Moving,
        End
    }
    public enum SystemType
    {
        None = 0,
        Text = 1,
        Image = 2
    }
}
