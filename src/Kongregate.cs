/*
 * Connects to the Kongregate page API in the web player. Start asks the page's script to
 * initialise the API with this object's name. The page then calls OnKongregateAPILoaded with an
 * "id|name" string, and from then on SubmitStatistic forwards stats.
 */
using UnityEngine;

public class Kongregate : MonoBehaviour {
	
	private bool isKongregate;
	private uint userId;
	private string username = "Guest";
	
	void OnKongregateAPILoaded(string userInfoString)
	{
		isKongregate = true;
		string[] userInfo = new string[3];
		// Splitting on '|' gives the id at index 0 and the name at index 1; for example
		// "42|player" yields id 42 and name "player".
		userInfo  = userInfoString.Split("|"[0]);
		userId = uint.Parse(userInfo[0]);
		username = userInfo[1];
		print ("Kongregate authenticated. User id: " + userId + " username: " + username);
	}
	
	void Start()
	{
		if(Application.isWebPlayer)
		{ 
			Application.ExternalEval("if(typeof(kongregateUnitySupport) != 'undefined'){" + "kongregateUnitySupport.initAPI('" + gameObject.name + "', 'OnKongregateAPILoaded');};");
		}
	}
	
	public void SubmitStatistic(string stat, int val)
	{
		// Before the API callback arrives, isKongregate is false and submissions are dropped.
		if (isKongregate)
			Application.ExternalCall("kongregate.stats.submit", stat, val);
	}

}
