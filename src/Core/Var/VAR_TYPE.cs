namespace Civilization.Core.Var
{
    /// <summary>
    /// The kind of value held by one entry of a VarStore. The numbers are the type tags written
    /// with each value when a VarStore is sent over the network, so they must not change.
    /// </summary>
    public enum VAR_TYPE : byte
    {
        VAR_TYPE_NONE = 0,
        VAR_TYPE_BOOL = 1,
        VAR_TYPE_INT = 2,
        VAR_TYPE_INT64 = 3,
        VAR_TYPE_FLOAT = 4,
        VAR_TYPE_DOUBLE = 5,
        VAR_TYPE_STRING = 6,
        VAR_TYPE_WIDESTR = 7,
        VAR_TYPE_UNITYID = 8,
        VAR_TYPE_OBJECT = 9,
        VAR_TYPE_BYTES = 10,
        VAR_TYPE_BYTE = 11,
        VAR_TYPE_SHORT = 12,
        VAR_TYPE_UOBJ = 13,
        VAR_TYPE_VECTOR3 = 14,
        VAR_TYPE_DELEGATE = 15,
    }
}
