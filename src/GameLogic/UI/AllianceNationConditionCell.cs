/*
 * Scroll-list cell that shows one alliance nation condition: its text, a success image, and a
 * status label, both chosen by whether the condition is achieved. Init looks up the three child
 * controls by path, and SetData writes through them, so Init has to run before SetData. Destroy
 * drops the references.
 */
using Civilization.Core;
using Civilization.GameLogic.Service;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.Launch.Interface;
using Civilization.Core.Event;
using Civilization.Launch.Event;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class AllianceNationConditionCell : ScrollCellBase
    {
        CText mConditionText;
        CText mTextSuccess;
        CImage mImageSuccess;
        public AllianceNationConditionCell()
        {

        }
        public override void Init()
        {
            mConditionText = GetChild<CText>("Condition");
            mTextSuccess = GetChild<CText>("txtSuccess");
            mImageSuccess = GetChild<CImage>("imgSuccess");
        }
        public override void Destroy()
        {
            this.mConditionText = null;
            this.mTextSuccess = null;
            this.mImageSuccess = null;
            base.Destroy();
        }
        public override void SetData(object value)
        {
            base.SetData(value);
            // The cast gives null for any value that is not an AlliaNationCondition, so
            // wrong-typed data takes the same warning-and-return path as null data and leaves the
            // cell's previous texts in place.
            var condition = value as Civilization.GameLogic.Service.AllianceBuildNationService.AlliaNationCondition;
            if (condition == null)
            {
                Civilization.Launch.Helpers.LogHelper.LogWarning("SetData()  grid data is null!!!");
                return;
            }

            mImageSuccess.gameObject.SetActive(condition.achived);
            // achived true picks UI string AllianceNation007 and false picks AllianceNation008, so
            // the label always matches whether imgSuccess is shown.
            mTextSuccess.text = condition.achived ? API.Text.GetUIString("AllianceNation007") : API.Text.GetUIString("AllianceNation008");
            mConditionText.text = condition.condition;
        }
    }
}
