/*
 * Runs a drag-and-drop deployment screen on an overview map. Awake places a marker wherever a line
 * from the overview camera to a PlayerPositionScript hits the map, collects the icons on a
 * slide-in board, and pre-places icons whose names match a position's name postfix. A State value
 * and tween callbacks chain the flow: map fade-in, board slide-in, touch dragging in Update, an
 * exit tap that slides the board out and fades the map, and finally DeployArchers plus a camera
 * zoom. PlaceArcherIcon keeps Marker and ArcherIcon linked one-to-one.
 */
using System.Collections.Generic;
using UnityEngine;


public class DeploymentMap : MonoBehaviour {
	private const float kOverviewFadeDuration = 1.0f;
	private const float kIconBoardSlideDuration = 0.2f;

	/// <summary>
	/// An icon from the board; marker is null while the icon sits on the board, and
	/// originalPosition is the world spot it returns to there.
	/// </summary>
	private class ArcherIcon {
		public GameObject		iconGO;
		public Vector3			originalPosition;
		public Marker			marker;
	}

	/// <summary>
	/// A drop spot on the map; archerIcon is null while the spot is empty, and playerPositionScript
	/// is where the archer for that icon is spawned.
	/// </summary>
	private class Marker {
		public GameObject			markerGO;
		public ArcherIcon			archerIcon;
		public PlayerPositionScript	playerPositionScript;
	}

	enum State {
		Inactive,
		ShowingOverviewMap,
		FadingInOverviewMap,
		SlidingInMerryFiveIcons,
		SlidingOutMerryFiveIcons,
		FadingOutOverviewMap,
	}
		
	private float				_guiButtonAlpha;

	private GameObject			iconBoard;
	private GameObject			markerPrefab;
	private GameObject			exitButton;
	private Vector3				iconBoardShownPosition;
	private Vector3				iconBoardHiddenPosition;
	private Vector3				originalIconPosition;
	private Camera				overviewCamera;
	/// <summary>
	/// Starts as Inactive, the enum's default; Update handles touches only in ShowingOverviewMap.
	/// </summary>
	private State				state;
	private float				stateTime;
	private List<Marker>		markers;
	private List<ArcherIcon>	archerIcons;
	private ArcherIcon			chosenArcherIcon;
	private ArcherIcon			selfIcon;
	/// <summary>
	/// The map point under the dragging finger, refreshed by OnTouchBegan and OnTouchMoved and read
	/// by Update to draw the icon.
	/// </summary>
	private Vector3				chosenIconPosition;
	/// <summary>
	/// Height of the first board icon in the map's local y; placed icons sit this far along the
	/// map's up axis.
	/// </summary>
	private float				iconOffset;
	/// <summary>
	/// -1 means no drag is running, so only one finger drags an icon at a time.
	/// </summary>
	private int					fingerId = -1;
	private bool				hasDeployedArchers;
	private SoundSource			slideSound;
	private SoundSource			dropEquipSound;
	private SoundSource			dropSound;

	private GUIManager			guiManager;

	/// <summary>
	/// Maps each icon name to the position its archer was spawned at; each DeployArchers call
	/// rebuilds it.
	/// </summary>
	private Dictionary<string, PlayerPositionScript>	playerPositionScripts	= new Dictionary<string, PlayerPositionScript>();

	public float guiButtonAlpha {
		get {
			return _guiButtonAlpha;
		}
		// Writing the property also recolors the exit button, so the Go float tween in
		// FadeInExitButton and direct assignments both show on screen.
		set {
			exitButton.guiTexture.color = new Color( 0.5f, 0.5f, 0.5f, value );
			_guiButtonAlpha = value;
		}
	}



