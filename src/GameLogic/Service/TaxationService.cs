/*
 * Requests the taxation table serializer asynchronously once base creation succeeds, and stores it
 * when the load callback delivers one. The other lifecycle overrides add no work of their own;
 * each returns the result of the matching base step.
 */
using UnityEngine;
using Civilization.Core;
using Civilization.Core.Var;
using Civilization.Lanuch.Serializer;
using Civilization.Lanuch.SystemText;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Net;
using Civilization.Logic.InnerCity;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.ServerData;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Scene;
namespace Civilization.GameLogic.Service
{
	public class TaxationService : BaseService
	{
        /// <summary>
        /// Stays null until OnTaxationSerializerLoad runs with a serializer. It is also null if the
        /// delivered object is not a TaxationSerializer, because the as-cast yields null.
        /// </summary>
        Civilization.Lanuch.Serializer.TaxationSerializer mTaxationSerializer = null;
        #region override
        public override bool Create()
		{
			if (base.Create())
			{
				// The load is only requested after base creation succeeds, and the serializer
				// arrives later through the callback. Create therefore returns true before the
				// field is set.
				API.Serial.GetSerializerAsync<Civilization.Lanuch.Serializer.TaxationSerializer>(OnTaxationSerializerLoad);
				return true;
			}
			return false;
		}
		private void OnTaxationSerializerLoad(string strSerializerName, Civilization.Lanuch.Serializer.Serializer serializer, Civilization.Core.Var.VarStore varStore)
		{
			// A null serializer leaves whatever was stored before untouched.
			if (serializer != null)
			{
                mTaxationSerializer = serializer as Civilization.Lanuch.Serializer.TaxationSerializer;
			}		
		}

		/// <summary>
		/// Start, Stop, Destroy and Reset only forward to the base lifecycle and report its result.
		/// </summary>
		public override bool Start(Civilization.Core.Var.VarStore varStore=null)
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

		public override bool Reset()
		{
			if(base.Reset())
			{
				return true;
			}
			return false;
		}
        #endregion
        #region function
        #endregion
 	}
}
