/*
 * Turns a technology id into a localized description of the stat bonuses it grants. The technology
 * record from the tech serializer names a property pack. That pack is looked up first among city
 * packs and, only when no city pack matches, among hero packs. Each property in the pack becomes a
 * localized text fragment. The three serializers are fetched from API.Serial on first use and
 * cached. The lifecycle overrides do no work of their own and pass through the base service's
 * result.
 */
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Tools;
using System;
using UnityEngine;
namespace Civilization.GameLogic.Service
{
    public class TechnologyDataService : BaseService
    {
        ScieTechChooseRecord scieTechChoose;
        ScieTechFinishRecord scieTechFinish;
        ScieTechInvestRecord scieTechInvest;
        HeroPropPackSerializer _heroPropPack;
        /// <summary>
        /// Fetched lazily on first access and kept; if the fetch yields null, it is tried again on
        /// the next access.
        /// </summary>
        HeroPropPackSerializer heroPropPack {
            get
            {
                if (_heroPropPack == null) {
                    _heroPropPack = API.Serial.GetSerializer<HeroPropPackSerializer>();
                }
                return _heroPropPack;
            }

        }
        CityPropPackSerializer _cityPropPack;
        CityPropPackSerializer cityPropPack
        {
            get
            {
                if (_cityPropPack == null)
                {
                    _cityPropPack = API.Serial.GetSerializer<CityPropPackSerializer>();
                }
                return _cityPropPack;
            }

        }
        ScieTechSerializer _techSerializer;
        ScieTechSerializer techSerializer {
            get
            {
                if (_techSerializer == null) {
                    _techSerializer = API.Serial.GetSerializer<ScieTechSerializer>();
                }
                return _techSerializer;
            }
        }
        public TechnologyDataService() { }

        public override Boolean Create()
        {
            if (base.Create())
            {
                return true;
            }
            return false;
        }

        public override Boolean Start(Civilization.Core.Var.VarStore varStore = null)
        {
            if (base.Start(varStore))
            {

                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns string.Empty when the serializer, the technology or both packs are missing. A
        /// matching city pack whose property list is null or empty also yields string.Empty, and in
        /// that case the hero packs are not tried.
        /// </summary>
        public String GetTechnologDes(int id) {
            if (techSerializer != null) {
                var techInfo = techSerializer.GetScieTechInfo(id);
                if (techInfo != null) {
                    // Modify holds the id of the property pack the technology applies.
                    var packID = techInfo.Modify;
                    var cityInfo = cityPropPack.GetPackInfo(packID);
                    if (cityInfo != null)
                    {
                        if (cityInfo.PropList != null && cityInfo.PropList.Count > 0)
                        {
                            var str = string.Empty;
                            PropInfo info = null;
                            for (int i = 0; i < cityInfo.PropList.Count; i++)
                            {
                                info = cityInfo.PropList[i];
                                if (info != null)
                                {
                                    // Fragments are joined with no separator, in list order; null
                                    // entries are skipped.
                                    str += GetPropString(info);
                                }
                            }
                            return str;
                        }
                    }
                    else
                    {
                        var HerpPackInfo = heroPropPack.GetPackInfo(packID);
                        if (HerpPackInfo != null)
                        {
                            var str = string.Empty;
                            PropInfo info = null;
                            for (int i = 0; i < HerpPackInfo.PropList.Count; i++)
                            {
                                info = HerpPackInfo.PropList[i];
                                if (info != null)
                                {
                                    str += GetPropString(info);
                                }
                            }
                            return str;
                        }

                    }
                }

            }
            return string.Empty;
        }
        public ScieTechInfo GetScieTechInfo(int id) {
            if (techSerializer != null) {
                return techSerializer.GetScieTechInfo(id);
            }
            return null;
        }
        /// <summary>
        /// Makes two text lookups. The first gets the type text for "UIPropType_" plus the type.
        /// The second uses a key built from "UIPropName_", the name, that looked-up type text and
        /// the value. Returns string.Empty for null input.
        /// </summary>
        private String GetPropString(PropInfo propInfo) {
            if (propInfo != null) {
                var propType = API.Text.GetUIString("UIPropType_" + propInfo.PropType);
                return API.Text.GetUIString("UIPropName_" + propInfo.PropName + propType+ propInfo.PropVaule);
            }
            return string.Empty;
        }

        public override Boolean Stop()
        {
            if (base.Stop())
            {
                return true;
            }
            return false;
        }

        public override Boolean Reset()
        {
            if (base.Reset())
            {
                return true;
            }
            return false;
        }

        public override Boolean Destroy()
        {
            if (base.Destroy()) 
            {
                return true;
            }
            return false;
        }
    }

}