	//--------------
	// Initialization
	//---------
	private void Awake() {
		// Grab all the markers depending on the positions the
		// enemies (PlayerPositionScript) have in the map
		markers = new List<Marker>();
		// Markers sit on surface hits, layer 13, along the line from the
		// overview camera to each position script; positions the line misses get no marker.
		markerPrefab = Resources.Load( "Prefabs/Marker" ) as GameObject;
		Vector3 cameraPosition = GameObject.Find( "CameraSlider/OverviewCamera" ).transform.position;
		Color transparentColor = new Color( 1, 1, 1, 0 );
		foreach( PlayerPositionScript ppScript in FindObjectsOfType( typeof( PlayerPositionScript ) ) ) {
			RaycastHit hitInfo;
			if( Physics.Linecast( cameraPosition, ppScript.transform.position, out hitInfo, Layers.Mask(Layers.Layer.OverviewMap) ) ) {

				// Each marker sits 0.01 above the hit point along the map's up axis and stays
				// transparent and inactive until FadeInMarkers.
				GameObject go = Instantiate( markerPrefab, hitInfo.point + transform.up * 0.01f, transform.rotation ) as GameObject;
				go.transform.parent = transform;
				go.renderer.material.color = transparentColor;
				go.SetActive( false );
				
				Marker marker = new Marker();
				marker.markerGO = go;
				marker.archerIcon = null;
				marker.playerPositionScript = ppScript;
				
				markers.Add( marker );
			}
		}
		
		// Grab links to the icon board and its icons, and set the board inactive
		iconBoard = transform.Find( "IconBoard" ).gameObject;
		iconBoardShownPosition = iconBoard.transform.localPosition;
		// The hidden spot is 3 units along forward in the board's parent space; every slide-in and
		// slide-out uses it.
		iconBoardHiddenPosition = iconBoardShownPosition + Vector3.forward * 3;
		iconBoard.SetActive( false );
		
		archerIcons = new List<ArcherIcon>();
		foreach( Transform childTransform in iconBoard.transform ) {
			
			ArcherIcon archerIcon = new ArcherIcon();
			archerIcon.originalPosition = childTransform.position;
			archerIcon.iconGO = childTransform.gameObject;
			
			archerIcons.Add( archerIcon );

			// DeployArchers, GetSelfPosition and OnExitTapped all read selfIcon, so the board
			// needs a child named Self.
			if( childTransform.name == "Self" ) {
				selfIcon = archerIcon;
			}
		}

		// Compute the icon offsets
		iconOffset = transform.InverseTransformPoint( archerIcons[ 0 ].originalPosition ).y;

		// Place all icons at the corresponding marker positions
		foreach( Marker m in markers ) {
			string computerArcherCodeName = MiscUtilities.GetPostfix( m.playerPositionScript.name );
			foreach( ArcherIcon a in archerIcons ) {
				// The null check keeps an icon that already has a marker from being placed on a
				// second one.
				if( a.marker == null && a.iconGO.name == computerArcherCodeName ) {
					PlaceArcherIcon( m, a, false );
					
					// Then set the icon transparent
					Color iconColor = a.iconGO.renderer.material.color;
					// Pre-placed icons start transparent and inactive; FadeInMarkers turns them on
					// and fades them in.
					a.iconGO.renderer.material.color = new Color( iconColor.r, iconColor.g, iconColor.b, 0 );
					a.iconGO.SetActive( false );
				}
			}
		}

		// For recurring searches during gameplay
		overviewCamera = GameObject.Find( "OverviewCamera" ).camera;

		// Sounds
		slideSound = transform.Find( "SlideSound" ).GetComponent<SoundSource>();
		dropEquipSound = transform.Find( "DropEquipSound" ).GetComponent<SoundSource>();
		dropSound = transform.Find( "DropSound" ).GetComponent<SoundSource>();

		
		// The map is set inactive (guiTexture is maintained though)
		guiManager = Singletons.guiManager;
		exitButton = guiManager.transform.Find( "ExitButton" ).gameObject;
		_guiButtonAlpha = exitButton.guiTexture.color.a;

		gameObject.SetActive( false );
	}
	
	
	//--------------
	// Runtime
	//---------

