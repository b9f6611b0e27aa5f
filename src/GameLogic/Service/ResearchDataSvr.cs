/*
 * Remembers, in memory only, which map tiles have been registered as researched. Keys come from
 * API.Tools.Mergeint and are stored in a lazily created list. Register adds a key once, Contain
 * tests for it, and Stop empties the list; Reset and Destroy leave it untouched.
 */
using System.Collections.Generic;
using Civilization.Core.Var;

namespace Civilization.GameLogic.Service
{
    public class ResearchDataSvr : BaseService
    {
        private List<int> _researchedResList;
        /// <summary>
        /// Never returns null, because it creates the list on first access.
        /// </summary>
        List<int> mResearchedResList
        {
            get
            {
                if(null==_researchedResList)
                {
                    _researchedResList = new List<int>();
                }
                return _researchedResList;
            }
        }

        public override bool Create()
        {
            if (base.Create())
            {

                return true;
            }
            return false;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                if(null!=mResearchedResList)
                {
                    mResearchedResList.Clear();
                }
                return true;
            }
            return false;
        }

        public override bool Reset()
        {
            if (base.Reset())
            {
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                return true;
            }
            return false;
        }

        public void RegisterRearchedTileRes(int x,int y)
        {
            // Both methods build the key the same way, so a lookup for (x, y) matches what
            // Register stored for the same pair. The Contains check makes repeated registration a
            // no-op.
            int key = API.Tools.Mergeint(x,y);
            if (!mResearchedResList.Contains(key))
            {
                mResearchedResList.Add(key);
            }
        }

        public bool ContainRearchedTileRes(int x,int y)
        {
            int key = API.Tools.Mergeint(x,y);
            return mResearchedResList.Contains(key);
        }
    }
}
