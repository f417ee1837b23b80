/*
 * Shows a splash image, then sets the window resolution from the stored settings and loads scene
 * 1. Start picks the editor or player settings and splash image by whether a license file exists
 * in the working directory. It attaches a CamImage overlay and starts the coroutine.
 * DontDestroyOnLoad keeps the object alive through the load, and it destroys itself afterwards.
 * Clearing the static showSplash means later runs skip the long wait.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;


public class preStart : MonoBehaviour
{
	private OptionsMenue.EditorOptionSettings settings;

	public static bool loadLastScene;
	
	CamImage ci;

	PRES_Texture2D startimage;

	float splashDuration = 3.0f;
	
	public static bool showSplash = true;
	
	void Start (){

		if(File.Exists("presenter.license")){
			settings = new OptionsMenue.EditorOptionSettings("editorSettings");
			startimage = new PRES_Texture2D(Application.dataPath + "/splash.jpg",512,PRES_Texture2D.ImageType.TEXTURE); 
		}
		else{
			settings = new OptionsMenue.EditorOptionSettings("playerSettings");
			startimage = new PRES_Texture2D(Application.dataPath + "/playerSplash.jpg",512,PRES_Texture2D.ImageType.TEXTURE); 
		}
	
		ci = gameObject.AddComponent<CamImage>();
		ci.overlayImage = startimage;
		ci.dir = CamImage.Direction.Centred;
		ci.ready = true;
	
		// Replaces the 3-second default with the stored value, which must be a boxed float for
		// this cast to succeed.
		splashDuration = (float)settings.getCurrent("splashDuration");
	
		DontDestroyOnLoad(this);
	
		StartCoroutine(showSplashAndLoad());
	}
	
	IEnumerator showSplashAndLoad(){
		yield return new WaitForSeconds (0.2f);
		// In the editor, or once showSplash is cleared, only one extra frame passes after the 0.2
		// s delay.
		if(!Application.isEditor && showSplash){
			yield return new WaitForSeconds (splashDuration);
		}
		else{
			yield return 0;
		}
		ci.ready = false;
		showSplash = false;
		
		// The settings are handed to Zentrale before the start scene loads.
		Zentrale.Option_settings = settings;
		
		int width = (int)settings.getCurrent ("size");
		float aspect = (float)settings.getCurrent("aspect");
		
		if(settings.isFullscreen()){
			Screen.SetResolution(9999,9999,true);
		}
		else{
			if(aspect <= 1.33f){ //4:3
				// For example, a size of 1024 on a 1920x1080 desktop gives ceil(1024*1080/1920) =
				// 576.
				width = Mathf.CeilToInt((float)width*Screen.currentResolution.height/Screen.currentResolution.width);
			}
			
			Screen.SetResolution(width,(int)(width/aspect),false);
		}
		yield return 0;
		
		Application.LoadLevel(1); //Start Szene
		
		yield return new WaitForEndOfFrame();
		
		// Removes the object once the load has run, because DontDestroyOnLoad would otherwise keep
		// it.
		Destroy (gameObject);
	}

    /// <summary>
    /// Spawns 100 cubes per frame until a frame takes at least 0.1 s, and stores the number of
    /// frames as the performance index.
    /// </summary>
    IEnumerator buildPerfCheck()
    {
        int performanceIndex = 0;
        while (Time.deltaTime < 0.1f)
        {
            performanceIndex++;
			for(int i=0;i<100;i++)
				GameObject.CreatePrimitive(PrimitiveType.Cube);
			yield return 0;
        }
        Zentrale.setPerformanceIndex (performanceIndex);
    }
}
