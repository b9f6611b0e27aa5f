using SysUtils;

namespace Civilization.Core.Var
{
    /// <summary>
    /// One typed value of a VarStore. The getters convert between the number kinds and between the
    /// two string kinds; any other kind asked of a value gives that kind's default.
    /// </summary>
    public interface IVar
    {
        VAR_TYPE GetVarType();

        bool GetBool();

        int GetInt();

        long GetInt64();

        float GetFloat();

        double GetDouble();

        string GetString();

        string GetWideStr();

        UniqueID GetUniqueID();

        object GetObject();

        byte[] GetBytes();

        byte GetByte();

        short GetShort();

        UnityEngine.Object GetUObject();

        UnityEngine.Vector3 GetVector3();

        System.Delegate GetDelegate();

        IVar Clone();
    }
}
