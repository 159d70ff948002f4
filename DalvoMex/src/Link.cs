/*
 * Opens fixed external pages through an imported openWindow function, with one parameterless
 * public method per destination, so UI events can call them directly.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class Link : MonoBehaviour {

	/// <summary>
	/// "__Internal" binds to a function linked into the player build itself, such as a WebGL jslib
	/// plugin, rather than a separate library.
	/// </summary>
	[DllImport("__Internal", EntryPoint = "openWindow")] 
	private static extern void openWindow(string url);


	public void OpenQuanerio()  
	{ 
		openWindow("http://www.portal-one.example/links/game.php?more");
	}

	public void OpenIxvarexGames() { 
		openWindow("http://www.portal-two.example"); 
	} 
		
	public void OpenFacebookAndroid() 
	{ 
		openWindow("https://www.facebook.com/SampleStudioPage/");
	} 
		
	public void OpenPixelWarfareZombie() 
	{ 
		openWindow("https://play.google.com/store/apps/details?id=com.example.sampleapp");
	} 
		
	public void OpenAlbevexPlaystore()
	{
		openWindow("https://play.google.com/store/apps/dev?id=0000000000000000000");
	}

	public void OpenHotShotPlaystore()
	{
		openWindow("https://play.google.com/store/apps/developer?id=SampleDeveloperOne");
	}

	public void OpenMelnotoGamesPlaystore()
	{
		openWindow("https://play.google.com/store/apps/developer?id=SampleDeveloperTwo");
	}
}
