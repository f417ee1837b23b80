/*
 * Acts as the application's central MonoBehaviour: it loads the menu texts, sets up folders and
 * helper components, and drives loading, saving and capturing of presenter scenes. Startup is a
 * chain: Awake starts loadMenueTexte, which calls initialize, which starts checkRegister, which
 * adds the menus and may open a file named on the command line. Pending actions (quit, open,
 * restart) are held in afterSaveAction while a save prompt is shown, and the prompt's click
 * handler or the save coroutine carries them out. Most state is static so other components can
 * reach it through the class or through getInstance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Globalization;

public class Zentrale : MonoBehaviour {

	public const string VERSION = "2.0_debug";
	
	public GUISkin skin;
	public static bool isPlayer = false;
	public static bool isWeb = false;

	/// <summary>
	/// Multiplier held for other components; nothing in this class reads it.
	/// </summary>
	public static float webScale = 1;


	/// <summary>
	/// Switched to '/' in loadMenueTexte when running in a web player.
	/// </summary>
	public static char pSep = Path.DirectorySeparatorChar;
	/// <summary>
	/// en-US format, so '.' is the decimal separator whatever the machine's culture is.
	/// </summary>
	public static NumberFormatInfo nfi = new CultureInfo("en-US", false).NumberFormat;

	public static bool inEditMode = false;
	public static bool loadLastSceneOnStart = false;
	public static bool lodInUse = false;
	public static bool guiIsActive = false;

	/// <summary>
	/// Set in Awake; getInstance returns null before that.
	/// </summary>
	private static Zentrale INSTANCE = null;
	public static Camera mainCam;

	private string presenterExtension = ".prs";
	private static string[] folders;
	public static string UserTexturePath;
	public static string UserImagePath;
	public static string UserCutOffPath;
	public static string UserPanoImgPath;
	public static string UserMovedImgPath;
	public static string UserSkyboxPath;
	public static string TempPath;

	/// <summary>
	/// False means the open scene has unsaved changes; quitting, opening or restarting then asks
	/// first.
	/// </summary>
	private static bool isSaved=true;
	
	private string[] args = new string[0];
	/// <summary>
	/// Index 0 holds the pending action name ("quit", "open", "restartScene"), index 1 its file; a
	/// fresh empty array means nothing is pending.
	/// </summary>
	private string[] afterSaveAction = new string[2];
	private SortedList<string,APresenterObject> presenterObjectList; // name , APresenterObject	
	public SortedDictionary<string, AssetBundle> assetBundles = new SortedDictionary<string, AssetBundle>();

	public static SortedList<string, string> TextList;

	private static OptionsMenue.EditorOptionSettings option_settings;
	private bool isPirated = false;
	private PresEditmode previewBehaviour;
	private LoadTextFile loadFileBehaviour;
	private EditorMenue menueBehaviour;
	private Register  registerBehaviour;

	private FilesMenue fileViewer;
	private OptionsMenue optionViewer;
	private FPSWalker fpsWalker;
	private Message msg_saveRequest;
	
	public static string homedir;
	public static int currentLanguage;
	public bool isInitialized=false;
	/// <summary>
	/// Load result code read by newSceneLoaded: 0 loaded, 1 loaded with a warning, 2 corrupt, 3
	/// file still being written, 4 not found, -3 gave up retrying.
	/// </summary>
	public static int loadERROR=0;
	private string[] menueTextArray=null;
	private string loadedfilename=null;
	/// <summary>
	/// Counts consecutive "still being written" results; reset only by a clean load.
	/// </summary>
	private int errorCounter = 0;
	/// <summary>
	/// Raised once per frame from Update, with this instance as sender.
	/// </summary>
	public static event EventHandler mainloop;
	/// <summary>
	/// Unity creates the component itself; the private constructor keeps other code from calling
	/// new.
	/// </summary>
	private Zentrale() { }

	public static Zentrale getInstance() { return INSTANCE; }

	public SortedList<string, APresenterObject> getPresenterList() {
		return presenterObjectList;
	}

	public static OptionsMenue.EditorOptionSettings Option_settings {
		get { return option_settings; }
		set { option_settings = value; }
	}

	public static void setShadow(bool p) {
		// Returns early until initialize has set isInitialized, so calls made during startup are
		// ignored.
		if(!getInstance().isInitialized) return;
		Light l = GameObject.Find("Sun").GetComponent<Light>();

		// Shadows on uses per-pixel lighting at full intensity; off uses vertex lighting at half
		// intensity.
		l.renderMode=p? LightRenderMode.ForcePixel:LightRenderMode.ForceVertex;
		l.intensity = p ? 1.0f : 0.5f;
	}

	/// <summary>
	/// Looks up a translated menu text; a missing key is logged and shown as "Oops!" instead of
	/// throwing.
	/// </summary>
	public static string getTextListEntry(string s) {
		if(TextList.ContainsKey(s)){
			return TextList[s];
		} else{
			UnityEngine.Debug.Log("TexlistEntry not found " + s);
			return "Oops!";
		}
	}

	public void Awake() {
		presenterObjectList = new SortedList<string,APresenterObject>(new PO_compare(true));
		UnityEngine.Debug.Log("AWAKE ");
		// Reads the static option settings, so they must already be set before this component
		// wakes.
		currentLanguage=(int)Option_settings.getCurrent("lang");
		INSTANCE=(Zentrale) gameObject.GetComponent(typeof(Zentrale));
		isPlayer=true;	

		RuntimePlatform p = Application.platform;
		isWeb = (p == RuntimePlatform.WindowsWebPlayer || p == RuntimePlatform.OSXWebPlayer);
		lodInUse = false;
		// The rest of startup continues in this coroutine once the CSV has been read.
		StartCoroutine(loadMenueTexte());

		msg_saveRequest = this.gameObject.AddComponent<Message>();
		// Any answer to the save prompt is routed to message_saveRequestEvent.
		msg_saveRequest.buttonClickedEvent +=new EventHandler<MenueWindow_abstract.ClickArgs>(message_saveRequestEvent);
	}//awake

	private void Update() {

		if(mainloop!=null) mainloop(this, new System.EventArgs());
	}//Update

	public static void setPerformanceIndex(int index){
			UnityEngine.Debug.Log("perfInd " + index);
			UnityEngine.Debug.Log("graphicsShaderLevel " + SystemInfo.graphicsShaderLevel);
			UnityEngine.Debug.Log("supportsRenderTextures " + SystemInfo.supportsRenderTextures);
	}

	private IEnumerator loadMenueTexte() {
		TextList = new SortedList<string, string>();
		// Web players use '/' as separator whatever the platform reports.
		if(isWeb){pSep='/';}
		WWW menue_csv = new WWW ("file://"+Application.dataPath + "/menuetexte.csv");
		yield return menue_csv;
		// Lines keep any trailing '\r'; setLanguage trims each field.
		menueTextArray = menue_csv.data.Split (new char[] { '\n' });
		setLanguage(currentLanguage);
		yield return 0;
		// Runs only after the texts are in place, since initialize reads TextList right away.
		initialize ();
	}

	private void initialize() {
		TextList["_currImageType"]=TextList["UserLogos"];
		mainCam = GameObject.Find("Main Camera").GetComponent<Camera>();
		loadFileBehaviour = this.gameObject.AddComponent<LoadTextFile>();


		// Performance and shadow settings are applied before and after isInitialized is set;
		// setShadow needs the flag.
		getFPSBehaviour().setPerformance((int)Option_settings.getCurrent("perf"));
		isInitialized=true;
		setShadow((bool)option_settings.getCurrent("shadow"));

		args=System.Environment.GetCommandLineArgs();
		// The executable's folder becomes homedir.
		homedir=new FileInfo(args[0]).DirectoryName;

		// verzeichnis für scenenfiles festlegen
		if(!Application.isEditor){
			// Outside the editor the working directory is moved to homedir, so the relative folder
			// names below resolve next to the executable.
			System.Environment.CurrentDirectory=homedir;
		}//if
		registerBehaviour = gameObject.AddComponent(typeof(Register)) as Register;
		UserTexturePath = "TEXTURES";
		UserImagePath = "SPECIALS";
		UserCutOffPath = "SPECIALS"+pSep+"TRANSPARENZ";
		UserPanoImgPath = "SPECIALS"+pSep+"PANORAMA";
		UserMovedImgPath = "SPECIALS"+pSep+"ANIMATION";
		UserSkyboxPath = "SPECIALS"+pSep+"SKYBOX";
		TempPath= Application.dataPath + "/temp/";
		// All entries but TempPath are relative to the working directory; checkFolder creates any
		// of them that are missing.
		folders = new string[] {TempPath, UserTexturePath, UserImagePath, UserCutOffPath, UserPanoImgPath, UserMovedImgPath, UserSkyboxPath, "OUTPUT/panos", "OUTPUT/player","scenes","OUTPUT/styles","OUTPUT/screenshots" };
		StartCoroutine(checkRegister());
	}

	private IEnumerator checkRegister() {
		yield return StartCoroutine(registerBehaviour.checkLizense());
		// Player mode is chosen whenever the check does not report OK; in that mode no folders or
		// edit-mode component are set up and quitting skips the save prompt.
		isPlayer = !registerBehaviour.getOK();

		menueBehaviour = gameObject.AddComponent(typeof(EditorMenue)) as EditorMenue;
		
		fileViewer = gameObject.AddComponent<FilesMenue>();
		optionViewer = gameObject.AddComponent<OptionsMenue>();
		fileViewer.skin=skin;
		optionViewer.skin=skin;

		menueBehaviour.setSkin(skin);

		if(!isPlayer){
			if(!isWeb) checkFolder();
			previewBehaviour = gameObject.AddComponent<PresEditmode>();
		}

		// A .prs argument (any letter case) is loaded directly through newSceneLoaded; a .bin
		// argument goes through openBinFile.
		if(args.Length>1){
			if(args[1].ToLower().EndsWith(presenterExtension)){
				loadedfilename=args[1];
				StartCoroutine(newSceneLoaded(false));	
			}
			else	if(args[1].ToLower().EndsWith(".bin")){
				openBinFile(args[1]);
			}
		}

		if(loadLastSceneOnStart){
			StartCoroutine(newSceneLoaded(false));	
		}
	}

	private void checkFolder() {
		for (int i = 0; i < folders.Length; i++) {
			if(!Directory.Exists(folders[i])){
				Directory.CreateDirectory(folders[i]);
			}		
		}
	}		

	private void OnApplicationQuit() {
		UnityEngine.Debug.Log("Quitt  isSaved:  "+ isSaved);
		if(isPlayer)return;

		// With unsaved changes the quit is cancelled and "quit" is stored so the prompt's answer
		// can finish it.
		if(!isSaved){
			Application.CancelQuit();
			afterSaveAction[0]="quit";
			msg_saveRequest.run(true, 1, TextList["message"]);
		}else{
			// Writes the colour table as 4 bytes per colour in RGBA order; a channel of 0.5 gives
			// Convert.ToByte(127.5), which rounds to 128.
			if(previewBehaviour!=null){
				Color[] ct =previewBehaviour.getColorTable();
				byte[] ctb = new byte[ct.Length*4];

				int counter=0;
				for (int i = 0; i < ct.Length; i++) {
					ctb[counter]=Convert.ToByte(ct[i].r*255);
					ctb[counter+1]=Convert.ToByte(ct[i].g*255);
					ctb[counter+2]=Convert.ToByte(ct[i].b*255);
					ctb[counter+3]=Convert.ToByte(ct[i].a*255);
					counter+=4;
				}//for
				File.WriteAllBytes(Application.dataPath + pSep + "lastColors.bin",ctb);
			}//if
		}//else
	}//applicationQuit

	private void message_saveRequestEvent(object sender, MenueWindow_abstract.ClickArgs args) {
		// Button 1 saves (co_saveAs then runs the pending action), button 2 discards changes and
		// runs it at once, any other button cancels it.
		switch (args.Click) {
			case 1:
				save();
				break;
			case 2:
				isSaved = true;
				doAfterSaveAction();
				break;
			default:
				afterSaveAction = new string[2];
				break;
		}
	}

	private void doAfterSaveAction() {
		switch (afterSaveAction[0]){
			case "quit" :UnityEngine.Application.Quit(); break;
			// Here IsSaved is already true, so open goes on to load instead of asking again.
			case "open": open(afterSaveAction[1], false);break;	
			case "restartScene": restartScene();  break;
		}//switch
		// Clears the pending action so it cannot run twice.
		afterSaveAction = new string[2];
	}

	public void setLanguage (int lang){
		currentLanguage=lang;
		TextList = new SortedList<string, string> ();
		if (menueTextArray != null) {
			for (int i=0; i<menueTextArray.Length; i++) {
				// Each line is key;text;text…; with a header "key;de;en" and lang 1 the value
				// comes from the third column.
				string[] ts = menueTextArray [i].Split (new char[] { ';' });
				// Lines whose field count differs from the first line's, such as an empty last
				// line, are skipped; the first line itself is added as an entry.
				if (ts.Length != menueTextArray [0].Split (new char[] { ';' }).Length) {continue;}			
					// SortedList.Add throws on a duplicate key.
					TextList.Add (ts [0].Trim (), ts [1 + lang].Trim ());
			}//for
		}//if
				
	}//setLanguage

	private IEnumerator webStart() {
		if ((Application.srcValue != "presenter.unity3d" && Application.srcValue != "unity3d/presenter.unity3d") ||
		   (!Application.absoluteURL.ToLower().StartsWith("http://www.presenter-vendor.example")  &&
		   !Application.absoluteURL.ToLower().StartsWith("http://presenter-vendor.example") &&
		   !Application.absoluteURL.ToLower().StartsWith("http://www.presenter-partner.example")  &&
		   !Application.absoluteURL.ToLower().StartsWith("http://presenter-partner.example"))){
			UnityEngine.Debug.Log("isPirated " + Application.srcValue +  "   " + Application.absoluteURL.ToLower());
			this.isPirated=true;
		} 
		menueBehaviour = gameObject.AddComponent(typeof(EditorMenue)) as EditorMenue;
		
		menueBehaviour.setSkin(skin);


		yield return 0;
		openBinFile("presenter.bin");
	}

	public IMenue getMenue(){
		return menueBehaviour;
	}

	public PresEditmode getPreviewBehaviour() {
		return previewBehaviour;
	}

	public Camera getprevcam() {
		// Looks the object up by name on each call.
		return GameObject.Find("PreviewCamera").camera;
	}

	public GameObject getSymbolCollection() {
		return GameObject.Find("SymbolCollection");
	}
	public Light getpixellight() {
		return GameObject.Find("PixelLight").light;
	}
	public Light getbacklight() {
		return GameObject.Find("BackLight").light;
	}
	internal Renderer getBGroundCubeRenderer() {
		return GameObject.Find("BgrCube").renderer;
	}
	
	internal static Renderer getGroundRenderer() {
		// Returns null when the scene has no object named "Ground".
		if(GameObject.Find("Ground")!=null){
			return GameObject.Find("Ground").renderer;
		}
		return null;
	}
	
	internal FPSWalker getFPSBehaviour() {
		// The lookup runs once; later calls reuse the cached component.
		if(fpsWalker==null) {
			fpsWalker=GameObject.Find("First Person Controller").GetComponent(typeof(FPSWalker)) as FPSWalker;
		}
		return fpsWalker;
	}
	
	private void closeAllDialogs()	{
		menueBehaviour.hideSubmenue();
		fileViewer.run(false,0, "close");
		optionViewer.run(false,0, "close");
		msg_saveRequest.run(false,0, "close");
		guiIsActive = false;
	}

	public void filedialog(string menuetext, int mode) {
		closeAllDialogs();
		fileViewer.run(true,mode, menuetext);
	}

	internal void optiondialog(string menuetext, int mode) {
		closeAllDialogs();
		optionViewer.run(true,mode, menuetext);
	}
	
	internal void importStyle(string file, bool toggle) {
		loadFileBehaviour.importBinFile(file,toggle);
	}

	internal void exportStyle(string file) {
		loadFileBehaviour.writeBin(file,true);
	}
	
	public string getLoadedFilename() {
		return loadedfilename;
	}
	
	internal void save()	{
		// Removes ".prs" from the name and saveAs adds it back, so "scenes/a.prs" is saved again
		// as "scenes/a.prs".
		saveAs(loadedfilename.Replace(".prs",""));
		closeAllDialogs();
	}

	internal void saveAs(string filename) {
		// Stops the loader's running coroutines first, such as the file watcher.
		loadFileBehaviour.StopAllCoroutines();
		StartCoroutine(co_saveAs(filename+presenterExtension,true));
	}
	
	private IEnumerator co_saveAs(string file, bool upd_check) {
		UnityEngine.Debug.Log("SAVEAS "+file);
		// Saving under a new name first copies the loaded file there (overwriting it), then writes
		// the binary data for the copy.
		if(file!=loadedfilename){File.Copy(loadedfilename, file,true);}
		loadFileBehaviour.writeBin(file,false);
		// upd_check false writes a copy without making it the loaded file, as co_createPlayer
		// does.
		if(upd_check){
			loadedfilename=file;
			loadFileBehaviour.StartCoroutine(loadFileBehaviour.checkFileNew(loadedfilename));
			IsSaved=true;
			TextList["_loadedFile"]=Path.GetFileNameWithoutExtension(loadedfilename);
		}

		// The pending action runs one frame after writing.
		yield return 0; doAfterSaveAction();
	}
	
	private void open(string file, bool update) {
		// If the file does not exist, nothing happens.
		if(!file.EndsWith(presenterExtension)) {file += presenterExtension;}
		if(File.Exists(file)){
			if(!IsSaved && !update){
				afterSaveAction[0]="open";
				afterSaveAction[1]=file;
				msg_saveRequest.run(true, 0, TextList["message"]);
				return;
			}
			// Fall 1 es wird eine szene geladen
			loadLastSceneOnStart=true;
			// Scene index 1 is loaded before the file's content.
			clearLevel(file, update,1);
		} 
	}

	public void openBinFile(string file) {
		if(isPirated)return;

		// Any letter case of ".bin" is accepted; otherwise the extension is appended.
		if(!file.ToLower().EndsWith(".bin")) {file += ".bin";}
		loadedfilename=file;
		StartCoroutine(newSceneLoaded(false));	
	}

	public void openScene(string file) {
		open(file,false);
	}

	public void reloadScene() {
		// update true keeps asset bundles and objects and only re-reads the file.
		if(loadLastSceneOnStart){
			clearLevel(loadedfilename, true,1);
		}
	}

	public void restartScene() {
		if(!IsSaved){
			afterSaveAction[0]="restartScene";
			afterSaveAction[1]="";
			msg_saveRequest.run(true, 0, TextList["message"]);
		}else
			clearLevel(null,false,0);
	}

	public void clearLevel(string file, bool update, int level2load) {
		UnityEngine.Debug.Log("clearLevel: "+file+"  update: "+update+ "  "+Time.timeSinceLevelLoad);
		getFPSBehaviour().reset();
		loadFileBehaviour.StopAllCoroutines();
		if(!update){
			foreach (AssetBundle ab in assetBundles.Values) {
				// Unloading with true also destroys objects created from each bundle.
				ab.Unload(true);
			}assetBundles.Clear();
			
			getBGroundCubeRenderer().enabled=false;

			clearPresenterOList();

			if(previewBehaviour!=null){
				previewBehaviour.removeTexturesFromBin();
			}
			loadedfilename=file;
			ColorTable.destroyMaterials();

			// A negative index skips loading a scene.
			if(level2load>=0)Application.LoadLevel(level2load);
		}
		// newSceneLoaded waits one frame before reading, so the scene change can take effect
		// first.
		StartCoroutine(newSceneLoaded(update));
	}

	public static bool IsSaved {
		get { return isSaved; }
		set { isSaved = value; }
	}
				
	internal IEnumerator newSceneLoaded(bool update) {
		yield return 0;
		lodInUse = false;
		// A null name, as after restartScene, falls back to the file viewer's last opened file.
		if(loadedfilename==null)loadedfilename=fileViewer.getLastOpen();
		// Each finished part of a load (the objects, then the properties) counts this down to 0.
		loadERROR = File.Exists(loadedfilename) ? 2 : 4;
		// Loading keeps running while the window is unfocused and is switched off again at the
		// end.
		Application.runInBackground = true;
		UnityEngine.Debug.Log("runInBackground true");

		if(loadedfilename.ToLower().EndsWith(".bin")){
			yield return StartCoroutine(loadFileBehaviour.openBin(loadedfilename,isWeb));
			// .bin files use their own message set; codes 2 and 3 both end in "is corrupt".
			StartCoroutine(LoadTextFile.loadedReady(loadERROR == 0 ? "scene loaded" : loadERROR == 1 ? "WARNING: " + loadedfilename + " is corrupt - scene loaded" :
				"ERROR: " + loadedfilename + (loadERROR == 4 ? " not found" : " is corrupt") + " - no scene loaded"));
		}
		else{
			yield return StartCoroutine(loadFileBehaviour.openFile(loadedfilename, update));
			string output = "scene loaded "+Time.timeSinceLevelLoad;
			switch (loadERROR) {
				case 0:
					loadFileBehaviour.StartCoroutine(loadFileBehaviour.checkFileNew(loadedfilename));
					errorCounter=0;
					output="scene loaded";
					break;
				case 1:
					loadFileBehaviour.StartCoroutine(loadFileBehaviour.checkFileNew(loadedfilename));
					output="WARNING: "+loadedfilename+".bin is corrupt - scene loaded"+
						   "\n\nchanges done in PRESENTER are lost";
					break;
				case 2:
					output="ERROR: "+loadedfilename+" is corrupt - no scene loaded";
					break;
				case 3:
					// Code 3 restarts the file watcher up to 9 times; on the tenth try it gives up
					// and sets -3.
					errorCounter++;
					output=loadedfilename+" konnte nicht geöffnet werden,\nweil sie noch geschrieben wird\n\n"+
						errorCounter+". Versuch die Datei zu öffnen";
					if(errorCounter<10){
						loadFileBehaviour.StartCoroutine(loadFileBehaviour.checkFileNew(loadedfilename));
					}
					else{
						output="TIMEOUT ERROR: "+loadedfilename+" konnte nicht geöffnet  - no scene loaded";
						loadERROR=-3;
					}
					break;
				case 4:
					output="ERROR: "+loadedfilename+" not found - no scene loaded";
					break;
				default:
					output="ERROR: unknown - no scene loaded";
					break;
			}
			
			UnityEngine.Debug.Log(output+" "+Time.timeSinceLevelLoad);
			
			output+="\n";
			
			// The retry message is only added to the on-screen text, not sent to loadedReady.
			if(loadERROR==3){Textout.addText(output);}
			else{StartCoroutine(LoadTextFile.loadedReady(output));}
			
			TextList["_loadedFile"]=Path.GetFileNameWithoutExtension(getLoadedFilename());
			IsSaved=true;
		}
		Application.runInBackground = false;
	}

	internal void createPlayer(string filename, bool toggle) {
		filename=clearString(filename);
		// "demo" becomes "demo§temp§.prs"; the export then receives "demo§temp§.prs.bin".
		StartCoroutine(co_createPlayer(filename+"§temp§"+presenterExtension, toggle));
	}

	internal IEnumerator co_createPlayer(string file, bool toggle) {
		yield return StartCoroutine(co_saveAs(file, false));
		new PlayerExport.Form1((file + ".bin"), toggle);
	}

	internal void screenshot(string p, bool toggle) {
		// The comparison is case-sensitive, so "shot.PNG" becomes "shot.PNG.png".
		if(Path.GetExtension(p)!=(".png")){p+=(".png");}
		p=clearString(p);
		menueBehaviour.makeInvisible(true);
		StartCoroutine(co_screenshot(p,toggle));
	}

	public IEnumerator co_screenshot(string p, bool toggle) {
		UnityEngine.Debug.Log(p);
		p=clearString(p);
		// Waits one frame so the hidden menu is not in the capture.
		yield return 0;
		Application.CaptureScreenshot(p);
		// Half a second passes before the file is opened and the menu shown again.
		yield return new WaitForSeconds(0.5f);
		if(toggle)Application.OpenURL(p);
		menueBehaviour.makeInvisible(false);
	}//screenshot

	internal void pano(string p, bool toggle) {
		if(Path.GetExtension(p)!=(".png")){p+=(".png");}
		p=clearString(p);
		menueBehaviour.setEditMode(false);
		menueBehaviour.makeInvisible(true);
		StartCoroutine(co_pano(p, toggle));
	}

	//erzeugt einen Würfel mit 6 Texturen anstatt einer sphere(angle 360) für die ganze Welt
	public IEnumerator co_pano_cubemap(string p, bool toggle) {
		yield return 0;
		Camera cam = Camera.main;	
		float fov_org = cam.fieldOfView;
		cam.fieldOfView = 90;
		float width = 512;
		// A 512-pixel square is centred on screen; on 1920×1080 it starts at x 704, y 284.
		cam.pixelRect = new Rect(Screen.width / 2 - width / 2, Screen.height / 2 - width / 2,width,width );
		cam.transform.localEulerAngles = Vector3.zero;
		int tw = (int)cam.pixelWidth;	int th = (int)cam.pixelHeight;
		float tx = cam.pixelRect.x;	float ty = cam.pixelRect.yMin;
		getbacklight().enabled = true;
		Texture2D texCube = new Texture2D(th, th, TextureFormat.RGB24, false);
		for (int i = 0; i < 6; i++) {
			// Faces 0–3 turn by 90 degrees around the vertical axis; face 4 is pitched -90 and
			// face 5 +90 degrees.
			if(i<4)cam.transform.localEulerAngles = new Vector3(0, 90 * i, 0);
			else  if(i==4)cam.transform.localEulerAngles = new Vector3(-90, 0, 0);
			else  cam.transform.localEulerAngles = new Vector3(90, 0, 0);
			cam.Render();
			texCube.ReadPixels(new Rect(tx, ty, th, th), 0, 0,false);
			byte[] bytes = texCube.EncodeToPNG();			
		
			// The faces are always written as pano0..pano5 in UserPanoImgPath, whatever name was
			// given in p.
			File.WriteAllBytes(UserPanoImgPath+"/pano"+i.ToString()+".png" , bytes);
		}
		getbacklight().enabled = false;
		cam.rect = new Rect(0,0,1,1);
		cam.fieldOfView=fov_org;
		Destroy(texCube);
		menueBehaviour.makeInvisible(false);
	}

	public IEnumerator co_pano(string p, bool toggle) {
		yield return 0;
		Camera cam =  Camera.main;	//mainCam
		float fov_org = cam.fieldOfView;
		cam.fieldOfView = 90;
		int width = 512;
		// Same capture as co_pano_cubemap: a 90 degree field of view makes each 512-pixel square
		// one cube face.
		cam.pixelRect = new Rect(Screen.width / 2 - width / 2, Screen.height / 2 - width / 2,width,width );
		cam.transform.localEulerAngles = Vector3.zero;
		int tw = (int)cam.pixelWidth;	int th = (int)cam.pixelHeight;
		int tx = (int)cam.pixelRect.x;	int ty = (int)cam.pixelRect.yMin;
		getbacklight().enabled = true;
		Texture2D texCube = new Texture2D(tw, tw, TextureFormat.RGB24, false);
		for (int i = 0; i < 6; i++) {
			if(i<4)cam.transform.localEulerAngles = new Vector3(0, 90 * i, 0);
			else  if(i==4)cam.transform.localEulerAngles = new Vector3(-90, 0, 0);
			else  cam.transform.localEulerAngles = new Vector3(90, 0, 0);
			cam.Render();
			// Copies the rendered square into the texture's bottom-left corner before encoding it
			// to PNG.
			texCube.ReadPixels(new Rect(tx, ty, th, th), 0, 0,false);
			byte[] bytes = texCube.EncodeToPNG();			
		
			// Overwrites pano0.png to pano5.png in UserPanoImgPath on every capture.
			File.WriteAllBytes(UserPanoImgPath+"/pano"+i.ToString()+".png" , bytes);
		}
		getbacklight().enabled = false;
		// Restores the full viewport and the original field of view; the camera's rotation is left
		// at the last face.
		cam.rect = new Rect(0,0,1,1);
		cam.fieldOfView=fov_org;
		Destroy(texCube);
		menueBehaviour.makeInvisible(false);
	}

		public void clearPresenterOList() {
		foreach (APresenterObject po in presenterObjectList.Values) {
			// Each object is destroyed before the list is emptied.
			po.destroyPO();
		}//foreach
		presenterObjectList.Clear();
	}//presenterOList

	internal string getPresExt() {
		return presenterExtension;
	}

	internal bool isPresExt(string ext) {
		// Letter case of the given extension is ignored, so ".PRS" matches.
		return ext.ToLower() == presenterExtension;
	}
	
	internal void guiActive(bool p) {
		guiIsActive = p;
	}

	internal static string getRelativePath(string p, string o) {
		UnityEngine.Debug.Log (o);
		// Returns the tail from the last occurrence of o, so ("C:/x/TEXTURES/a.png", "TEXTURES")
		// gives "TEXTURES/a.png"; if o is absent, Substring throws.
		return p.Substring (p.LastIndexOf (o));
	}
	
	internal Register getRegisterBehavviour() {
		return registerBehaviour;
	}

	public static string clearString(string p) {
		// Lower-cases the file name, spells out German umlauts and ß, and turns spaces into
		// underscores, so "Große Ansicht" becomes "groszeansicht" with an underscore in place of
		// the space. The folder part stays as it is, since the folders' names are case-sensitive
		// outside Windows.
		string name = Path.GetFileName(p);
		return p.Substring(0, p.Length - name.Length) + name.ToLower().Replace("ß","sz")
			.Replace("ü","ue")
			.Replace("ö","oe")
			.Replace("ä","ae")
			.Replace(" ","_");
	}//clearString
}//class