	private void ChangeToState( State newState ) {
		if( state == newState ) return;

		state = newState;
		stateTime = 0;
	}

	/// <summary>
	/// Casts the screen point against the map layer only; on a miss it logs an error and returns
	/// the map's own position, so callers still get a point.
	/// </summary>
	private Vector3 ComputeChosenIconPosition( Vector2 fingerPosition ) {
		// Project touch onto a table!
		Ray pickRay = overviewCamera.ScreenPointToRay( new Vector3( fingerPosition.x, fingerPosition.y ) );
		
		RaycastHit hitInfo;
		Vector3 chosenIconPosition = Vector3.zero;
		if( Physics.Raycast( pickRay, out hitInfo, float.PositiveInfinity, Layers.Mask(Layers.Layer.OverviewMap) ) ) {
			chosenIconPosition = hitInfo.point;
		} else {
			Debug.LogError( "Couldn't find point on deployment map for finger pos " + fingerPosition );
			chosenIconPosition = transform.position;
		}

		return chosenIconPosition;
	}

	/// <summary>
	/// Spawns a ComputerArcher for every icon on a marker from the Prefabs/Archers prefab with the
	/// icon's name, 1.4 units below the position and parented to it.
	/// </summary>
	public void DeployArchers() {
		playerPositionScripts.Clear();
		
		foreach( ArcherIcon ai in archerIcons ) {
			
			if( ai.marker != null ) {
				PlayerPositionScript playerPositionScript = ai.marker.playerPositionScript;
				Transform pspT = playerPositionScript.transform;

				ComputerArcher archerComponent = ( Instantiate(
					Resources.Load( "Prefabs/Archers/" + ai.iconGO.name ),
					pspT.position - Vector3.up * 1.4f,
					pspT.rotation ) as GameObject ).GetComponent<ComputerArcher>();

				archerComponent.isPlayerTeam = true;
				archerComponent.name = ai.iconGO.name;
				archerComponent.transform.parent = pspT;


				playerPositionScript.archer = archerComponent;
				// Keyed by icon name, so a later entry with the same name replaces an earlier one.
				playerPositionScripts[ ai.iconGO.name ] = playerPositionScript;
			}
		}
		
		// Move the player to the chosen player position
		PlayerPositionScript selfPosition = selfIcon.marker.playerPositionScript;
		Singletons.player.transform.position = selfPosition.transform.position;
		// The archer at the player's own position is hidden because the player now stands there;
		// this needs the self icon on a marker, which OnExitTapped checks before the fade-out that
		// leads here.
		selfPosition.archer.gameObject.SetActive( false );
		
		hasDeployedArchers = true;
	}

	private void DisableExitButton() {
		guiButtonAlpha = 0.2f;
	}
	
	private void EnableExitButton() {
		guiButtonAlpha = 0.5f;
	}
	
	private void FadeInExitButton() {
		exitButton.SetActive( true );
		// Tweens from 0 back to the alpha held before the call, which is 0.2 after
		// FadeInOverviewMap dimmed it.
		float oldGuiButtonAlpha = guiButtonAlpha;
		guiButtonAlpha = 0;
		Go.to( this, kIconBoardSlideDuration, new GoTweenConfig().floatProp( "guiButtonAlpha", oldGuiButtonAlpha ) );
	}

	private void FadeInMarkers() {
		foreach( Marker m in markers ) {
			m.markerGO.SetActive( true );

			GoTweenConfig config = new GoTweenConfig();
			config.materialColor( Color.white, GoMaterialColorType.FullColor );
			Go.to( m.markerGO, kIconBoardSlideDuration, config );
		}
		
		Color opaqueIconColor = new Color( 0.5f, 0.5f, 0.5f, 1 );
		foreach( ArcherIcon ai in archerIcons ) {
			// Only icons already on a marker fade in here; icons on the board appear with the
			// board itself.
			if( ai.marker != null ) {
				ai.iconGO.SetActive( true );
				ai.iconGO.renderer.material.colorTo( kIconBoardSlideDuration, opaqueIconColor, GoMaterialColorType.FullColor );
			}
		}
	}

