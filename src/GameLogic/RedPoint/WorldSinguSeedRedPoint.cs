/*
 * Keeps a red-point flag in step with the role's SingularityCount, recomputing it when the
 * property changes, on every Update and once at Init.
 */
namespace Civilization.GameLogic.RedPoint
{
    public class WorldSinguSeedRedPoint:BaseRedPoint
    {
        public WorldSinguSeedRedPoint()
            :base(RedPointType.RED_TYPE_WORLD_SIN_SEED)
        {

        }
        public override bool Init()
        {
            // SetState runs right after binding so the flag is correct before any change fires.
            // Destroy unbinds the same delegate.
            API.Role.BindProp("SingularityCount", SetState, false);
            SetState();
            return true;
        }

        void OnPropChange()
        {
            SetState();
        }

        private bool GetState()
        {
            // Lit for counts 0, 1 or 2; a count of 3 or more clears it.
            return API.Role.SingularityCount < 3;
        }

        private void SetState()
        {
            Value = GetState();
        }

        public override void Update()
        {
            base.Update();
            SetState();
        }

        public override void Destroy()
        {
            API.Role.UnBindProp("SingularityCount", SetState);
            base.Destroy();
        }
    }
}
