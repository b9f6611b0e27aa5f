/*
 * Loads base configuration rows and provides one linear-scan lookup per field. Each lookup returns
 * the first row in load order whose field equals the argument, or null when nothing is loaded or
 * nothing matches. Only GetByType combines two fields, type and level. Only GetBySkills compares a
 * list by its contents, using System.Linq; every other lookup compares a single int or string.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using static Civilization.GameLogic.API;
using Civilization.Lanuch.XML;
using Civilization.Logic;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
	public class Dbase_configSer : XmlSerializer
	{
		[SerializeField]
		private Dbase_configInfo[] mArrays;

		public string FileName
		{
			get
			{
				return GetXMLName ("base_config");
			}
		}

		/// <summary>
		/// Allocates the array from iMaxRows on the first row and stores each row at iRow, so iRow
		/// must stay below that first iMaxRows.
		/// </summary>
		public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
		{
			if (mArrays == null)
			{
				mArrays = new Dbase_configInfo[iMaxRows];
			}
			mArrays[iRow] = new Dbase_configInfo(table);
		}

		public override bool DataIsEmpty()
		{
			return mArrays == null;
		}

		public override void Destroy()
		{
			mArrays = null;
			base.Destroy();
		}

		public Dbase_configInfo GetById (int id)
		{
			if (mArrays == null) {
				return null;
			}
			// Fields are not indexed, so each call scans up to every row and the cost grows with
			// the row count.
			for (int i = 0; i < mArrays.Length; i++)
			{
				if (mArrays[i].Id == id)
					return mArrays[i];
			}

			return null;
		}

		/// <summary>
		/// Both fields must match: with rows (type 1, level 2) and (type 1, level 3), GetByType(1,
		/// 3) returns the second row. GetByLevel(3), by contrast, returns whichever level-3 row was
		/// loaded first, whatever its type.
		/// </summary>
		public Dbase_configInfo GetByType (int type, int level)
		{
			if (mArrays == null) {
				return null;
			}
			for (int i = 0; i < mArrays.Length; i++) {
				if (mArrays [i].Type == type && mArrays [i].Level == level)
					return mArrays [i];
			}

			return null;
		}

		public Dbase_configInfo GetByLevel(int level)
		{
			if (mArrays == null) {
				return null;
			}
			for (int i = 0; i < mArrays.Length; i++)
			{
				if (mArrays[i].Level == level)
					return mArrays[i];
			}

			return null;
		}

		public Dbase_configInfo GetByStamina(int stamina)
		{
			if (mArrays == null) {
				return null;
			}
			for (int i = 0; i < mArrays.Length; i++)
			{
				if (mArrays[i].Stamina == stamina)
					return mArrays[i];
			}

			return null;
		}

		public Dbase_configInfo GetByPolicy(int policy)
		{
			if (mArrays == null) {
				return null;
			}
			for (int i = 0; i < mArrays.Length; i++)
			{
				if (mArrays[i].Policy == policy)
					return mArrays[i];
			}

			return null;
		}

		public Dbase_configInfo GetBySkills(List<int> skills)
		{
			if (mArrays == null) {
				return null;
			}
			for (int i = 0; i < mArrays.Length; i++)
			{
				// Matches when both lists are the same reference, including both null, or hold the
				// same values in the same order. For example, [1, 2] matches [1, 2] but not [2, 1]
				// or [1, 2, 3]. A null argument matches only a row whose Skills is null.
				if (mArrays[i].Skills == skills || (mArrays[i].Skills != null && skills != null && mArrays[i].Skills.SequenceEqual(skills)))
					return mArrays[i];
			}

			return null;
		}

		public Dbase_configInfo GetBySkillLevel(int skilllevel)
		{
			if (mArrays == null) {
				return null;
			}
			for (int i = 0; i < mArrays.Length; i++)
			{
				if (mArrays[i].SkillLevel == skilllevel)
					return mArrays[i];
			}

			return null;
		}

		public Dbase_configInfo GetByBindingId(int bindingid)
		{
			if (mArrays == null) {
				return null;
			}
			for (int i = 0; i < mArrays.Length; i++)
			{
				if (mArrays[i].BindingId == bindingid)
					return mArrays[i];
			}

			return null;
		}

		public Dbase_configInfo GetByDrop(int drop)
		{
			if (mArrays == null) {
				return null;
			}
			for (int i = 0; i < mArrays.Length; i++)
			{
				if (mArrays[i].Drop == drop)
					return mArrays[i];
			}

			return null;
		}

		public Dbase_configInfo GetBySpecialDrop(int specialdrop)
		{
			if (mArrays == null) {
				return null;
			}
			for (int i = 0; i < mArrays.Length; i++)
			{
				if (mArrays[i].SpecialDrop == specialdrop)
					return mArrays[i];
			}

			return null;
		}

		public Dbase_configInfo GetByTotalValue(int totalvalue)
		{
			if (mArrays == null) {
				return null;
			}
			for (int i = 0; i < mArrays.Length; i++)
			{
				if (mArrays[i].TotalValue == totalvalue)
					return mArrays[i];
			}

			return null;
		}

		public Dbase_configInfo GetByTotalPeople(int totalpeople)
		{
			if (mArrays == null) {
				return null;
			}
			for (int i = 0; i < mArrays.Length; i++)
			{
				if (mArrays[i].TotalPeople == totalpeople)
					return mArrays[i];
			}

			return null;
		}

		public Dbase_configInfo GetByNickNameID(string nicknameid)
		{
			if (mArrays == null) {
				return null;
			}
			for (int i = 0; i < mArrays.Length; i++)
			{
				// Nickname IDs are strings compared ordinally and case-sensitively.
				if (mArrays[i].NickNameID == nicknameid)
					return mArrays[i];
			}

			return null;
		}

		public Dbase_configInfo GetByBigNickNameID(string bignicknameid)
		{
			if (mArrays == null) {
				return null;
			}
			for (int i = 0; i < mArrays.Length; i++)
			{
				if (mArrays[i].BigNickNameID == bignicknameid)
					return mArrays[i];
			}

			return null;
		}

	}
}