	public void FadeInOverviewMap() {
		// Entry point: hides the game GUI, dims the exit button, activates the map and fades its
		// alpha to 1 over one second, then continues in OnFadeInComplete.
		ChangeToState( State.FadingInOverviewMap );
		
		guiManager.HideGUI();
		DisableExitButton();
		
		// Set the map active
		gameObject.SetActive( true );
		
		Color originalColor = renderer.material.color;
		Color desiredColor = new Color( originalColor.r, originalColor.g, originalColor.b, 1 );

		GoTweenConfig config = new GoTweenConfig();
		config.materialColor( desiredColor, GoMaterialColorType.FullColor );
		config.onComplete( theTween => OnFadeInComplete() );

		Go.to( gameObject, kOverviewFadeDuration, config );
	}

	private void FadeOutOverviewMap() {
		ChangeToState( State.FadingOutOverviewMap );
		
		Color originalColor = renderer.material.color;
		Color desiredColor = new Color( originalColor.r, originalColor.g, originalColor.b, 0 );

		GoTweenConfig config = new GoTweenConfig();
		config.materialColor( desiredColor, GoMaterialColorType.FullColor );
		config.onComplete( theTween => OnFadeOutComplete() );
		
		Go.to( gameObject, kOverviewFadeDuration, config );
		
		// Markers and placed icons fade over the same duration, but only the map's tween moves on
		// to OnFadeOutComplete.
		Color zeroAlpha = new Color( 1, 1, 1, 0 );
		foreach( Marker m in markers ) {
			Go.to( m.markerGO, kOverviewFadeDuration, new GoTweenConfig().materialColor( zeroAlpha, GoMaterialColorType.FullColor ) );
		}
		
		Color transparentCol = new Color( 0.5f, 0.5f, 0.5f, 0 );
		foreach( ArcherIcon ai in archerIcons ) {
			if( ai.marker != null ) {
				ai.iconGO.renderer.material.colorTo( kOverviewFadeDuration, transparentCol, GoMaterialColorType.FullColor );
			}
		}
	}

	public Dictionary<string, PlayerPositionScript> GetPlayerPositionScripts() {
		// Returns the dictionary itself, so callers see it refilled by a later DeployArchers.
		return playerPositionScripts;
	}
	
	public PlayerPositionScript	GetSelfPosition() {
		return selfIcon.marker.playerPositionScript;
	}

	public bool	HasDeployedArchers() {
		return hasDeployedArchers;
	}

	private void OnExitTapped() {
		// Exit works only once the self icon is on a marker.
		if( selfIcon.marker != null ) {
			// A drag in progress ends with its icon put back.
			if( chosenArcherIcon != null ) chosenArcherIcon.iconGO.transform.position = originalIconPosition;
			fingerId = -1;
			chosenArcherIcon = null;
			SlideOutMerryFiveIcons();
			exitButton.SetActive( false );
		}
	}

	private void OnFadeInComplete() {
		SlideInMerryFiveIcons();
		FadeInMarkers();
		FadeInExitButton();
	}
	
	private void OnFadeOutComplete() {
		// Make GUI visible
		guiManager.ShowGUI();

		// Finished fading out, so inactivate this overview map
		ChangeToState( State.Inactive );
		// Inactive was set first so touches stop; archers spawn only after the map is hidden, then
		// the camera zooms to the self position.
		gameObject.SetActive( false );
		DeployArchers();
		
		PlayerPositionScript self = selfIcon.marker.playerPositionScript;

		Singletons.overviewCameraScript.ZoomIntoArcher( self );
	}

	private void OnIconBoardSlidIn() {
		ChangeToState( State.ShowingOverviewMap );
	}
	
