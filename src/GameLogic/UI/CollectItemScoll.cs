/*
 * Draws one cell of the collection tab for a single march purpose: a localized label, a background
 * texture at half opacity and a small 3D model. The model is a boat for salvage and a marching
 * army for every other purpose. SetData picks the label key, texture, animation action and
 * rotation angle from the purpose, then creates a model only if the matching controller is still
 * null. ClearController destroys any model and runs from both Destroy and ClearData.
 */
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.Model;
using Civilization.Lanuch;
using Civilization.Launch.Event;
using Civilization.Lanuch.Serializer;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extends;



namespace Civilization.GameLogic.UI
{
    public class CollectItemScoll : ScrollCellBase
    {
        private CRawImage cRawImage;
        private CText nameTxt;

        /// <summary>
        /// Each controller stays null until SetData builds the matching model, and goes back to
        /// null in ClearController.
        /// </summary>
        private BoatController mBoatController = null;
        private MapArmyController mArmyController = null;

        public CollectItemScoll() : base() { }

        public override void Init()
        {
            cRawImage = GetChild<CRawImage>("rawTex");
            nameTxt = GetChild<CText>("imgNameBg/text");
        }

        public override void SetData(object value)
        {
            base.SetData(value);
            CollectItemScollData scollData = value as CollectItemScollData;
            if (scollData != null)
            {
                string uiStr = string.Empty;
                string texId = string.Empty;

                string action = string.Empty;
                int angle = 0;

                // Collect, search and train share texture res_2360 and angle 300 and differ only
                // in label and action; salvage uses res_820, the Run action and angle 200. Any
                // other type leaves every string empty and the angle at 0.
                switch (scollData.MarchType)
                {
                    case ServerData.MarchType.PURPOSE_TYPE_COLLECT:
                        uiStr = "UI_Collect";
                        texId = "res_2360";

                        action = "Collect";
                        angle = 300;
                        break;
                    case ServerData.MarchType.PURPOSE_TYPE_SEARCH:
                        uiStr = "UI_Search";
                        texId = "res_2360";

                        action = "Search";
                        angle = 300;

                        break;
                    case ServerData.MarchType.PURPOSE_TYPE_TRAIN:
                        uiStr = "UI_Train";
                        texId = "res_2360";

                        action = "Drill";
                        angle = 300;
                        break;
                    case ServerData.MarchType.PURPOSE_TYPE_SALVAGE:
                        uiStr = "UI_Salvage";
                        texId = "res_820";

                        action = "Run";
                        angle = 200;
                        break;
                }
                API.UITools.SetRawImage(cRawImage, Define.ResourceDefine.ResourceResearchPath, texId);
                // The background texture is drawn with a white tint at alpha 0.5.
                cRawImage.color = new Color(1f, 1f, 1f, 0.5f);
                nameTxt.text = API.Text.GetUIString(uiStr);

                if (scollData.MarchType == ServerData.MarchType.PURPOSE_TYPE_SALVAGE)
                {
                    if (mBoatController == null)
                    {
                        mBoatController = API.UITools.SetBoatModelIcon(gameObject, Vector3.zero, angle, 1, action, "High");
                    }
                }
                else if (mArmyController == null)
                {
                    // The army model is moved to local position (22, -13.5, 0) after it is
                    // created, while the boat model gets Vector3.zero through the creating call
                    // itself.
                    mArmyController = API.UITools.SetMarchModleIcon(gameObject, true, angle, 1, action, "Normal", 100);
                    if (mArmyController != null)
                    {
                        mArmyController.gameObject.transform.localPosition = new Vector3(22f, -13.5f, 0f);
                    }
                }
            }
        }

        public override void Destroy()
        {
            ClearController();
            base.Destroy();
        }

        private void ClearController() {

            if (mBoatController != null)
            {
                mBoatController.Destroy();
                mBoatController = null;
            }
            if (mArmyController != null)
            {
                mArmyController.Destroy();
                mArmyController = null;
            }
        }

        public override void ClearData()
        {
            // Dropping the models here lets a recycled cell build the model that fits its next
            // data.
            ClearController();
            base.ClearData();
        }
    }
}
