/*
 * Gives global access to scene managers and menus, each looked up or created on first use and
 * cached in a static field. Most getters find a component through MiscUtilities.GetComponentSafely
 * by object name; the in-game and main menus are instead instantiated from Resources prefabs.
 * Unity's null check is also true for destroyed objects, so a getter used after its object is
 * destroyed looks it up or builds it again.
 */
using UnityEngine;

public class Singletons
{
	private static TimeManager sTimeManager;
	private static MusicManager sMusicManager;
	private static Kongregate sKongregate;
	private static Player sPlayer;
	private static OverviewCameraScript sOverviewCameraScript;
	private static GUIManager sGUIManager;
	private static IngameMenu sIngameMenu;
	private static MainMenu sMainMenu;
	private static GameManager sGameManager;
	private static ConnectionGUI sNetworkManager;

	public static TimeManager timeManager
	{
		get
		{
			if (sTimeManager == null)
			{
				sTimeManager = MiscUtilities.GetComponentSafely<TimeManager>("TimeManager");
			}
			return sTimeManager;
		}
	}

	public static MusicManager musicManager
	{
		get
		{
			if (sMusicManager == null)
			{
				sMusicManager = MiscUtilities.GetComponentSafely<MusicManager>("MusicManager");
			}
			return sMusicManager;
		}
	}

	public static Kongregate kongregate
	{
		get
		{
			if (sKongregate == null)
			{
				sKongregate = MiscUtilities.GetComponentSafely<Kongregate>("Kongregate");
			}
			return sKongregate;
		}
	}

	public static Player player
	{
		get
		{
			if (sPlayer == null)
			{
				sPlayer = MiscUtilities.GetComponentSafely<Player>("Player");
			}
			return sPlayer;
		}
	}

	public static OverviewCameraScript overviewCameraScript
	{
		get
		{
			if (sOverviewCameraScript == null)
			{
				// The camera script is found on the object named CameraSlider, not on one named
				// after the type.
				sOverviewCameraScript = MiscUtilities.GetComponentSafely<OverviewCameraScript>("CameraSlider");
			}
			return sOverviewCameraScript;
		}
	}

	public static GUIManager guiManager
	{
		get
		{
			if (sGUIManager == null)
			{
				sGUIManager = MiscUtilities.GetComponentSafely<GUIManager>("GUIManager");
			}
			return sGUIManager;
		}
	}

	public static IngameMenu ingameMenu
	{
		get
		{
			if (sIngameMenu == null)
			{
				GameObject ingameMenuPrefab = Resources.Load("Menus/Ingame Menu") as GameObject;
				// Placed 100 units below the origin; the main menu uses 500 and the level tip menu
				// 200, so the menus sit apart.
				Vector3 center = 100 * Vector3.down;
				sIngameMenu = (Object.Instantiate(ingameMenuPrefab, center, Quaternion.identity) as GameObject).GetComponent<IngameMenu>();
			}
			return sIngameMenu;
		}
	}

	public static MainMenu mainMenu
	{
		get
		{
			if (sMainMenu == null)
			{
				GameObject mainMenuPrefab = Resources.Load("Menus/MainMenu") as GameObject;
				Vector3 position = 500 * Vector3.down;
				sMainMenu = (Object.Instantiate(mainMenuPrefab, position, Quaternion.identity) as GameObject).GetComponent<MainMenu>();
			}
			return sMainMenu;
		}
	}

	public static GameManager gameManager
	{
		get
		{
			if (sGameManager == null)
			{
				sGameManager = MiscUtilities.GetComponentSafely<GameManager>("GameManager");
			}
			return sGameManager;
		}
	}

	public static ConnectionGUI networkManager
	{
		get
		{
			if (sNetworkManager == null)
			{
				// The network manager is the ConnectionGUI component on the object named
				// NetworkManager.
				sNetworkManager = MiscUtilities.GetComponentSafely<ConnectionGUI>("NetworkManager");
			}
			return sNetworkManager;
		}
	}
}