	private void OnIconBoardSlidOut() {
		// Inactivate the board, wait until we get called again when the overview map comes back
		iconBoard.SetActive( false );
		FadeOutOverviewMap();
	}

	private void OnTouchBegan( int _fingerId, Vector2 position ) {
		// The exit button is hit-tested before anything else, even while another finger drags.
		if( exitButton.guiTexture.HitTest( position ) ) {
			OnExitTapped();
			return;
		}
		
		if( fingerId != -1 ) return;

		// Project ray through tap and see if it collides with an icon
		Ray pickRay = overviewCamera.ScreenPointToRay( new Vector3( position.x, position.y ) );
		
		RaycastHit hitInfo;
		// Icons are picked on layer 14, apart from the map surface.
		if( Physics.Raycast( pickRay, out hitInfo, float.PositiveInfinity, Layers.Mask(Layers.Layer.OverviewMapMarker) ) ) {
			foreach( ArcherIcon icon in archerIcons ) {
				if( icon.iconGO == hitInfo.collider.gameObject ) {
					fingerId = _fingerId;
					chosenArcherIcon = icon;

					chosenIconPosition = ComputeChosenIconPosition( position );
					
					// Saved so that OnTouchEnded or OnExitTapped can put the icon back if the drag
					// is abandoned.
					originalIconPosition = icon.iconGO.transform.position;
					slideSound.Play();
					break;
				}
			}
		}
	}
	
	private void OnTouchEnded( int _fingerId, Vector2 pos ) {
		// Only the finger that started the drag can end it.
		if( _fingerId != fingerId ) return;

		//Loop de la iteracion de puntos
		Marker	nearestMarker = null;
		float	nearestDistance = float.PositiveInfinity;
		Vector3 chosenIconPos = ComputeChosenIconPosition( pos );
		foreach( Marker m in markers ) {
			float currentDistance = ( m.markerGO.transform.position - chosenIconPos ).magnitude;
			if( currentDistance < nearestDistance ) {
				nearestDistance = currentDistance;
				nearestMarker = m;
			}
		}

		// A drop within 0.4 units of the nearest marker counts as on it: 0.3 away swaps or places,
		// 0.5 away does not. With no markers the distance stays infinite and this branch is
		// skipped.
		if( nearestDistance < 0.4f ) {
			// Touch ended on board
			if( nearestMarker.archerIcon != null ) {
				// Swap!
				SwapArcherIcons( chosenArcherIcon, nearestMarker.archerIcon );
				dropSound.Play();
			} else {
				// Drop!
				if( chosenArcherIcon.marker != null ) {
					dropSound.Play();
				} else {
					dropEquipSound.Play();
				}
				PlaceArcherIcon( nearestMarker, chosenArcherIcon );
			}
		} else {
			// Screen y starts at the bottom, so a release in the lowest 30% returns the icon to
			// the board; with height 1000, y 250 sends it back and y 400 snaps it to where it was.
			if( pos.y < Screen.height * 0.3f ) {
				PlaceArcherIcon( null, chosenArcherIcon );
				dropSound.Play();
				// Trash it!
			} else {
				//Place it back
				chosenArcherIcon.iconGO.transform.position = originalIconPosition;
			}
		}
		
		fingerId = -1;
		chosenArcherIcon = null;
	}

	private void OnTouchMoved( int _fingerId, Vector2 pos ) {
		if( _fingerId == fingerId ) {
			chosenIconPosition = ComputeChosenIconPosition( pos );
		}
	}

