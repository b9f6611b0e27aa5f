/*
 * Wraps one MsgHandler created in the constructor, exposing its account keys and passing update,
 * exit, VIP and payment-page calls on to it. Each member checks the handler first, so the
 * properties return an empty string and the calls do nothing if it is null.
 */
using Civilization.Core.QQGameMsg;
using Civilization.Launch.Helpers;
using Civilization.Core.Interface;

namespace Civilization.Core.Helpers
{
	public class QQMsgHelper : BaseHelper, IUpdate
	{
		private MsgHandler mMsgHandler;

		public QQMsgHelper()
		{
			// Init receives the handler before its OnSystemCreate hook runs.
			mMsgHandler = AllocHelper.CreateVar<MsgHandler>();

			Init(mMsgHandler);

			mMsgHandler.OnSystemCreate();
		}
		public string openID
		{
			get
			{
				if (mMsgHandler != null)
					return mMsgHandler.OpenID;
				return string.Empty;
			}
		}

		public string openKey
		{
			get
			{
				if (mMsgHandler != null)
					return mMsgHandler.OpenKey;
				return string.Empty;
			}
		}

		public string pfkey
		{
			get
			{
				if (mMsgHandler != null)
					return mMsgHandler.PfKey;
				return string.Empty;
			}
		}

		public void Update()
		{
			if (mMsgHandler != null)
				mMsgHandler.OnSystemUpdate();
		}

		public void GameExit()
		{
			if (mMsgHandler != null)
				mMsgHandler.GameExit();
		}

		public void OpenVip()
		{
			if (mMsgHandler != null)
				mMsgHandler.OpenVip();
		}

		public void OpenPayUrl(string param)
		{
			if (mMsgHandler != null)
				mMsgHandler.OpenPayUrl(param);
		}

		public void OpenBuyVipUrl(string param)
		{
			if (mMsgHandler != null)
				mMsgHandler.OpenBuyVipUrl(param);
		}

	}
}
