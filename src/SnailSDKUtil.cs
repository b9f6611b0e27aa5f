/*
 * Provides a lazily created shared instance through getInstance and static entry points that take
 * a method name, an optional class name and arguments. AndroidShopDataMgr calls CallStaticRegister
 * to request SKU details.
 */
using UnityEngine;
using Civilization.Launch.Helpers;


public class SnailSDKUtil {

   private  static  SnailSDKUtil mSnailSDKUtil = null;

    private SnailSDKUtil()
    {
        try{
        }catch (System.Exception ex){
            LogHelper.LogWarning(ex);
        }
    }

    /// <summary>
    /// Creates the instance on the first call and returns the same one afterwards, with no locking.
    /// </summary>
    public static SnailSDKUtil getInstance()
    {
        if (mSnailSDKUtil == null)
        {
            mSnailSDKUtil = new SnailSDKUtil();
        }
        return mSnailSDKUtil;
    }

    //调用静态无返回值的方法
    public static void CallStaticRegister(string method, string className = null, params object[] objects){

    }

    //调用对象无返回值的方法
    public static void CallObjectRegister(string method, string className,params object[] objects){

    }

    //调用静态类方法并获得结果
    public static T  CallStaticResult<T>(string method, string className, params object[] objects){
        // Both result methods return default(T): null for reference types, and zero or false for
        // value types.
        return default(T);

    }

    //调用对象方法并获得结果
    public static T  CallObjectResult<T>(string method, string className, params object[] objects){
        return default(T);
    }
}
