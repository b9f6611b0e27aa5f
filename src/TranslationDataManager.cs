/*
 * Caches chat translations and their per-key translation state, with separate caches for each UI
 * language, and times out requests that get no reply. OnTranslationStateChange works as a toggle:
 * it shows a cached translation, blocks the request at the usage limit, or marks the key
 * IsTranslating, records the server time and sends a translate request. Replies arrive as events:
 * event 25 stores the text and marks success, and event 26 maps an error code to a failure state.
 * A timer that repeats every half second turns any IsTranslating entry older than FailureSecond
 * into a failure. Every state change raises event 24 so views can refresh. Init needs a role id,
 * and a change of role wipes all the caches.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Delegate;

public static class TranslationDataManager
{
	///遇见翻译失败的问题就加上失败几秒状态
	private static int FailureSecond = 15;

	/// <summary>
	/// 翻译内容池
	/// </summary>
	public static Dictionary<Civilization.Launch.Language.Language.LanguageType, Dictionary<string, string>> mTranlationDic = new Dictionary<Civilization.Launch.Language.Language.LanguageType, Dictionary<string, string>>();
	/// <summary>
	/// 翻译状态池
	/// </summary>
	public static Dictionary<Civilization.Launch.Language.Language.LanguageType, Dictionary<string, TranslationState>> mTranlationStateDic = new Dictionary<Civilization.Launch.Language.Language.LanguageType, Dictionary<string, TranslationState>>();
	/// <summary>
	/// 翻译之状态持续时间记录
	/// </summary>
	public static Dictionary<Civilization.Launch.Language.Language.LanguageType, Dictionary<string, long>> mTranlationStateTimerDic = new Dictionary<Civilization.Launch.Language.Language.LanguageType, Dictionary<string, long>>();

	/// <summary>
	/// 检查翻译状态
	/// </summary>
	private static string CheckTranslationStateTimer = "CheckTranslationStateTimer111";
	/// <summary>
	/// The last role id seen by Init; it starts empty, so the first non-empty id always triggers
	/// Clear.
	/// </summary>
	private static string RoleUID = string.Empty;

	public static void Init()
	{
		// With no role id, Init does nothing: no timer is started and no handlers are registered.
		if (!string.IsNullOrEmpty(Civilization.GameLogic.API.Role.UniqueId))
		{
			if (!Civilization.GameLogic.API.Role.UniqueId.Equals(RoleUID))
			{
				RoleUID = Civilization.GameLogic.API.Role.UniqueId;
				// Clear runs before the timer is created below, because Clear destroys that timer
				// and unregisters the handlers.
				Clear();
			}

			if (Helper.Timer.IsHaveTimer(CheckTranslationStateTimer))
			{
				Helper.Timer.DestroyTimer(CheckTranslationStateTimer);
			}
			// Checks for stalled requests twice a second, so a key is marked failed at most about
			// half a second after its 15-second window ends.
			Helper.Timer.CreateRepeatTimer(CheckTranslationStateTimer, 0.5f, OnCheckTranslationStateHandler, null);

			Civilization.GameLogic.API.Event.Add(Civilization.Launch.Event.EventDefine.Reserved_Message_Define_26, OnChatErrHandler);
			Civilization.GameLogic.API.Event.Add(Civilization.Launch.Event.EventDefine.Reserved_Message_Define_25, OnReceiveTranslateMsgHandler);
		}
	}

	/// <summary>
	/// Empties each per-language inner dictionary and then the outer ones, stops the timeout timer
	/// and unregisters both event handlers, so no translation replies are handled until Init runs
	/// again.
	/// </summary>
	public static void Clear()
	{
		if (null != mTranlationDic)
		{
			foreach (KeyValuePair<Civilization.Launch.Language.Language.LanguageType, Dictionary<string, string>> translationDic in mTranlationDic)
			{
				translationDic.Value.Clear();
			}

			mTranlationDic.Clear();
		}

		if (null != mTranlationStateDic)
		{
			foreach (KeyValuePair<Civilization.Launch.Language.Language.LanguageType, Dictionary<string, TranslationState>> translationStateDic in mTranlationStateDic)
			{
				translationStateDic.Value.Clear();
			}

			mTranlationStateDic.Clear();
		}

		if (null != mTranlationStateTimerDic)
		{
			foreach (KeyValuePair<Civilization.Launch.Language.Language.LanguageType, Dictionary<string, long>> translationStateTimerDic in mTranlationStateTimerDic)
			{
				translationStateTimerDic.Value.Clear();
			}

			mTranlationStateTimerDic.Clear();
		}


		if (Helper.Timer.IsHaveTimer(CheckTranslationStateTimer))
		{
			Helper.Timer.DestroyTimer(CheckTranslationStateTimer);
		}

		Civilization.GameLogic.API.Event.Remove(Civilization.Launch.Event.EventDefine.Reserved_Message_Define_26, OnChatErrHandler);
		Civilization.GameLogic.API.Event.Remove(Civilization.Launch.Event.EventDefine.Reserved_Message_Define_25, OnReceiveTranslateMsgHandler);
	}

	/// <summary>
	/// 收到翻译消息
	/// </summary>
	/// <param name="oEvent"></param>
	private static void OnReceiveTranslateMsgHandler(Civilization.GameLogic.Event.ObjectEvent oEvent)
	{
		// Slot 0 holds the chat content key and slot 1 holds the translated text.
		if (null != oEvent && null != oEvent.data && oEvent.data.GetCount() > 0)
		{
			string chatContentKey = oEvent.data.GetString(0);
			string srcContent = oEvent.data.GetString(1);

			if (string.IsNullOrEmpty(chatContentKey) || string.IsNullOrEmpty(srcContent))
			{
				return;
			}

			if (!string.IsNullOrEmpty(srcContent) && !Civilization.GameLogic.API.Role.HasMonthCard)
			{
				// Reports one translation use for each received translation, unless the role has a
				// month card.
				Civilization.GameLogic.API.Chat.SendAddTranslationCount();
			}

			// Stored under the current UI language, so the text only shows while that language is
			// active.
			AddTranslateContent(chatContentKey, srcContent);
			
			TranslationState translateState = TranslationDataManager.GetTranslateState(chatContentKey);

			// Event 24 is sent only when the state actually changes; a repeated reply for a key
			// that already succeeded overwrites the text without a refresh.
			if (translateState != TranslationState.TranslatedSuccess)
			{
				TranslationDataManager.SetTranslateState(chatContentKey, TranslationDataManager.TranslationState.TranslatedSuccess);

				Civilization.GameLogic.API.Event.Send(Civilization.Launch.Event.EventDefine.Reserved_Message_Define_24, null);
			}
		}
	}

	/// <summary>
	/// 处理翻译失败的消息
	/// </summary>
	/// <param name="oEvent"></param>
	static private void OnChatErrHandler(Civilization.GameLogic.Event.ObjectEvent oEvent)
    {
        if (oEvent == null || oEvent.data == null || oEvent.data.GetCount() == 0)
        {
            return;
        }

        oEvent.data.Position = 0;
        int msgID = oEvent.data.GetInt(0);
        // Any other message id on this event is ignored; only 760001 is handled as a translation
        // error here.
        if (msgID != 760001)
        {
            return;
        }

		string chatContentKey = oEvent.data.GetString(1);
		int youdaoErrorCode = oEvent.data.GetInt(2);

		Civilization.Launch.Helpers.LogHelper.Log("TranslationErr: \t"
			+ "key: " + chatContentKey + "\t"
			+ "youdaoErrorCode: " + youdaoErrorCode);

		// Code 102 maps to the unsupported-language state; 108, 111 and 401 map to maintenance;
		// any other code is a plain failure. For example, 401 becomes TranslationMaintenance,
		// which GetStateContent shows as "UI_Translate4".
		switch (youdaoErrorCode)
		{
			case 102:
				// SetTranslateState also drops the key's timestamp, so the timeout check cannot
				// later change this state.
				TranslationDataManager.SetTranslateState(chatContentKey, TranslationDataManager.TranslationState.TranslationNotSupportLan);
				break;
			case 108:
			case 111:
			case 401:
				TranslationDataManager.SetTranslateState(chatContentKey, TranslationDataManager.TranslationState.TranslationMaintenance);
				break;
			default:
				TranslationDataManager.SetTranslateState(chatContentKey, TranslationDataManager.TranslationState.TranslatedFailure);
				break;
		}
		Civilization.GameLogic.API.Event.Send(Civilization.Launch.Event.EventDefine.Reserved_Message_Define_24, null);
	}

	private static void OnCheckTranslationStateHandler(VarStore var)
	{
		if (null == mTranlationStateDic ||
			null == mTranlationStateTimerDic)
		{
			return;
		}

		// Only the current language is checked; IsTranslating keys stored under another language
		// keep their state until that language is active again.
		Civilization.Launch.Language.Language.LanguageType currentLanType = Civilization.Launch.Language.Language.LanguageVersion;
		Dictionary<string, TranslationState> TranslationStateDic = null;
		Dictionary<string, long> TranslationStateTimerDic = null;

		if (mTranlationStateDic.ContainsKey(currentLanType)
			&& mTranlationStateTimerDic.ContainsKey(currentLanType))
		{
			TranslationStateDic = mTranlationStateDic[currentLanType];
			TranslationStateTimerDic = mTranlationStateTimerDic[currentLanType];

			// Expired keys are collected first and removed after the loop, because removing
			// entries from a Dictionary while enumerating it throws InvalidOperationException.
			List<string> removeKeyList = new List<string>();
			foreach (KeyValuePair<string, long> timerKeyValue in TranslationStateTimerDic)
			{
				// Example: a key stamped at 1000 is checked at 1015, the difference of 15 is at
				// least FailureSecond, and the key still shows IsTranslating, so it becomes
				// TranslatedFailure.
				if (Civilization.GameLogic.API.GameTime.GetServerTimestamp - TranslationStateTimerDic[timerKeyValue.Key] >= FailureSecond
					&& TranslationStateDic.ContainsKey(timerKeyValue.Key)
					&& TranslationStateDic[timerKeyValue.Key] == TranslationState.IsTranslating)
				{
					TranslationStateDic[timerKeyValue.Key] = TranslationState.TranslatedFailure;
					removeKeyList.Add(timerKeyValue.Key);
				}
			}

			if (removeKeyList.Count > 0)
			{
				for (int i = 0; i < removeKeyList.Count; i++)
				{
					if (TranslationStateTimerDic.ContainsKey(removeKeyList[i]))
					{
						TranslationStateTimerDic.Remove(removeKeyList[i]);
					}
				}
				// One event 24 covers all keys that expired on this tick; nothing is sent when
				// none expired.
				Civilization.GameLogic.API.Event.Send(Civilization.Launch.Event.EventDefine.Reserved_Message_Define_24, null);
			}
		}
	}

	/// <summary>
	/// Creates the current language's state and timestamp dictionaries the first time they are
	/// needed, then inserts the key's state or overwrites it.
	/// </summary>
	public static void SetTranslateState(string chatContentKey, TranslationState translationState)
	{
		if (null == mTranlationStateDic ||
			null == mTranlationStateTimerDic)
		{
			return;
		}

		Dictionary<string, TranslationState> TranslationStateDic = null;
		Dictionary<string, long> TranslationStateTimerDic = null;

		Civilization.Launch.Language.Language.LanguageType currentLanType = Civilization.Launch.Language.Language.LanguageVersion;

		if (!mTranlationStateDic.ContainsKey(currentLanType))
		{
			TranslationStateDic = new Dictionary<string, TranslationState>();
			mTranlationStateDic.Add(currentLanType, TranslationStateDic);
		}
		else
		{
			TranslationStateDic = mTranlationStateDic[currentLanType];
		}

		if (!mTranlationStateTimerDic.ContainsKey(currentLanType))
		{
			TranslationStateTimerDic = new Dictionary<string, long>();
			mTranlationStateTimerDic.Add(currentLanType, TranslationStateTimerDic);
		}
		else
		{
			TranslationStateTimerDic = mTranlationStateTimerDic[currentLanType];
		}

		// Entering IsTranslating stamps, or restamps, the current server time, which restarts the
		// 15-second window; any other state removes the stamp so the timeout check skips the key.
		if (translationState == TranslationState.IsTranslating)
		{
			if (!TranslationStateTimerDic.ContainsKey(chatContentKey))
			{
				TranslationStateTimerDic.Add(chatContentKey, Civilization.GameLogic.API.GameTime.GetServerTimestamp);
			}
			else
			{
				TranslationStateTimerDic[chatContentKey] = Civilization.GameLogic.API.GameTime.GetServerTimestamp;
			}
		}
		else if (TranslationStateTimerDic.ContainsKey(chatContentKey))
		{
			TranslationStateTimerDic.Remove(chatContentKey);
		}

		if (TranslationStateDic.ContainsKey(chatContentKey))
		{
			TranslationStateDic[chatContentKey] = translationState;
		}
		else
		{
			TranslationStateDic.Add(chatContentKey, translationState);
		}
	}

	/// <summary>
	/// Returns NotTranslated when either the current language or the key has no entry.
	/// </summary>
	public static TranslationState GetTranslateState(string chatContentKey)
	{
		if (null == mTranlationDic)
		{
			return TranslationState.NotTranslated;
		}

		Civilization.Launch.Language.Language.LanguageType currentLanType = Civilization.Launch.Language.Language.LanguageVersion;
		Dictionary<string, TranslationState> mTranslationDicChildChild = null;

		if (mTranlationStateDic.ContainsKey(currentLanType))
		{
			mTranslationDicChildChild = mTranlationStateDic[currentLanType];

			if (null != mTranslationDicChildChild
				&& mTranslationDicChildChild.ContainsKey(chatContentKey))
			{
				return mTranslationDicChildChild[chatContentKey];
			}
		}

		return TranslationState.NotTranslated;
	}

	/// <summary>
	/// A later translation for the same key and language overwrites the earlier one.
	/// </summary>
	public static void AddTranslateContent(string chatContentKey, string translationContent)
	{
		if (null == mTranlationDic)
		{
			return;
		}

		Civilization.Launch.Language.Language.LanguageType currentLanType = Civilization.Launch.Language.Language.LanguageVersion;
		Dictionary<string, string> mTranslationDicChild = null;

		if (!mTranlationDic.ContainsKey(currentLanType))
		{
			mTranslationDicChild = new Dictionary<string, string>();
			mTranlationDic.Add(currentLanType, mTranslationDicChild);
		}
		else
		{
			mTranslationDicChild = mTranlationDic[currentLanType];
		}

		if (mTranslationDicChild.ContainsKey(chatContentKey))
		{
			mTranslationDicChild[chatContentKey] = translationContent;
		}
		else
		{
			mTranslationDicChild.Add(chatContentKey, translationContent);
		}
	}

	/// <summary>
	/// Returns an empty string when nothing is stored; callers test with IsNullOrEmpty, so an empty
	/// translation counts as none.
	/// </summary>
	public static string GetTranslateContent(string chatContentKey)
	{
		if (null == mTranlationDic)
		{
			return string.Empty;
		}

		Civilization.Launch.Language.Language.LanguageType currentLanType = Civilization.Launch.Language.Language.LanguageVersion;
		Dictionary<string, string> mTranslationDicChild = null;

		if (mTranlationDic.ContainsKey(currentLanType))
		{
			mTranslationDicChild = mTranlationDic[currentLanType];

			if (null != mTranslationDicChild
				&& mTranslationDicChild.ContainsKey(chatContentKey))
			{
				return mTranslationDicChild[chatContentKey];
			}
		}

		return string.Empty;
	}


	/// <summary>
	/// Emoji are stripped from the original text before it is sent; handler, if given, is called
	/// with null after each state change except in the in-progress case, which returns at once.
	/// </summary>
	public static void OnTranslationStateChange(string transKey, string naturalContent, long roomID = 0, OnEventDelegate handler = null)
	{
		naturalContent = Civilization.GameLogic.API.UITools.GetUnEmojiText(naturalContent);

		TranslationState translateState = TranslationDataManager.GetTranslateState(transKey);

		if (translateState == TranslationState.IsTranslating)
		{
			//do nothing
			return;
		}

		string translationContent = TranslationDataManager.GetTranslateContent(transKey);

		switch (translateState)
		{
			case TranslationState.NotTranslated:
			case TranslationState.TranslatedFailure:
			case TranslationState.TranslationCountLimit:
			case TranslationState.TranslationMaintenance:
			case TranslationState.TranslationNotSupportLan:
				// A cached translation is shown again without a new request and without reporting
				// another use.
				if (!string.IsNullOrEmpty(translationContent))
				{
					TranslationDataManager.SetTranslateState(transKey, TranslationDataManager.TranslationState.TranslatedSuccess);
					if (null!=handler)
					{
						handler(null);
					}
					Civilization.GameLogic.API.Event.Send(Civilization.Launch.Event.EventDefine.Reserved_Message_Define_24, null);
				}
				else if (Civilization.GameLogic.API.Role.TranslationCount >= 100 && !Civilization.GameLogic.API.Role.HasMonthCard)
				{
					TranslationDataManager.SetTranslateState(transKey, TranslationDataManager.TranslationState.TranslationCountLimit);
					if (null!=handler)
					{
						handler(null);
					}
					Civilization.GameLogic.API.Event.Send(Civilization.Launch.Event.EventDefine.Reserved_Message_Define_24, null);
				}
				else
				{
					// The state and event 24 are set before SendTranslate, so the view shows the
					// request in progress before any reply can arrive.
					TranslationDataManager.SetTranslateState(transKey, TranslationDataManager.TranslationState.IsTranslating);
					if (null!=handler)
					{
						handler(null);
					}
					Civilization.GameLogic.API.Event.Send(Civilization.Launch.Event.EventDefine.Reserved_Message_Define_24, null);

					Civilization.GameLogic.API.Chat.SendTranslate(roomID, transKey, naturalContent);
				}

				break;

			case TranslationState.IsTranslating:
				if (!string.IsNullOrEmpty(translationContent))
				{
					TranslationDataManager.SetTranslateState(transKey, TranslationDataManager.TranslationState.TranslatedSuccess);
					if (null!=handler)
					{
						handler(null);
					}
					Civilization.GameLogic.API.Event.Send(Civilization.Launch.Event.EventDefine.Reserved_Message_Define_24, null);
				}

				break;

			case TranslationState.TranslatedSuccess:
				// Switching back to NotTranslated keeps the cached text, so the next toggle takes
				// the cached-content branch instead of sending a new request.
				TranslationDataManager.SetTranslateState(transKey, TranslationDataManager.TranslationState.NotTranslated);
				if (null!=handler)
				{
					handler(null);
				}
				Civilization.GameLogic.API.Event.Send(Civilization.Launch.Event.EventDefine.Reserved_Message_Define_24, null);
				break;
		}
	}

	/// <summary>
	/// Maps a state to a UI text key; NotTranslated and TranslatedSuccess share "UI_Translate1",
	/// and any unlisted value gives an empty string.
	/// </summary>
	public static string GetStateContent(TranslationState state)
	{
		switch (state)
		{
			case TranslationState.NotTranslated:
				return Civilization.GameLogic.API.Text.GetUIString("UI_Translate1");
			case TranslationState.IsTranslating:
				return Civilization.GameLogic.API.Text.GetUIString("UI_Translate2");
			case TranslationState.TranslatedFailure:
				return Civilization.GameLogic.API.Text.GetUIString("UI_Translate3");
			case TranslationState.TranslatedSuccess:
				return Civilization.GameLogic.API.Text.GetUIString("UI_Translate1");
			case TranslationState.TranslationCountLimit:
				return Civilization.GameLogic.API.Text.GetUIString("UI_Translate5");
			case TranslationState.TranslationMaintenance:
				return Civilization.GameLogic.API.Text.GetUIString("UI_Translate4");
			case TranslationState.TranslationNotSupportLan:
				return Civilization.GameLogic.API.Text.GetUIString("UI_Translate6");
			default:
				return string.Empty;
		}
	}

	/// <summary>
	/// The explicit int values keep each state's number fixed if members are reordered.
	/// </summary>
	public enum TranslationState : int
	{
		NotTranslated = 0,
		IsTranslating = 1,
		TranslatedFailure = 2,
		TranslatedSuccess = 3,
		TranslationCountLimit = 4,
		TranslationMaintenance = 5,
		TranslationNotSupportLan = 6,
	};
}
