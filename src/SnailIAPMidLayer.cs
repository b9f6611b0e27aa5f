/*
 * Static P/Invoke bindings to the MobileSnailKitForUnity native library for in-app purchases:
 * initialisation, queueing product ids, purchasing, handling unfinished purchases and removing
 * receipts, plus registration of callbacks for product info, failed, restored and completed
 * transactions.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class SnailIAPMidLayer : MonoBehaviour {

	/// <summary>
	/// Passes the array length as the count the native side receives; a null array throws here,
	/// before any native call.
	/// </summary>
	public static void pushProductIdToQueue(string[] productArray)
	{
		pushProductIdToQueue (productArray, (uint)productArray.Length);
	}
	[DllImport("MobileSnailKitForUnity")]
	private static extern void pushProductIdToQueue(string[] productArray ,uint count);

	[DllImport("MobileSnailKitForUnity")]
	public static extern void purchase ( string productId );
	[DllImport("MobileSnailKitForUnity")]
	public static extern void removeVerifyReceipt ( string receipt );
	[DllImport("MobileSnailKitForUnity")]
	public static extern void callInitFunction (string gameID, string serverID, string account, string playerName,string url);
	[DllImport("MobileSnailKitForUnity")]
	public static extern void test_call_back ();
	[DllImport("MobileSnailKitForUnity")]
	public static extern void handleUnfinishedPurchase ();
	/// <summary>
	/// Delegates handed to native code must stay referenced from managed code for as long as they
	/// are registered, or the garbage collector can reclaim them.
	/// </summary>
	[DllImport("MobileSnailKitForUnity")]
	public static extern void regist_get_productinfo_callback( GetProductInfoCallBack callback );
	[DllImport("MobileSnailKitForUnity")]
	public static extern void regist_failed_callback( FailedTransactionCallBack callback );
	[DllImport("MobileSnailKitForUnity")]
	public static extern void regist_restore_callback( RestoreTransactionCallBack callback );
	[DllImport("MobileSnailKitForUnity")]
	public static extern void regist_complete_callback( CompleteTransactionCallBack callback );	

	/// <summary>
	/// The completion and restore callbacks share one signature: product id, transaction id and
	/// verification key.
	/// </summary>
	public delegate void CompleteTransactionCallBack ( string productId , string transactionId , string verifyKey );
	public delegate void FailedTransactionCallBack ( string productId , string errorCode , int type );
	public delegate void GetProductInfoCallBack ( string productTitle , string productDes , string productPrice ,string productID );
	public delegate void RestoreTransactionCallBack ( string productId , string transactionId , string verifyKey );
}
