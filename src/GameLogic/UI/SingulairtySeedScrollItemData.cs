/*
 * Holds the data for one seed scroll cell: a name key that the cell localizes, and a texture it
 * shows unchanged. The private setters mean the values are fixed by the constructor.
 */
using UnityEngine;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// 奇点种子界面滚动子项数据
    /// </summary>
    public class SingulairtySeedScrollItemData
    {
        public string ItemName
        {
            get;
            private set; 
        }

        public Texture ItemTexture
        {
            get;
            private set;
        }

        public int Count
        {
            get;
            private set;
        }

        public SingulairtySeedScrollItemData(string name,Texture tex)
        {
            ItemName = name;
            ItemTexture = tex;
        }
    }
}
