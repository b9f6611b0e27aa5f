/*
 * Read access to named properties and tables: each QueryProp method writes its value through the
 * ref argument and returns a bool. FindRecord looks up a table by name, and GetUID returns a
 * string identifier.
 */
using Civilization.GameLogic.Net;
using Civilization.GameLogic.Rank;
using ClientNet;
using SysUtils;
using Civilization.Core.Net;

namespace Civilization.Core.Interface
{
  interface IVirtualObejct
  {
    ITable FindRecord(string name);
    bool QueryPropBool(string strPropName, ref bool bResult);
    bool QueryPropInt(string strPropName, ref int iResult);
    bool QueryPropInt64(string strPropName, ref long iResult);
    bool QueryPropFloat(string strPropName, ref float fResult);
    bool QueryPropDouble(string strPropName, ref double dResult);
    bool QueryPropString(string strPropName, ref string strResult);
    bool QueryPropStringW(string strPropName, ref string strResult);
    bool QueryPropUniqueID(string strPropName, ref UniqueID oResult);
    string GetUID();
  }

  /// <summary>
  /// Table contract that adds an explicit Create step to ITable.
  /// </summary>
  interface IVirtualTable : ITable
  {
    void Create();
  }
}
