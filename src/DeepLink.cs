/*
 * Turns a deep-link URL into in-game actions once Activate has been called: it reads the host and
 * query parameters, opens a Helpshift FAQ or FAQ section for the "helpshift" host, or stores an
 * award key for the "award" host. Awards are fetched on demand: callers poll TryGetAwards, which
 * starts at most one server request for the stored key and hands back a finished result exactly
 * once. The component is a lazily created singleton that survives scene loads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DeepLink : MonoBehaviour
{
	static DeepLink _instance;

	bool _active;

	string _url;
	string _awardsKey;

	bool _requestingAwards;

	/// <summary>
	/// -1 means no award result is waiting; any other value is a status delivered by the server
	/// callback.
	/// </summary>
	int _awardsStatus = -1;
	List<SystemAwardItem> _awards;

	static string GetDeepLinkURL()
	{
		return null;
	}

	static void HelpshiftSupportShowFAQSection(string sectionId)
	{
		HopHelpshift.Instance.ShowFAQSection(sectionId);
	}

	static void HelpshiftSupportShowSingleFAQ(string faqId)
	{
		HopHelpshift.Instance.ShowSingleFAQ(faqId);
	}

	public static DeepLink Instance
	{
		get
		{
			// AddComponent runs Awake at once, which assigns _instance, so the getter can return
			// the new component straight away.
			if (_instance == null)
			{
				GameObject gameObj = new GameObject("DeepLink");
				gameObj.AddComponent<DeepLink>();
			}
			return _instance;
		}
	}

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		_instance = this;
	}

	public void Activate()
	{
		// Only the first call does any work; _active is never reset, so later calls return
		// immediately.
		if (!_active)
		{
			_active = true;
			if (String.IsNullOrEmpty(_url))
			{
				_url = GetDeepLinkURL();
			}
			OpenURL(_url);
		}
	}

	void OpenURL(string url)
	{
		_url = url;
		if ( _active && !string.IsNullOrEmpty(_url) )
		{
			string host = GetHost(_url);
			if ( host == "helpshift" )
			{
				// If both parameters are present, faqid wins and sectionid is ignored.
				string faqId = GetParamValue(_url, "faqid", true );
				string sectionId = GetParamValue(_url, "sectionid", true );
				if ( !string.IsNullOrEmpty( faqId ) )
				{
					HelpshiftSupportShowSingleFAQ( faqId );
				}
				else if ( !string.IsNullOrEmpty( sectionId ) )
				{
					HelpshiftSupportShowFAQSection( sectionId );
				}
			}
			else if ( host == "award" )
			{
				_awardsKey = GetParamValue(_url, "key", true );
			}

			// Clearing the URL means each link is acted on only once.
			_url = null;
		}
	}

	string GetHost(string url)
	{
		string host = null;
		int index = url.IndexOf("://");
		if ( index != -1 )
		{
			index += 3;
			int host_end_index = url.IndexOf('/', index);
			if ( host_end_index != -1 )
			{
				host = url.Substring(index, host_end_index - index);
			}
		}
		return host;
	}
	
	string GetParamValue(string url, string paramName, bool trim=false)
	{
		string value = null;
		// A leading '?' or '&' is required, so "xkey=" does not match "key=". The value runs to
		// the next '&' or the end and is not URL-decoded; "?key=abc&x=1" yields "abc".
		string searchKey = "?" + paramName + "=";
		int index = url.IndexOf(searchKey);
		if ( index == -1 )
		{
			searchKey = "&" + paramName + "=";
			index = url.IndexOf(searchKey);
		}

		if ( index != -1 )
		{
			index += searchKey.Length;
			int end_index = url.IndexOf('&', index);
			if ( end_index == -1 )
			{
				end_index = url.Length;
			}
			value = url.Substring( index, end_index - index );
			if ( trim )
			{
				value = value.Trim();
			}
		}
		return value;
	}

	public int AwardsStatus { get { return _awardsStatus; } }

	public List<SystemAwardItem> Awards { get { return _awards; } }

	public bool TryGetAwards( out int status, out List<SystemAwardItem> awards )
	{
		status = _awardsStatus;
		awards = _awards;

		// A waiting result is returned once and then cleared; otherwise a request is attempted and
		// the caller should poll again.
		if ( _awardsStatus != -1 )
		{
			_awardsStatus = -1;
			_awards = null;
			return true;
		}
		else
		{
			TryRequestAwards();
			return false;
		}
	}

	bool TryRequestAwards()
	{
		if ( !_requestingAwards && !string.IsNullOrEmpty( _awardsKey ) )
		{
			GameServerHelper.Instance.GetDeepLinkAward( _awardsKey,
				( int status, List<SystemAwardItem> awards ) => 
				{
					// A -1 status keeps the key, so the next poll retries; a real status consumes
					// the key.
					if ( status != -1 )
					{
						_awardsStatus = status;
						_awards = awards;
						_awardsKey = null;
					}
					_requestingAwards = false;
				}
			);
			// The flag blocks further requests until the callback clears it.
			_requestingAwards = true;
			return true;
		}
		return false;
	}
}
