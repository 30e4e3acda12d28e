using UnityEngine;

/// <summary>
/// Owns the game's time warp (slow motion). Setting timeWarp sets Time.timeScale, and a change
/// raises OnTimeWarpChangedEvent, which MusicManager uses to lower volume and pitch.
/// </summary>
public class TimeManager : MonoBehaviour
{
	public delegate void OnTimeWarpChangedHandler(float timeWarp);
	public event OnTimeWarpChangedHandler OnTimeWarpChangedEvent;

	private float _timeWarp = 1.0f;

	/// <summary>
	/// 1 is normal speed, 0.1 a tenth of it. Setting the current value again raises no event, so
	/// the repeated resets to 1 after each flight leave a running music fade alone.
	/// </summary>
	public float timeWarp
	{
		get { return _timeWarp; }
		set
		{
			if (value == _timeWarp)
			{
				return;
			}
			_timeWarp = value;
			Time.timeScale = value;
			if (OnTimeWarpChangedEvent != null)
			{
				OnTimeWarpChangedEvent(value);
			}
		}
	}

	void Awake()
	{
		// A level starts at normal speed, even if the previous level was left in slow motion.
		Time.timeScale = _timeWarp;
	}
}
