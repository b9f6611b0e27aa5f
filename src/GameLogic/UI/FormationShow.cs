/*
 * Shows a formation layout: a background texture and five slots, each a MidFormationInfoShow built
 * from the children named 1 to 5 under FormationInfo/Subordinates. Init must run first.
 * ShowFormationInfo then places and labels the slots from a DFormationInfo and requests the
 * background. SetGeneral fills one slot's portrait, and OnDestroy tears the slots down.
 */
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Xml.Serializer;
using UnityEngine;
using UnityEngine.UI;
using Civilization.Launch.Helpers;
using Civilization.GameLogic.ServerData;

namespace Civilization.GameLogic.UI
{
    public class FormationShow : MonoBehaviour
    {
        private CRawImage mRawImageFormation;
        private List<MidFormationInfoShow> mMidFormationShow;
        public void Init()
        {
            mRawImageFormation = API.UITools.GetChild<CRawImage>("RawImage",gameObject);
            mMidFormationShow = new List<MidFormationInfoShow>();
            // The slot count is fixed at five. Child names are 1-based, while list indices are
            // 0-based.
            for (int i = 0; i < 5; i++)
            {
                GameObject go = API.UITools.GetChild("FormationInfo/Subordinates/"+(i+1),gameObject);
                MidFormationInfoShow mid = new MidFormationInfoShow(go);
                mid.OnStart();
                mMidFormationShow.Add(mid);
            }
        }

        public void ShowFormationInfo(DFormationInfo mCurFormation)
        {
            if (mCurFormation == null)
            {
                return;
            }
            for (int i = 0; i < 5; i++)
            {
                // Slots beyond the formation's entries are hidden, and entries past the fifth are
                // ignored. With three entries, slots 0 to 2 are shown and 3 and 4 are hidden.
                if (mCurFormation.Arrays.Length > i)
                {
                    mMidFormationShow[i].Active = true;
                    mMidFormationShow[i].SetPostion(new Vector2(mCurFormation.Arrays[i].DisPosX, mCurFormation.Arrays[i].DisPosY));
                    // StationName is a text key and is localized before display.
                    mMidFormationShow[i].SetPosName(API.Text.GetUIString( mCurFormation.Arrays[i].StationName));
                    mMidFormationShow[i].SetSoldierType(mCurFormation.Arrays[i].SoldierType);
                }
                else
                {
                    mMidFormationShow[i].Active = false;
                }
            }
            ShowFormationBG(mCurFormation.TextureName);
        }

        public void SetGeneral(Civilization.GameLogic.ServerData.General general, int index)
        {
            // An index at or beyond the slot count is ignored.
            if (mMidFormationShow.Count > index && mMidFormationShow[index] != null)
            {
                mMidFormationShow[index].SetGeneral(general);
            }
        }

        private void ShowFormationBG(string formationInfoName)
        {
            // The texture is requested by a path joined from the formation folder and the given
            // name.
            API.UITools.SetRawImage(mRawImageFormation, API.StringHelper.StringBuilder(ResourceDefine.FormationPath, formationInfoName));
        }

        public void OnFormationBg(Object oAsset, string strSerializerName, VarStore varStore)
        {
            Texture assetTexture = oAsset as Texture;
            if (assetTexture == null)
            {
                Helper.Asset.Destroy(assetTexture);
                return;
            }
            // Receives a loaded asset. A texture with no raw image left to hold it is destroyed so
            // it does not stay loaded.
            if (mRawImageFormation != null)
            {
                mRawImageFormation.gameObject.SetActive(true);
                mRawImageFormation.texture = assetTexture;
                mRawImageFormation.SetNativeSize();
            }
            else
            {
                Helper.Asset.Destroy(assetTexture);
            }
        }

        public void OnDestroy()
        {
            if (mRawImageFormation != null)
            {
                if (mRawImageFormation.texture != null)
                {
                    // Only the reference is dropped; the texture object itself is not destroyed
                    // here.
                    mRawImageFormation.texture = null;
                }
                mRawImageFormation = null;
            }

            if (mMidFormationShow != null)
            {
                for (int i = 0; i < mMidFormationShow.Count; i++)
                {
                    // Each slot releases its own references before the list is cleared.
                    mMidFormationShow[i].OnDestroy();
                    mMidFormationShow[i] = null;
                }
                mMidFormationShow.Clear();
                mMidFormationShow = null;
            }
        }
    }
}
