/*
 * Draws a small immediate-mode GUI for Unity's legacy networking and receives control values over
 * RPC. While disconnected it offers Connect and Start Server buttons plus address and port fields.
 * Once connected as client or server, it shows this machine's address instead. After a client
 * connects or a server starts, every active GameObject is sent OnNetworkLoadedLevel. Each of the
 * seven slider and seven check RPCs stores its value in a read-only property, then calls the
 * matching delegate if one is set.
 */
using UnityEngine;

public class ConnectionGUI : MonoBehaviour {

	/// <summary>
	/// Signatures for the listeners that are notified after a check or slider RPC has stored its
	/// new value.
	/// </summary>
	public delegate void OnCheckChangedDelegate( bool checkValue );
	public delegate void OnSliderChangedDelegate( float sliderValue );

	//Properties
	public string			remoteIP			= "169.254.148.87";
	public int				remotePort			= 25000;
	public int				listenPort			= 25000;
	
	public bool				useNAT				= false;
	
	public string			yourIP				= string.Empty;	
	public string			yourPort			= string.Empty;
	
	/// <summary>
	/// Hold the last value received by the matching Slider RPC, or 0 before any arrives.
	/// </summary>
	public float			slider1Value		{get; private set;}
	public float			slider2Value		{get; private set;}
	public float			slider3Value		{get; private set;}
	public float			slider4Value		{get; private set;}
	public float			slider5Value		{get; private set;}
	public float			slider6Value		{get; private set;}
	public float			slider7Value		{get; private set;}
	
	/// <summary>
	/// Hold the last value received by the matching Check RPC, or false before any arrives.
	/// </summary>
	public bool				check1Value			{get; private set;}
	public bool				check2Value			{get; private set;}
	public bool				check3Value			{get; private set;}
	public bool				check4Value			{get; private set;}
	public bool				check5Value			{get; private set;}
	public bool				check6Value			{get; private set;}
	public bool				check7Value			{get; private set;}
	
	//Delegates
	public OnSliderChangedDelegate	onSlider1Changed;
	public OnSliderChangedDelegate	onSlider2Changed;
	public OnSliderChangedDelegate onSlider3Changed;	
	public OnSliderChangedDelegate onSlider4Changed;
	public OnSliderChangedDelegate onSlider5Changed;
	public OnSliderChangedDelegate onSlider6Changed;
	public OnSliderChangedDelegate onSlider7Changed;
	
	public OnCheckChangedDelegate	onCheck1Changed;
	public OnCheckChangedDelegate	onCheck2Changed;
	public OnCheckChangedDelegate onCheck3Changed;	
	public OnCheckChangedDelegate onCheck4Changed;
	public OnCheckChangedDelegate onCheck5Changed;
	public OnCheckChangedDelegate onCheck6Changed;
	public OnCheckChangedDelegate onCheck7Changed;

	/// <summary>
	/// Set by Hide; once true, OnGUI draws nothing, and nothing in this class clears it.
	/// </summary>
	bool					isHidden			= false;

	//Methods
	public void Hide () {
		isHidden = true;
	}

	public bool IsConnected (){
		return Network.peerType != NetworkPeerType.Disconnected;
	}

	/// <summary>
	/// Unity calls this on a client once Network.Connect succeeds; DontRequireReceiver keeps
	/// objects without an OnNetworkLoadedLevel handler from raising an error.
	/// </summary>
	void OnConnectedToServer (){
		foreach( GameObject go in FindObjectsOfType( typeof( GameObject ) ) ) {
			go.SendMessage( "OnNetworkLoadedLevel", SendMessageOptions.DontRequireReceiver );
		}
	}

	void OnDisconnectedFromServer(){
	}

