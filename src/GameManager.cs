/*
 * Base class for a game mode: it walks the player from start-up through the handedness menu, the
 * tutorial or the main menu into StartGame, keeps shooting disabled while menus show, and drives
 * wind and fog each frame. Subclasses call GameManagerAwake and then GameManagerStart from their
 * own Unity callbacks, since the wind zone, vane and sound must be found before the start step
 * reads them. Child menus report back through OnChildMenuFinished, which either starts the game
 * after a level tip or asks ChooseGameMode again. Wind is a signed strength along a fixed
 * direction, animated by tweens and heard through the wind sound.
 */
using System;
using UnityEngine;

public abstract class GameManager : MonoBehaviour, IMenuParent
{
	protected enum WindType
	{
		None,
		ChangesWithTime,
		ChangesOnDemand
	}

	private const float kDurationOfWindChange = 5.0f;
	private const float kTimeBetweenWindChanges = 10.0f;
	private const float fogHeightFactor = 0.0005f;

	private WindType _windType = WindType.None;
	
	protected GameObject weatherVaneGO;
	protected Menu childMenu;
	protected bool destroyChildMenuOnFinish;
	private float targetWindStrength;
	private bool isAnimatingWind;
	private SoundSource windSound;
	private float timeTillNextWind;
	private Vector3 windDirection;
	private Transform windZoneTransform;
	private Quaternion positiveWindRotation;
	private Quaternion negativeWindRotation;
	private bool isShowingLevelTip;
	private float initialFogStrength;

	public bool hasStarted { get; protected set; }
	public float kMinWindStrength = 2f;		// value used is negative or positive of this
	public float kMaxWindStrength = 5f;
	public float windStrength { get; set; }
	/// <summary>
	/// Setting None stops the wind sound and zeroes strength; ChangesWithTime restarts the 10
	/// second countdown that Update runs down; ChangesOnDemand keeps the current wind until
	/// StartNewRandomWind is called.
	/// </summary>
	protected WindType windType
	{
		get { return _windType; }
		set
		{
			_windType = value;
			if (_windType == WindType.None)
			{
				windSound.Stop();
				windStrength = 0;
			}
			else if (_windType == WindType.ChangesWithTime)
			{
				timeTillNextWind = kTimeBetweenWindChanges;
			}
		}
	}

	public virtual bool CanCancelWatchCamera()
	{
		return false;
	}

	/// <summary>
	/// Checks run in order: handedness menu, then tutorial menu (both skipped in the web player),
	/// then main menu for players who have played before, and otherwise the game starts at once.
	/// </summary>
	public void ChooseGameMode()
	{
		DisableShooting();

		if (!Application.isWebPlayer && !ConfigurationManager.Instance.askedHandedness)
		{
			Singletons.musicManager.FadeTo(MusicManager.Song.TargetRange);
			GameObject leftRightMenuPrefab = Resources.Load("Menus/LeftRightMenu") as GameObject;
			Transform cameraTransform = Camera.main.transform;
			print("creating left-right menu");
			childMenu = (Instantiate(leftRightMenuPrefab, cameraTransform.position, cameraTransform.rotation) as GameObject).GetComponent<Menu>();
			childMenu.Invoke("Show", .1f);
			childMenu.menuParent = this;
			destroyChildMenuOnFinish = true;
		}
		else if (!Application.isWebPlayer && !ConfigurationManager.Instance.hasShownTutorial)
		{
			Singletons.musicManager.FadeTo(MusicManager.Song.TargetRange);
			GameObject showHowToShootMenuPrefab = Resources.Load("Menus/ShowHowToShootMenu") as GameObject;
			Transform cameraTransform = Camera.main.transform;
			childMenu = (Instantiate(showHowToShootMenuPrefab, cameraTransform.position, cameraTransform.rotation) as GameObject).GetComponent<Menu>();
			childMenu.Invoke("Show", .1f);
			childMenu.menuParent = this;
			destroyChildMenuOnFinish = true;
		}
		else if (ConfigurationManager.Instance.hasPlayedAtLeastOnce)
		{
			Singletons.mainMenu.Show();
		}
		else
		{
			StartGame();
		}
	}

	protected void DisableShooting()
	{
		Singletons.ingameMenu.Disable();
		Singletons.guiManager.HideGUI();
		Singletons.guiManager.FreezeControls();
	}

	protected virtual void EnableShooting()
	{
		Singletons.ingameMenu.Show();
		Singletons.guiManager.ShowGUI();
	}

	protected void GameManagerAwake()
	{
		TranslationManager.Instance.LoadLanguage(Application.systemLanguage);
		
		GameObject windZone = GameObject.Find("WindZone");
		if (windZone)
		{
			windZoneTransform = windZone.transform;
			negativeWindRotation = windZoneTransform.rotation;
			// The positive rotation is the wind zone's scene rotation turned 180 degrees about
			// world up, so the two rotations face opposite ways.
			positiveWindRotation = Quaternion.AngleAxis(180, Vector3.up) * windZoneTransform.rotation;
		}
		weatherVaneGO = GameObject.Find("WeatherVane");
		Transform windSoundTransform = transform.Find("WindSound");
		if (windSoundTransform)
		{
			windSound = windSoundTransform.GetComponent<SoundSource>();
		}
		initialFogStrength = RenderSettings.fogDensity;
	}
	
