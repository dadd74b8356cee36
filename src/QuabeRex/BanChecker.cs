/*
 * Decides whether the player is banned, using either a flag saved in PlayerPrefs or a one-time web
 * lookup of the country code, which is matched against the list passed to Init. Init must run
 * first to set the key and the list. Init, Start and every IsBan call go through UpdateBan, which
 * starts the lookup coroutine once and saves a ban to PlayerPrefs as soon as the lookup reports
 * one.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace QuabeRex
{
    public class BanChecker : MonoBehaviour
    {
        private string[] _banCountryCodes = null;
        private string _playerPrefsKey = string.Empty;
        /// <summary>
        /// Moves from Init to Checking once, and the coroutine then sets Pass or Ban. On a request
        /// error it stays Checking, so no retry happens and the lookup never reports a ban.
        /// </summary>
        private BanCheckerCheckStatus _countryCheckStatus = BanCheckerCheckStatus.Init;

        public string CurrCountryCode
        {
            get;
            private set;
        }

        public void Init(string playerPrefsKey, params string[] banCountryCodes)
        {
            _playerPrefsKey = playerPrefsKey;
            _banCountryCodes = banCountryCodes;
            UpdateBan();
        }

        public bool IsBan()
        {
            bool isBan = UpdateBan();

            // The authorized override only changes the returned value; UpdateBan has already saved
            // a new ban flag before this check.
            if (MTCheat.Instance != null && MTCheat.Instance.Authorized)
            {
                isBan = false;
            }

            return isBan;
        }

        private bool UpdateBan()
        {
            bool isBan = PlayerPrefs.GetInt(_playerPrefsKey, 0) == 1;
            bool rebeginBan = isBan;

            if (!isBan)
            {
                rebeginBan = CountryCheckStatus() == BanCheckerCheckStatus.Ban;
            }

            // Writes only when a ban is new. Once saved, the flag makes every later call return
            // true without the lookup, including after the app restarts.
            if (isBan != rebeginBan && rebeginBan == true)
            {
                PlayerPrefs.SetInt(_playerPrefsKey, 1);
            }

            return rebeginBan;
        }

        private BanCheckerCheckStatus CountryCheckStatus()
        {
            if (_countryCheckStatus == BanCheckerCheckStatus.Init)
            {
                _countryCheckStatus = BanCheckerCheckStatus.Checking;
                StartCoroutine(CheckIPCountry());
            }

            return _countryCheckStatus;
        }

        private IEnumerator CheckIPCountry()
        {
            var www = UnityWebRequest.Get("http://track.example/country.do");
            yield return www.Send();

            if (!www.isError)
            {
                _countryCheckStatus = BanCheckerCheckStatus.Pass;

                CurrCountryCode = www.downloadHandler.text;
                // Each code is compared case-sensitively against the whole response body, so any
                // extra characters in the body prevent a match.
                foreach (string code in _banCountryCodes)
                {
                    if (CurrCountryCode == code)
                    {
                        _countryCheckStatus = BanCheckerCheckStatus.Ban;
                        break;
                    }
                }
            }
        }

        private void Start()
        {
            UpdateBan();
        }
    }
}
