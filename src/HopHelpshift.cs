/*
 * Wraps the Helpshift SDK for the game. Start installs the SDK with a config naming this
 * GameObject, and the public handlers taking one string receive the SDK's callback messages,
 * mostly to keep hasNewMessage in step with unread counts. Before an FAQ screen or conversation
 * opens, the SDK language and the player's name are pushed, and contact-us is offered only for the
 * listed language codes. updateMetaData sends level, ids and tags, some of which come from an MD5
 * hash of the device id. Event subscriptions made in Awake are removed in OnDestroy, and the show
 * methods need Start to have run so that _support exists.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

using Helpshift;

public class HopHelpshift : MonoBehaviour
{
	public static HopHelpshift Instance;

	HelpshiftSdk _support;
	/// <summary>
	/// Game language codes allowed to reach contact-us; "zh" and "cn" are mapped to SDK codes in
	/// UpdateSDKLang.
	/// </summary>
	List<string> _langsSupportContactUs;

	/// <summary>
	/// Set when an unread or in-app notification count above zero arrives, cleared when a
	/// conversation starts or ends.
	/// </summary>
	public bool hasNewMessage = false;

	void Awake()
	{
		Instance = this;
		DontDestroyOnLoad(gameObject);

		QuabeRex.EventManager.RegisterEvent( "Application_Will_Quit", OnApplicationWillQuit );
		QuabeRex.EventManager.RegisterEvent<string>( UserModel.DEVIDChangeEvent, DeviceIdChanged );

		_langsSupportContactUs = new List<string>( new string[] { "en","zh","ja","de","cn" } );
	}

	void OnDestroy()
	{
		QuabeRex.EventManager.UnregisterEvent( "Application_Will_Quit", OnApplicationWillQuit );
		QuabeRex.EventManager.UnregisterEvent<string>( UserModel.DEVIDChangeEvent, DeviceIdChanged );
	}

	void DeviceIdChanged( string id )
	{
		SetIndentifier( id );
	}

	void Start()
	{
		_support = HelpshiftSdk.getInstance();
		Dictionary<string, object> config = new Dictionary<string, object>();
		config.Add("unityGameObject", "HopHelpshift");
		config.Add("requireEmail", "no");
		config.Add("enableInAppNotification", "yes");

		_support.install("YOUR_HELPSHIFT_API_KEY", "YOUR_HELPSHIFT_DOMAIN", "YOUR_HELPSHIFT_APP_ID", config);
		_support.registerDelegates();
		_support.requestUnreadMessagesCount(true);
	}

	public void OnApplicationWillQuit()
	{
		if ( _support != null )
		{
			_support.onApplicationQuit();
		}
	}

	public bool IsCanContactUs()
	{
		string curLang = LangConfig.Current.CurLangCode;
		return _langsSupportContactUs.Contains(curLang);
	}

	void UpdateSDKLang()
	{
		string curLang = LangConfig.Current.CurLangCode;
		if ( curLang == "zh" )
		{
			//繁体
			curLang = "zh_TW";
		}
		else if ( curLang == "cn" )
		{
			//简体
			curLang = "zh_CN";
		}
		
		_support.setSDKLanguage(curLang);
	}
	private Dictionary<string, object> SetFAQEnvironment()
	{
		UpdateSDKLang();

		// The Facebook name is preferred, with the player name as fallback; the email is always
		// sent empty.
		if ( QuabeRex.Singleton<GameManager>.Instance != null && QuabeRex.Singleton<GameManager>.Instance.User != null )
		{
			string name = string.IsNullOrEmpty(QuabeRex.Singleton<GameManager>.Instance.User.FbName) ?  QuabeRex.Singleton<GameManager>.Instance.User.PlayerName : QuabeRex.Singleton<GameManager>.Instance.User.FbName;
			SetNameAndEmail( name, string.Empty );
		}

		Dictionary<string, object> configDict = new Dictionary<string, object>();
		string curLang = LangConfig.Current.CurLangCode;
		// Codes outside the list get "never", so FAQs open without a contact-us option.
		if (_langsSupportContactUs.Contains(curLang)) {
			configDict.Add ("enableContactUs", "after_viewing_faqs");
		} else {
			configDict.Add ("enableContactUs", "never");
		}

		return configDict;
	}

	public void ShowFAQs()
	{
		_support.showFAQs( SetFAQEnvironment() );
	}

	public void ShowSingleFAQ(string questionPublishId)
	{
		_support.showSingleFAQ( questionPublishId, SetFAQEnvironment() );
	}

	public void ShowFAQSection(string sectionPublishId)
	{
		_support.showFAQSection( sectionPublishId, SetFAQEnvironment() );
	}

	public void ShowConversation()
	{
		UpdateSDKLang();
		if ( QuabeRex.Singleton<GameManager>.Instance != null && QuabeRex.Singleton<GameManager>.Instance.User != null )
		{
			string name = string.IsNullOrEmpty(QuabeRex.Singleton<GameManager>.Instance.User.FbName) ?  QuabeRex.Singleton<GameManager>.Instance.User.PlayerName : QuabeRex.Singleton<GameManager>.Instance.User.FbName;
			SetNameAndEmail( name, string.Empty );

			// Unlike the FAQ path, opening a conversation also pushes the device id as the user
			// identifier.
			SetIndentifier( QuabeRex.Singleton<GameManager>.Instance.User.devId );
		}

		Dictionary<string, object> configDict = new Dictionary<string, object>();
		_support.showConversation(configDict);
	}

	public void SetNameAndEmail(string name, string email)
	{
		_support.setNameAndEmail(name, email);
	}

	public void SetIndentifier(string id)
	{
		// Empty ids are skipped so an unset device id does not replace an identifier the SDK
		// already holds.
		if ( !string.IsNullOrEmpty(id) )
		{
			_support.setUserIdentifier(id);
		}
	}


	public void updateMetaData(string nothing)
	{
		Dictionary<string, object> metadata = new Dictionary<string, object>();

		int level = 0;
		string levelName = string.Empty;
		string fbid = string.Empty;

		bool hasPurchased = false;
		string hs_devId = string.Empty;

		if ( QuabeRex.Singleton<GameManager>.Instance.User != null )
		{
			level = QuabeRex.Singleton<GameManager>.Instance.User.CurrMaxLevel;
			levelName = level.ToString();
			// In bonus mode the bonus level replaces the max level both in the label and in the
			// tag thresholds below; bonus level 7 gives "BONUS:7".
			if ( BonusDataManager.Instance != null && BonusDataManager.Instance.isBonus )
			{
				level = BonusDataManager.Instance.GetBonusLevel();
				levelName = "BONUS:" + level;
			}

			fbid = QuabeRex.Singleton<GameManager>.Instance.User.fbId;

			hasPurchased = QuabeRex.Singleton<GameManager>.Instance.User.HasPurchased();

			hs_devId = QuabeRex.Singleton<GameManager>.Instance.User.devId;
		}
		metadata.Add("level", levelName );
		metadata.Add("fbid", fbid );
		metadata.Add("devid", hs_devId );

		List<string> tags = new List<string>();
		if ( hasPurchased )
		{
			// Added before the hashing step, so this tag survives even if hashing throws.
			tags.Add("dalao");
		}
		if ( !string.IsNullOrEmpty(hs_devId) )
		{
			try
			{
				MD5CryptoServiceProvider md5CSP = new MD5CryptoServiceProvider();
				byte[] encryptedBytes = md5CSP.ComputeHash(new UTF8Encoding().GetBytes(hs_devId));

				if ( encryptedBytes != null && encryptedBytes.Length > 0 )
				{
					// The first hash byte, 0 to 255, is fixed for a given device id, so these tags
					// stay the same across calls. Example: byte 210 at level 120 gives "daye";
					// byte 110 at level 60 gives "vip"; byte 5 gives "paid" at any level.
					byte randomBit = encryptedBytes[0];
					if ( randomBit < 13 )
					{
						tags.Add("paid");
					}
					if ( level > 100 && randomBit > 200 )
					{
						tags.Add("daye");
					}
					if ( level > 50 && randomBit > 100 && randomBit < 120 )
					{
						tags.Add("vip");
					}
					// Range(0, 100) returns 0 to 99, so values 81 to 99 add "active" on about 19%
					// of calls, independent of the device.
					if(UnityEngine.Random.Range(0, 100) > 80)
					{
						tags.Add("active");
					}
				}
			}
			catch ( System.Exception exc )
			{
				MTDebug.LogError( exc.StackTrace );
			}
		}
		// The tag key is sent only when at least one tag applies.
		if ( tags.Count > 0 )
		{
			metadata.Add("hs-tags", tags.ToArray() );
		}
		_support.updateMetaData(metadata);
	}


	public void helpshiftSessionBegan(string message)
	{
		if ( QuabeRex.Singleton<GameManager>.Instance != null && QuabeRex.Singleton<GameManager>.Instance.User != null )
		{
			string name = string.IsNullOrEmpty(QuabeRex.Singleton<GameManager>.Instance.User.FbName) ?  QuabeRex.Singleton<GameManager>.Instance.User.PlayerName : QuabeRex.Singleton<GameManager>.Instance.User.FbName;
			SetNameAndEmail( name, string.Empty );

			SetIndentifier( QuabeRex.Singleton<GameManager>.Instance.User.devId );
		}
	}
	public void helpshiftSessionEnded(string message)
	{
		_support.requestUnreadMessagesCount(false);
	}
	public void alertToRateAppAction(string result)
	{
	}
	public void didReceiveNotificationCount(string count)
	{
	}
	public void didReceiveInAppNotificationCount(string count)
	{
		int value = 0;
		// A string that fails to parse leaves value at 0 and clears the flag.
		int.TryParse(count, out value);
		hasNewMessage = value > 0;
	}


	public void conversationEnded()
	{
		hasNewMessage = false;
	}
	public void didReceiveUnreadMessagesCount(string count)
	{
		int value = 0;
		int.TryParse(count, out value);
		hasNewMessage = value > 0;
	}
	public void didCheckIfConversationActive(string active)
	{
	}
	public void newConversationStarted(string message)
	{
		hasNewMessage = false;
	}
	public void userRepliedToConversation(string newMessage)
	{
	}
	public void userCompletedCustomerSatisfactionSurvey(string json)
	{
	}

	void OnApplicationPause(bool pause)
	{
		// Only on resume; the null check covers a resume before Start has created the SDK
		// instance.
		if ( !pause )
		{
			if ( _support != null )
			{
				_support.requestUnreadMessagesCount(true);
			}
		}
	}
}