	void OnGUI () {
		if( isHidden ) {
			return;
		}
		GUI.color = Color.white;
		
		if (!IsConnected ()){
			
			// Network.Connect only starts the attempt; success arrives later through
			// OnConnectedToServer.
			if( GUI.Button( new Rect( 10, 40, 200, 60 ), "Connect" ) ) {
				Network.Connect( remoteIP, remotePort );
			}
			
			if( GUI.Button( new Rect( 10, 130, 200, 60 ), "Start Server" ) ) {
				// Allows up to 32 connections; a server gets no OnConnectedToServer call, so the
				// same broadcast is sent here.
				Network.InitializeServer ( 32, listenPort, useNAT );
				
				foreach( GameObject go in FindObjectsOfType( typeof( GameObject ) ) ) {
					go.SendMessage( "OnNetworkLoadedLevel", SendMessageOptions.DontRequireReceiver );
				}
			}

			remoteIP = GUI.TextField( new Rect( 120, 10, 100, 20 ), remoteIP );
			int parsedPort;
			// The field is redrawn from remotePort on each call, so text that fails to parse, such
			// as "25a" or an empty field, is dropped and the last valid port reappears.
			if( int.TryParse( GUI.TextField( new Rect( 230, 10, 40, 20 ), remotePort.ToString() ), out parsedPort ) ) {
				remotePort = parsedPort;
			}
		} else {
			GUI.Label(new Rect(140,20,250,40),"IP Adress: "+ Network.player.ipAddress+":"+Network.player.port);	
		}
	}

	//RPCs
	[RPC]
	void	Slider1(float sliderValue){
		// Stores the value before notifying, so a listener reading slider1Value sees the new
		// number; Slider2 to Slider7 and Check1 to Check7 follow the same pattern.
		slider1Value = sliderValue;
		if( onSlider1Changed != null ) {
			onSlider1Changed( slider1Value );
		}
	}
	[RPC]
	void	Slider2(float sliderValue){
		slider2Value = sliderValue;
		if( onSlider2Changed != null ) {
			onSlider2Changed( slider2Value );
		}
	}
	[RPC]
	void	Slider3(float sliderValue){
		slider3Value = sliderValue;
		if( onSlider3Changed != null ) {
			onSlider3Changed( slider3Value );
		}
	}
	[RPC]
	void	Slider4(float sliderValue){
		slider4Value = sliderValue;
		if( onSlider4Changed != null ) {
			onSlider4Changed( slider4Value );
		}
	}
	[RPC]
	void	Slider5(float sliderValue){
		slider5Value = sliderValue;
		if( onSlider5Changed != null ) {
			onSlider5Changed( slider5Value );
		}
	}
	[RPC]
	void	Slider6(float sliderValue){
		slider6Value = sliderValue;
		if( onSlider6Changed != null ) {
			onSlider6Changed( slider6Value );
		}
	}
	[RPC]
	void	Slider7(float sliderValue){
		slider7Value = sliderValue;
		if( onSlider7Changed != null ) {
			onSlider7Changed( slider7Value );
		}
	}
	
	[RPC]
	void	Check1(bool checkValue){
		check1Value = checkValue;
		if( onCheck1Changed != null ) {
			onCheck1Changed( checkValue );
		}
	}
	[RPC]
	void	Check2(bool checkValue){
		check2Value = checkValue;
		if( onCheck2Changed != null ) {
			onCheck2Changed( checkValue );
		}
	}
	[RPC]
	void	Check3(bool checkValue){
		check3Value = checkValue;
		if( onCheck3Changed != null ) {
			onCheck3Changed( checkValue );
		}
	}
	[RPC]
	void	Check4(bool checkValue){
		check4Value = checkValue;
		if( onCheck4Changed != null ) {
			onCheck4Changed( checkValue );
		}
	}
	[RPC]
	void	Check5(bool checkValue){
		check5Value = checkValue;
		if( onCheck5Changed != null ) {
			onCheck5Changed( checkValue );
		}
	}
	[RPC]
	void	Check6(bool checkValue){
		check6Value = checkValue;
		if( onCheck6Changed != null ) {
			onCheck6Changed( checkValue );
		}
	}
	[RPC]
	void	Check7(bool checkValue){
		check7Value = checkValue;
		if( onCheck7Changed != null ) {
			onCheck7Changed( checkValue );
		}
	}
	[RPC]
	void	Vibrate(){
	}

}
