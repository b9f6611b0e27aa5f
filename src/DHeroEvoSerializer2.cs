/*
 * Loads the HeroEvolution2 table with the same structure and lookups as the HeroEvolution loader.
 * The difference is that each row is built with EvoTypeEnum.Evo2. Rows arrive one per
 * OnLogicExportXml call into an array sized on the first call. Each lookup returns the first row
 * in table order whose field equals the argument, or null. Destroy nulls the array, so DataIsEmpty
 * reports true until the next load.
 */
using Civilization.Lanuch.XML;
using UnityEngine;
using Civilization.Lanuch.Serializer;
using Civilization.Lanuch.Utils;
using Civilization.GameLogic.Xml.Serializer;

public class DHeroEvoSerializer2 : XmlSerializer
{
    [SerializeField]
    private DHeroEvoInfo[] mArrays;
    public const string FileName = "HeroEvolution2";

    public DHeroEvoSerializer2()
    {

    }

    public override bool DataIsEmpty()
    {
        return mArrays == null;
    }


    /// <summary>
    /// iRow must stay below the iMaxRows passed on the first call, because the array is never
    /// resized.
    /// </summary>
    public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
    {
        if (mArrays == null)
        {
            mArrays = new DHeroEvoInfo[iMaxRows];
        }

        // Passing Evo2 here is the only point where this loader's rows differ from those built by
        // the Evo1 loader.
        DHeroEvoInfo evoInfo = new DHeroEvoInfo(table, DHeroEvoInfo.EvoTypeEnum.Evo2);
        mArrays[iRow] = evoInfo;
    }

    //根据英雄获取信息
    public DHeroEvoInfo GetEvoInfoByHeroID(string heroID)
    {
        if (mArrays != null)
        {
            for (int i = 0; i < mArrays.Length; i++)
            {
                // Matching is by string value, and duplicates after the first match are never
                // reached.
                if (mArrays[i].HeroID == heroID)
                {
                    return mArrays[i];
                }
            }
        }
        return null;
    }

    //根据进化后英雄获取信息
    public DHeroEvoInfo GetEvoInfoByNewHeroID(string newheroID)
    {
        if (mArrays != null)
        {
            for (int i = 0; i < mArrays.Length; i++)
            {
                // Same scan, keyed on the hero that results from the evolution.
                if (mArrays[i].NewHeroID == newheroID)
                {
                    return mArrays[i];
                }
            }
        }
        return null;
    }

    //根据消耗的卡牌获取信息
    public DHeroEvoInfo GetEvoInfoByConsumeID(string consumeCardID)
    {
        if (mArrays != null)
        {
            for (int i = 0; i < mArrays.Length; i++)
            {
                // Same scan, keyed on the consumed card ID.
                if (mArrays[i].ConsumeCardID == consumeCardID)
                {
                    return mArrays[i];
                }
            }
        }
        return null;
    }

    public override void Destroy()
    {
        mArrays = null;
    }
}
