/*
 * Keeps the game's settings flags and target range best scores in one shared instance. The private
 * constructor sets defaults and then calls Load, which overwrites them only if a saved version
 * entry exists. Every property setter writes all fields back through Save, and the four score
 * setters also submit the new value to Kongregate stats in the web player. In the web player the
 * values are PlayerPrefs keys; elsewhere they are tags inside one encrypted file under
 * persistentDataPath. OnConfigurationChanged fires only when SendOnConfigurationChangedEvent is
 * called, never from a setter.
 */
using UnityEngine;
using System;

public class ConfigurationManager {
	/// <summary>
	/// Save stores this as "version". Load compares the stored version with it, so a version 1 save
	/// skips the wind tip key and is passed to UpdateVersionFrom.
	/// </summary>
	private const int kVersion = 2;
	
	private bool _hasShownLevelTip_TargetRangeFarWithWind;
	private bool _hasShownTutorial;
	private bool _isRightHanded;
	private bool _hasPlayedAtLeastOnce;
	private bool _askedHandedness;
	
	private bool _vibrate;
	private bool _sound;
	private bool _music;
	
	private int _targetRangeRange;
	private int _targetRangeShortScore;
	private int _targetRangeMidScore;
	private int _targetRangeFarScore;
	private int _targetRangeFarWindScore;
	/// <summary>
	/// Full path of the save file, set in the constructor. Outside the web player it is also the
	/// prefix of every key.
	/// </summary>
	private string kSaveGameFilename;
	
	/// <summary>
	/// Built once in the constructor before Load runs, and passed to every ES2 call in Load and
	/// Save.
	/// </summary>
	private ES2Settings settings;
	
	// We use this callback in the MenuBuilder so that the music audio source component always gets this change
	public delegate void OnConfigurationChangedCallback();
	/// <summary>
	/// Setters do not raise this, so code that changes sound or music must call
	/// SendOnConfigurationChangedEvent for listeners to react.
	/// </summary>
	public event OnConfigurationChangedCallback OnConfigurationChanged;
	
	/// <summary>
	/// As with every setter here, assigning writes all fields to storage, even when the value is
	/// unchanged.
	/// </summary>
	public bool hasShownLevelTip_TargetRangeFarWithWind
	{
		get{ return _hasShownLevelTip_TargetRangeFarWithWind; }
		set
		{
			_hasShownLevelTip_TargetRangeFarWithWind = value;
			Save ();
		}
	}
	
	public bool hasShownTutorial
	{
		get{ return _hasShownTutorial; }
		set
		{
			_hasShownTutorial = value;
			Save ();
		}
	}
	
	public bool isRightHanded
	{
		get { return _isRightHanded; }
		set 
		{ 
			_isRightHanded = value; 
			Save ();
		}
	}
	
	public bool hasPlayedAtLeastOnce
	{
		get { return _hasPlayedAtLeastOnce; }
		set 
		{ 
			_hasPlayedAtLeastOnce = value; 
			Save ();
		}
	}
	
	public bool askedHandedness
	{
		get { return _askedHandedness; }
		set 
		{ 
			_askedHandedness = value; 
			Save ();
		}
	}
	
	public bool vibrate
	{
		get { return _vibrate; }
		set 
		{ 
			_vibrate = value; 
			Save ();
		}
	}
	
	public bool sound
	{
		get { return _sound; }
		set 
		{ 
			_sound = value; 
			Save ();
		}
	}
	
	public bool music
	{
		get { return _music; }
		set 
		{ 
			_music = value; 
			Save();
		}
	}
	
	public int targetRangeRange
	{
		get { return _targetRangeRange; }
		set 
		{ 
			_targetRangeRange = value; 
			Save ();
		}
	}
	
	public int targetRangeShortScore
	{
		get { return _targetRangeShortScore; }
		set 
		{ 
			_targetRangeShortScore = value; 
			Save ();
			
			// The stat is sent after the local save. SubmitStatistic sends nothing until the
			// Kongregate API has reported itself loaded.
			if (Application.isWebPlayer)
				Singletons.kongregate.SubmitStatistic("Short Range", value);
		}
	}
	
	public int targetRangeMidScore
	{
		get { return _targetRangeMidScore; }
		set 
		{ 
			_targetRangeMidScore = value; 
			Save ();
			
			if (Application.isWebPlayer)
				Singletons.kongregate.SubmitStatistic("Mid Range", value);
		}
	}
	
	public int targetRangeFarScore
	{
		get { return _targetRangeFarScore; }
		set 
		{ 
			_targetRangeFarScore = value; 
			Save ();
			
			if (Application.isWebPlayer)
				Singletons.kongregate.SubmitStatistic("Far Range", value);
		}
	}
	
	public int targetRangeFarWindScore
	{
		get { return _targetRangeFarWindScore; }
		set 
		{ 
			_targetRangeFarWindScore = value; 
			Save ();
			
			if (Application.isWebPlayer)
				Singletons.kongregate.SubmitStatistic("Far Range with wind", value);
		}
	}
	
	// This class follows the "Lazy Singleton" pattern
	// http://msdn.microsoft.com/en-us/library/ff650316.aspx
	// Note that the object is created when this property is requested.
	private static ConfigurationManager instance = null;
	private static object _lock = new object();
	/// <summary>
	/// Double-checked locking: the outer null test avoids the lock after the first creation, and
	/// the inner test stops two threads that both saw null from each building an instance. The
	/// first access runs the constructor, which reads storage.
	/// </summary>
	public static ConfigurationManager Instance
	{
		get {
			if (instance == null)
			{
				lock (_lock)
				{
					if (instance == null)
					{
						instance = new ConfigurationManager();
					}
				}
			}
			return instance;
		}
	}
	
