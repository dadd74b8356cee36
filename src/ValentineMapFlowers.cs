/*
 * Plays a flower particle effect on the map for DisplayTime seconds, then stops it. It starts when
 * the map is entered, except when returning from a level with a map change, and again when the app
 * resumes; Update counts the time while the effect is active.
 */
using QuabeRex;
using UnityEngine;

public class ValentineMapFlowers : MonoBehaviour
{
    public const string SHOW_VALENTINEMAP_FLOWERS_EVENT = "show_valentine_map_flowers_event";

    [SerializeField]
    private float DisplayTime = 10f;

    [SerializeField]
    private GameObject _effect;

    private ParticleSystem[] _particle;

    private bool _isActive = false;

    private float _lastTime = 0f;

    private void Awake()
    {
        // _effect must be assigned before Awake; the particle systems found here are the ones Show
        // and Stop drive.
        _particle = _effect.GetComponentsInChildren<ParticleSystem>();
        EventManager.RegisterEvent<bool>(HopEnvController.BeforeEnterMapAnimEvent, OnBeforeEnterMapAnimEvent);
    }

    private void OnDestroy()
    {
        EventManager.UnregisterEvent<bool>(HopEnvController.BeforeEnterMapAnimEvent, OnBeforeEnterMapAnimEvent);
    }

	void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            // Resuming while the effect plays restarts the countdown; resuming while it is stopped
            // plays it again.
            if (_isActive)
            {
                _lastTime = 0f;
            }
            else
            {
                Show();
            }
        }
    }

    void Update()
    {
        if (!_isActive)
        {
            return;
        }
        _lastTime += Time.deltaTime;
        if (_lastTime >= DisplayTime)
        {
            Stop();
        }
    }

    void OnBeforeEnterMapAnimEvent(bool changeMap)
    {
        if (Singleton<GameManager>.Instance.LastSceneType == SceneType.LevelScene && changeMap)
        {
            Stop();
        }
        else
        {
            Show();
        }
    }

    void Show()
    {
        _isActive = true;
        _effect.SetActive(true);
        _lastTime = 0f;
        for (int i = 0; i < _particle.Length; i++)
        {
            _particle[i].Play();
        }
    }

    /// <summary>
    /// Stops emission on each system and its children; particles already emitted finish their
    /// lifetime, and _effect stays active.
    /// </summary>
    void Stop()
    {
        _isActive = false;
        for (int i = 0; i < _particle.Length; i++)
        {
            _particle[i].Stop(true);
        }
    }
}
