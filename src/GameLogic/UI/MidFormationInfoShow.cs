/*
 * Shows one formation position: a position name, a soldier-type icon and a hero portrait, where
 * the icon and the portrait replace each other. SetGeneral chooses which one is visible, while
 * SetPostion moves the slot to the layout coordinates the formation supplies.
 */
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.Launch;
using Civilization.Launch.Event;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.ServerData;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Launch.Helpers;
using Civilization.GameLogic.Xml.Serializer;


namespace Civilization.GameLogic.UI
{
    public class MidFormationInfoShow : ISubUI
    {
        private CText mTextPosName;
        private CImage mImageGeneralType;
        private CPhotoImage m_PhotoImage;

        public MidFormationInfoShow(GameObject go)
            : base(go, 0, false, false)
        {
        }

        public override void OnStart()
        {
            mTextPosName = this.GetChild<CText>("DetailBG/pos");
            mImageGeneralType = this.GetChild<CImage>("DetailBG/type");
            m_PhotoImage = this.GetChild<CPhotoImage>("DetailBG/Mask/heroIcon");
        }

        public void SetGeneral(General general)
        {
            // Without a general, the type icon shows in place of the portrait. With one, the
            // portrait is loaded from the general's id and the icon is hidden.
            if (general == null)
            {
                m_PhotoImage.gameObject.SetActive(false);
                mImageGeneralType.gameObject.SetActive(true);
                return;
            }
            m_PhotoImage.gameObject.SetActive(true);
            m_PhotoImage.SetTexture(API.UITools.GetHeroPath(general.strID), null);
            mImageGeneralType.gameObject.SetActive(false);
        }

        public void SetPosName(string name)
        {
            if (mTextPosName != null)
            {
                mTextPosName.text = name;
            }
        }

        public void SetPostion(Vector2 pos)
        {
            // Sets the local position of the slot's own object, so the coordinates are relative to
            // its parent.
            mGo.transform.localPosition = pos;
        }

        public void SetSoldierType(string solider)
        {
            // An empty type falls back to the sprite named default. Otherwise, for a type X the
            // sprite is SoldierType_X. Either way the image is then resized to its native size.
            if (string.IsNullOrEmpty(solider))
            {
                mImageGeneralType.ChangeSprite("default");
            }
            else
            {
                mImageGeneralType.ChangeSprite(API.StringHelper.StringBuilder("SoldierType_", solider));
            }
            mImageGeneralType.SetNativeSize();
        }

        public override void OnDestroy()
        {
            mTextPosName = null;
            mImageGeneralType = null;
            m_PhotoImage = null;
            base.OnDestroy();
        }
    }
}