	protected void GameManagerStart()
	{
		if (weatherVaneGO)
		{
			// Read once here; later changes of direction come from the sign of windStrength, not
			// from this vector.
			windDirection = windZoneTransform.forward;
		}
		
		DisableShooting();
	}

	public float GetRelativeWindStrength()
	{
		return windStrength / kMaxWindStrength;
	}

	public Vector3 GetWindVelocity()
	{
		// A negative strength points the velocity against windDirection, e.g. strength -3 gives
		// three units opposite to it.
		return windStrength * windDirection;
	}

	public virtual void OnChildMenuFinished(Menu.Command chosenCommand)
	{
		if (destroyChildMenuOnFinish)
		{
			Destroy(childMenu.gameObject);
			childMenu = null;
			destroyChildMenuOnFinish = false;
		}
		
		if (isShowingLevelTip)
		{
			isShowingLevelTip = false;
			StartGame();
		}
		else
		{
			// ChooseGameMode runs again, so the next unmet step is chosen afresh from the
			// configuration flags.
			ChooseGameMode();
		}
	}

	public virtual void OnChildMenuQuit()
	{
	}

	public virtual void OnQuitToMainMenu()
	{
		PlayerPositionScript playerPositionScript = Singletons.overviewCameraScript.playerPositionScript;
		if (playerPositionScript)
		{
			playerPositionScript.ZoomOutFrom(Camera.main.transform.position, Camera.main.transform.rotation, true);
		}
	}
	
	private void OnWindAnimationFinished()
	{
		isAnimatingWind = false;
	}

	public virtual void OnZoomedIn()
	{
	}

	public virtual void Restart()
	{
	}

	protected void ShowLevelTipMenu(string levelName)
	{
		GameObject levelTipMenuPrefab = Resources.Load("Menus/LevelTipMenu") as GameObject;
		Vector3 position = 200 * Vector3.down;
		LevelTipMenu levelTipMenu = (Instantiate(levelTipMenuPrefab, position, Quaternion.identity) as GameObject).GetComponent<LevelTipMenu>();
		levelTipMenu.SetText(TranslationManager.Instance.GetText("LevelTip_" + levelName));
		childMenu = levelTipMenu;
		childMenu.Invoke("Show", .1f);
		childMenu.menuParent = this;
		destroyChildMenuOnFinish = true;
		isShowingLevelTip = true;
		string propertyName = "hasShownLevelTip_" + levelName;
		// Sets the ConfigurationManager bool property named hasShownLevelTip_ plus the level name
		// through a setter looked up by that name, so the name must match such a property.
		GoTweenUtils.setterForProperty<Action<bool>>(ConfigurationManager.Instance, propertyName)(true);
	}

	protected void StartNewRandomWind()
	{
		// With the defaults 2 and 5, a random value of 0.5 gives 3.5 before the sign is chosen.
		targetWindStrength = kMinWindStrength + (kMaxWindStrength - kMinWindStrength) * UnityEngine.Random.value;
		if (UnityEngine.Random.Range(0, 2) % 2 == 0)
		{
			targetWindStrength = -targetWindStrength;
		}
		// Mathf.Sign returns 1 for zero, so from calm wind a positive pick is flipped and the new
		// wind is always negative; otherwise the sign always reverses from the current wind.
		if (Mathf.Sign(targetWindStrength) == Mathf.Sign(windStrength))
		{
			targetWindStrength = -targetWindStrength;
		}
		print("new wind: " + targetWindStrength);
		
		isAnimatingWind = true;
		timeTillNextWind = kTimeBetweenWindChanges;
		// Tweens on this object and on the wind zone are killed first so an unfinished change is
		// replaced instead of competing; the tween sets windStrength by its property name over 5
		// seconds.
		Go.killAllTweensWithTarget(this);
		Go.to(this, kDurationOfWindChange,
			new GoTweenConfig()
				.floatProp("windStrength", targetWindStrength)
				.onComplete(
					delegate(AbstractGoTween t)
					{
						OnWindAnimationFinished();
					}
				)
		);
		Go.killAllTweensWithTarget(windZoneTransform);
		Go.to(windZoneTransform, kDurationOfWindChange,
			new GoTweenConfig().rotation(targetWindStrength > 0 ? positiveWindRotation : negativeWindRotation)
		);
	}
	
	void Update()
	{
		if (windType == WindType.ChangesWithTime)
		{
			UpdateWindSound();
			// Choosing this wind type starts the countdown, and each new wind starts it again.
			if (timeTillNextWind > 0)
			{
				timeTillNextWind -= Time.deltaTime;
				// Because StartNewRandomWind resets the countdown to 10 seconds and its tween
				// lasts 5, each new wind settles and then holds steady for about 5 seconds.
				if (timeTillNextWind <= 0)
				{
					StartNewRandomWind();
				}
			}
		}
		else if (windType == WindType.ChangesOnDemand)
		{
			UpdateWindSound();
		}
		
		// update fog
		RenderSettings.fogDensity = Mathf.Max(initialFogStrength, Camera.main.transform.position.y * fogHeightFactor);	
	}
	
	void UpdateWindSound()
	{
		if (isAnimatingWind)
		{
			// Volume follows strength only while a change animates and then holds; strength -2.5
			// with a maximum of 5 gives 0.35.
			windSound.volume = .7f * Mathf.Abs(windStrength) / kMaxWindStrength;
		}
		// Starts for any wind, blowing either way.
		if (windStrength != 0 && !windSound.isPlaying)
		{
			windSound.Play();
		}
	}

	public abstract void StartGame();
}