	private ConfigurationManager ()
	{
		kSaveGameFilename = (Application.persistentDataPath + "/configuration.dat");
		
		// These defaults stay in place when no save exists, because Load returns early in that
		// case. Vibration defaults to whether the device supports it.
		_hasShownTutorial = false;
		_askedHandedness = false;
		_isRightHanded = true;
		_hasPlayedAtLeastOnce = false;
		_vibrate = SystemInfo.supportsVibration;
		_sound = true;
		_music = true;
		_hasShownLevelTip_TargetRangeFarWithWind = false;
		_targetRangeShortScore = 0;
		_targetRangeMidScore = 0;
		_targetRangeFarScore = 0;
		_targetRangeFarWindScore = 0;
		_targetRangeRange = 0;
				
		// Load settings
		settings = new ES2Settings();
				
		// The web player uses unencrypted PlayerPrefs; other platforms use an encrypted file.
		if (Application.isWebPlayer)
		{
			settings.saveLocation = ES2Settings.SaveLocation.PlayerPrefs;
		}
		else
		{						
			settings.saveLocation = ES2Settings.SaveLocation.File;
			settings.encrypt = true;

			string password = "<ENCRYPTION_PASSWORD>";
			// Load and Save both take the password from these settings, so the same one serves
			// reading and writing.
			settings.encryptionPassword = password;
		}
		
		// Runs after the storage settings are complete, because every ES2 call below needs them.
		Load ();
	}
	
	// Loading
	public void Load()
	{
		// The web player checks for the "version" key, while other platforms check that the file
		// exists. Without it the defaults remain, and nothing is written until some setter calls
		// Save.
		if (!(ES2.Exists(Application.isWebPlayer ? "version" : kSaveGameFilename, settings)))
		{
			return;
		}
		
		// For example, outside the web player the music key becomes persistentDataPath +
		// "/configuration.dat?tag=music"; in the web player it is just "music".
		var tag = (Application.isWebPlayer ? string.Empty : kSaveGameFilename + "?tag=");
		
		// Read first because it decides which keys exist below.
		int version = ES2.Load<int>(tag + "version", settings);
		_hasShownTutorial 	= ES2.Load<bool>(tag + "hasShownTutorial", settings);

		_isRightHanded		= ES2.Load<bool>(tag + "isRightHanded", settings);
		_askedHandedness 	= ES2.Load<bool>(tag + "askedHandedness", settings);
			
		_hasPlayedAtLeastOnce = ES2.Load<bool>(tag + "hasPlayedAtLeastOnce", settings);
		
		_vibrate 	= ES2.Load<bool>(tag + "vibrate", settings);
		_sound		= ES2.Load<bool>(tag + "sound", settings);
		_music 		= ES2.Load<bool>(tag + "music", settings);
		
		_targetRangeShortScore			= ES2.Load<int>(tag + "shortScore", settings);
		_targetRangeMidScore			= ES2.Load<int>(tag + "midScore", settings);
		_targetRangeFarScore			= ES2.Load<int>(tag + "farScore", settings);
		_targetRangeFarWindScore		= ES2.Load<int>(tag + "farWindScore", settings);
		_targetRangeRange				= ES2.Load<int>(tag + "targetRangeRange", settings);
		
		// Version 1 saves have no such key, so the flag keeps its default of false.
		if(version >= 2)
			_hasShownLevelTip_TargetRangeFarWithWind = ES2.Load<bool>(tag + "hasShownLevelTip_TargetRangeFarWithWind", settings);
		
		// Recover from save game if not in the most recent format
		if(version < kVersion)
			UpdateVersionFrom (version);
	}
	
	// Saving
	private void Save()
	{	
		// Always writes kVersion, so after the first Save an older save is stored as the current
		// version.
		var tag = (Application.isWebPlayer ? string.Empty : kSaveGameFilename + "?tag=");
			
		ES2.Save(kVersion, tag + "version", settings);
		ES2.Save(_hasShownTutorial, tag + "hasShownTutorial", settings);
		ES2.Save(_isRightHanded, tag + "isRightHanded", settings);	
		ES2.Save(_askedHandedness, tag + "askedHandedness", settings);	
		ES2.Save(_hasPlayedAtLeastOnce, tag + "hasPlayedAtLeastOnce", settings);
		ES2.Save(_vibrate, tag + "vibrate", settings);
		ES2.Save(_sound, tag + "sound", settings);
		ES2.Save(_music, tag + "music", settings);
		ES2.Save(_hasShownLevelTip_TargetRangeFarWithWind, tag + "hasShownLevelTip_TargetRangeFarWithWind", settings);
		ES2.Save(_targetRangeShortScore, tag + "shortScore", settings);
		ES2.Save(_targetRangeMidScore, tag + "midScore", settings);
		ES2.Save(_targetRangeFarScore, tag + "farScore", settings);
		ES2.Save(_targetRangeFarWindScore, tag + "farWindScore", settings);
		ES2.Save(_targetRangeRange, tag + "targetRangeRange", settings);
	}
	
	public void SendOnConfigurationChangedEvent()
	{
		// The event field is null when nothing has subscribed, so it is checked before invoking.
		if(OnConfigurationChanged != null)
			OnConfigurationChanged();
	}
	
	private void UpdateVersionFrom(int oldVersion)
	{
		// This is where we will upgrade the save game if it is not in the most recent format
		
	}
}
