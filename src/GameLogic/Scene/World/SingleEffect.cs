/*
 * Reference-counted timed effect: the constructor takes one reference and UseRef adds more.
 * Release destroys the effect and returns true once the count reaches zero or below.
 */
namespace Civilization.GameLogic.Scene.World
{
    public class SingleEffect : DynamicEffect
    {
        public SingleEffect(string id, float timeline) : base(id, timeline)
        {

            UseRef();
        }

        public void UseRef()
        {
            refCount++;
        }

        public bool Release()
        {
            refCount--;
            if (refCount <= 0)
            {
                Destroy();
                return true;
            }
            return false;
        }

        private int refCount { get; set; }
    }
}
