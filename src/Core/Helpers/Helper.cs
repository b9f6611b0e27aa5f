/*
 * A single persistent GameObject carries this component, and its Update and LateUpdate fan out
 * each frame to the helper services that implement IUpdate or ILateUpdate. Create builds that
 * object, allocates the services into public static fields, and sorts the update lists so higher
 * Prior values run first. Load, UnLoad and Destroy then call lifecycle methods on the stored
 * services in a fixed order. The QQ message helper is created and takes part only when
 * LaunchInfo.bQQ is set. Create must run before the other static calls, since they dereference the
 * static fields directly.
 */
using System.Collections.Generic;
using UnityEngine;
using Civilization.Core.Interface;
using Civilization.Launch;
using Civilization.Launch.Helpers;
using static Civilization.GameLogic.API;
using Civilization.GameLogic.UI;
using API = Civilization.GameLogic.API;

namespace Civilization.Core.Helpers
{
	public class Helper : MonoBehaviour
	{
		public static TimeHelper Timer;
		public static AssetHelper Asset;
		public static GuiHelper GUI;
		public static PoolHelper Pool;
		public static GlobalCacheHelper GlobalCache;
		public static NetHelper Net;
		public static WorldTileCache worldTileCache;
		public static SdkHelper Sdk;
		public static ShopHelper shopHelper;
		public static RepeatStatement repeatStatement;
		public static QQMsgHelper mQQMsgHelper;

		/// <summary>
		/// Filled once by Create and already sorted by Prior. These stay null until then, which the
		/// per-frame loops check for.
		/// </summary>
		private static IUpdate[] mUpdates;
		private static ILateUpdate[] mLateUpdates;

		void Awake()
		{
			// Keeps the helper object, and with it the per-frame dispatch, alive across scene
			// loads.
			GameDontDestroys.Instance.DontDestroyOnLoad(gameObject);
		}

		void Update()
		{
			if (mUpdates != null)
			{
				for (int i = 0; i < mUpdates.Length; i++)
				{
					mUpdates[i].Update();
				}
			}
		}

		void LateUpdate()
		{
			if (mLateUpdates != null)
			{
				for (int i = 0; i < mLateUpdates.Length; i++)
				{
					mLateUpdates[i].LateUpdate();
				}
			}
		}

		public static void Create()
		{
			// The name must stay "Helper", because Destroy finds the object by this name to remove
			// it.
			GameObject helperObject = new GameObject("Helper");
			helperObject.AddComponent<Helper>();

			List<IUpdate> updates = new List<IUpdate>();
			List<ILateUpdate> lateUpdates = new List<ILateUpdate>();

			Timer = CreateHelper<TimeHelper>(ref updates, ref lateUpdates);
			Asset = CreateHelper<AssetHelper>(ref updates, ref lateUpdates);
			GUI = CreateHelper<GuiHelper>(ref updates, ref lateUpdates);
			Net = CreateHelper<NetHelper>(ref updates, ref lateUpdates);
			Pool = CreateHelper<PoolHelper>(ref updates, ref lateUpdates);
			GlobalCache = CreateHelper<GlobalCacheHelper>(ref updates, ref lateUpdates);
			Sdk = CreateHelper<SdkHelper>(ref updates, ref lateUpdates);
			shopHelper = CreateHelper<ShopHelper>(ref updates, ref lateUpdates);
			repeatStatement = CreateHelper<RepeatStatement>(ref updates, ref lateUpdates);
			worldTileCache = CreateHelper<WorldTileCache>(ref updates, ref lateUpdates);

			if (LaunchInfo.bQQ)
			{
				mQQMsgHelper = CreateHelper<QQMsgHelper>(ref updates, ref lateUpdates);
			}

			// IUpdate
			updates.Sort(OnPriorCompare);
			// ILateUpdate
			lateUpdates.Sort(OnPriorCompare);

			mUpdates = updates.ToArray();
			mLateUpdates = lateUpdates.ToArray();
		}

		public static void ShowChatText(string text)
		{
			API.CommonUI.OpenWaitPanel(99999999, SystemWaitPanel.PANEL_TYPE.TYPE_TIPS_BLOCK, string.Empty);		
		}

		public static void Destroy()
		{
			Timer.OnSystemDestroy();
			Asset.OnSystemDestroy();
			GUI.OnSystemDestroy();
			Net.OnSystemDestroy();
			Pool.OnSystemDestroy();
			GlobalCache.OnSystemDestroy();
			shopHelper.OnSystemDestroy();
			Sdk.OnSystemDestroy();
			worldTileCache.OnSystemDestroy();

			if(LaunchInfo.bQQ)
			{
				mQQMsgHelper.OnSystemDestroy();
			}

			// Clearing the array stops Update dispatch at once, since Object.Destroy below only
			// takes effect at the end of the frame.
			mUpdates = null;
			GameObject helper = GameObject.Find("Helper");
			if (helper != null)
			{
				Object.Destroy(helper);
			}
		}

		public static void Load()
		{
			Timer.OnSystemLoad();
			Asset.OnSystemLoad();
			GUI.OnSystemLoad();
			Net.OnSystemLoad();
			Pool.OnSystemLoad();
			GlobalCache.OnSystemLoad();
			shopHelper.OnSystemLoad();
			Sdk.OnSystemLoad();
			worldTileCache.OnSystemLoad();

			if(LaunchInfo.bQQ)
			{
				mQQMsgHelper.OnSystemLoad();
			}
		}

		public static void UnLoad()
		{
			Timer.OnSystemUnload();
			Asset.OnSystemUnload();
			GUI.OnSystemUnload();
			Net.OnSystemUnload();
			Pool.OnSystemUnload();
			GlobalCache.OnSystemUnload();
			shopHelper.OnSystemUnload();
			Sdk.OnSystemUnload();
			worldTileCache.OnSystemUnload();

			if(LaunchInfo.bQQ)
			{
				mQQMsgHelper.OnSystemUnload();
			}
		}

		static private T CreateHelper<T>(ref List<IUpdate> updates,ref List<ILateUpdate> lateUpdates) where T : BaseHelper
		{
			T var = AllocHelper.CreateVar<T>();
			if (var is IUpdate)
			{
				// The checks are exclusive, so a helper implementing both interfaces is registered
				// only for Update.
				updates.Add(var as IUpdate);
			}
			else if (var is ILateUpdate)
			{
				lateUpdates.Add(var as ILateUpdate);
			}
			return var;
		}

		static private int OnPriorCompare(IUpdate x, IUpdate y)
		{
			return OnPriorCompare(x as BaseHelper, y as BaseHelper);
		}

		static private int OnPriorCompare(ILateUpdate x, ILateUpdate y)
		{
			return OnPriorCompare(x as BaseHelper, y as BaseHelper);
		}

		/// <summary>
		/// Sorts in descending Prior order: comparing Prior 5 with Prior 2 gives -1, so the 5 runs
		/// first. A null on either side, such as an object that is not a BaseHelper, counts as
		/// equal.
		/// </summary>
		static private int OnPriorCompare(BaseHelper x, BaseHelper y)
		{
			if (x == null)
			{
				return 0;
			}
			if (y == null)
			{
				return 0;
			}
			if (x.Prior > y.Prior)
			{
				return -1;
			}
			else if (x.Prior == y.Prior)
			{
				return 0;
			}
			return 1;
		}
	}
}