	/// <summary>
	/// Detaches the icon from its old marker, then links it to marker on the map, or for null
	/// reparents it to the board at originalPosition. Only the self icon changes the exit button,
	/// and Awake passes false because exitButton is looked up later there.
	/// </summary>
	private void PlaceArcherIcon( Marker marker, ArcherIcon archerIcon, bool updateExitButton = true ) {
		if( archerIcon.marker != null ) {
			archerIcon.marker.archerIcon = null;
		}
		
		if( marker != null ) {
			// Marcadores y archerIcons en correspondencia biunívoca
			archerIcon.iconGO.transform.position = marker.markerGO.transform.position + transform.up * iconOffset;
			archerIcon.iconGO.transform.parent = transform;
			archerIcon.marker = marker;
			marker.archerIcon = archerIcon;
		} else {
			// Destroy!
			archerIcon.iconGO.transform.parent = iconBoard.transform;
			archerIcon.iconGO.transform.position = archerIcon.originalPosition;
			archerIcon.marker = null;
		}

		if( updateExitButton && archerIcon == selfIcon ) {
			// Enable exit button
			if( marker == null ) {
				DisableExitButton();
			} else {
				EnableExitButton();
			}
		}
	}

	private void ProcessTouches() {
		// Mouse button 0 acts as finger 0, and OnTouchMoved runs every frame while a drag is
		// active.
		if( guiManager.useEditorControls ) {
			if( Input.GetMouseButtonDown( 0 ) ) {
				OnTouchBegan( 0, Input.mousePosition );
			}
			
			if( Input.GetMouseButtonUp( 0 ) ) {
				OnTouchEnded( 0, Input.mousePosition );
			}
			
			if( fingerId != -1 ) {
				OnTouchMoved( 0, Input.mousePosition );
			}
		} else {
			int touchCount = Input.touchCount;
			for( int i = 0; i < touchCount; i++ ) {
				Touch t = Input.GetTouch( i );
				
				if( t.phase == TouchPhase.Began ) {
					OnTouchBegan( t.fingerId, t.position );
				} else if( t.phase == TouchPhase.Moved ) {
					OnTouchMoved( t.fingerId, t.position );
				} else if( t.phase == TouchPhase.Canceled || t.phase == TouchPhase.Ended ) {
					OnTouchEnded( t.fingerId, t.position );
				}
			}
		}
	}

	private void SlideInMerryFiveIcons() {
		// Reset to the hidden spot before activating, so each slide-in starts from the same place.
		iconBoard.transform.localPosition = iconBoardHiddenPosition;
		iconBoard.SetActive( true );
		ChangeToState( State.SlidingInMerryFiveIcons );

		GoTweenConfig config = new GoTweenConfig();
		config.localPosition( iconBoardShownPosition );
		config.onComplete( theTween => OnIconBoardSlidIn() );
		Go.to( iconBoard.transform, kIconBoardSlideDuration, config );
	}
	
	private void SlideOutMerryFiveIcons() {
		ChangeToState( State.SlidingOutMerryFiveIcons );

		GoTweenConfig config = new GoTweenConfig();
		config.localPosition( iconBoardHiddenPosition );
		config.onComplete( theTween => OnIconBoardSlidOut() );
		Go.to( iconBoard.transform, kIconBoardSlideDuration, config );
	}

	/// <summary>
	/// icon1 is freed first so that its marker is empty for icon2. With icon1 on A and icon2 on B:
	/// icon1 goes to the board, icon2 to A, then icon1 to B. If icon1 came from the board, m1 is
	/// null and icon2 goes to the board.
	/// </summary>
	private void SwapArcherIcons( ArcherIcon icon1, ArcherIcon icon2 ) {
		Marker m1 = icon1.marker;
		Marker m2 = icon2.marker;
		PlaceArcherIcon( null, icon1 );
		PlaceArcherIcon( m1, icon2 );
		PlaceArcherIcon( m2, icon1 );
	}

	private void Update() {
		stateTime += Time.deltaTime;
		
		if( state == State.ShowingOverviewMap ) {
			ProcessTouches();
			// If there are touches, evaluate them!
			if( chosenArcherIcon != null ) {
				// The dragged icon is drawn at 1.5 times the normal offset, so it floats above
				// placed icons.
				chosenArcherIcon.iconGO.transform.position = chosenIconPosition + transform.up * iconOffset * 1.5f;
			}
		}
	}
}
