/*
 * Runs one level scene. On load it resets the shared pause, timer and coin statics, then applies
 * stored options from PlayerPrefs to the scene and to the pause-menu controls. It also handles
 * pausing, audio snapshots, music fades, the run timer and the on-screen FPS. Other scripts reach
 * it through instance and the public statics. Leaving a level through GoToHub, RestartLevel or
 * quitting adds the collected coins to the saved money, except in the hub scene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour {
	
	public static GameManager instance;
	/// <summary>
	/// -1 means the run timer has not started yet. Update starts it once.
	/// </summary>
	public static int timer = -1;
	public static bool pause;
	private bool waterCamera;
	public GameObject playerUI;
	public GameObject inputs;
	public GameObject pauseMenu;
	public GameObject waterFilter;
	private GameObject qualityLabel;
	public Text timerDisplay;
	public static byte coinCount;
	private Text coinUI;
	//Music
	public AudioMixerSnapshot normalAudio;
	public AudioMixerSnapshot underwaterAudio;
	public AudioClip[] musics;
	private int targetMusic;
	//Optimizations
	private GameObject[] hdObjects;
	private GameObject[] flowers;
	private GameObject[] birds;
	//FPS
	private bool isHub;
	private float deltaTime = 1.0f / 60.0f;
	private int fps;
	private int lastFps;
	public Text fpsDisplay;

	void Awake() {
		// Statics outlive scene loads, so each level that loads resets them here.
		pause = false;
		instance = this;
		timer = -1;
	}

	void Start() {
		Teleport.transitionUI = GameObject.Find("GameManager/Canvas/Transition");
		coinUI = transform.Find("Canvas/Player UI/Coins UI/Text").GetComponent<Text>(); 
		normalAudio.TransitionTo(0f);
		coinCount = 0;
		hdObjects = GameObject.FindGameObjectsWithTag("HD_FX");
		flowers = GameObject.FindGameObjectsWithTag("Flowers");
		birds = GameObject.FindGameObjectsWithTag("Birds");

		qualityLabel = transform.Find("Canvas/Player UI/Pause Menu/Options/Quality/Label").gameObject;
		// Each option is applied first, and applying it writes its key. The PlayerPrefs read that
		// follows has no default, but it therefore finds a stored value when it syncs the menu
		// control. The shadow level is clamped to 0–3 before it is applied and saved.
		ChangeShadowQuality(Mathf.Clamp(PlayerPrefs.GetInt("shadows", 1), 0, 3));
		transform.Find("Canvas/Player UI/Pause Menu/Options/Quality").GetComponent<Slider>().value = PlayerPrefs.GetInt("shadows");
		ToggleFlowers(PlayerPrefs.GetInt("showFlowers", 1) == 1);
		transform.Find("Canvas/Player UI/Pause Menu/Options/Flowers").GetComponent<Toggle>().isOn = PlayerPrefs.GetInt("showFlowers") == 1;
		ToggleBirds(PlayerPrefs.GetInt("showBirds", 1) == 1);
		transform.Find("Canvas/Player UI/Pause Menu/Options/Birds").GetComponent<Toggle>().isOn = PlayerPrefs.GetInt("showBirds") == 1;
		MuteMusic(PlayerPrefs.GetInt("muteMusic", 1) == 1);
		transform.Find("Canvas/Player UI/Pause Menu/Options/Music").GetComponent<Toggle>().isOn = PlayerPrefs.GetInt("muteMusic") == 1;
		ShowTimer(PlayerPrefs.GetInt("showTimer", 0) == 1);
		transform.Find("Canvas/Player UI/Pause Menu/Options/Timer").GetComponent<Toggle>().isOn = PlayerPrefs.GetInt("showTimer") == 1;
		ToggleKeyHelp(PlayerPrefs.GetInt("keyHelp", 1) == 1);
		transform.Find("Canvas/Player UI/Pause Menu/Options/Key Help").GetComponent<Toggle>().isOn = PlayerPrefs.GetInt("keyHelp") == 1;
		AdsManager.coinsDoubled = false;
		// In the scene named hub, coins are never saved and the coin door display is not updated.
		isHub = SceneManager.GetActiveScene().name == "hub";
		Application.targetFrameRate = 60;
		StartCoroutine("CalculateFPS");
	}

	void Update() {
		if(Input.GetKeyDown(KeyCode.Escape) && !CinematicManager.instance.isRunning && !StudioManager.isRunning)
			Pause();
		
		// The timer starts once, when the player first moves after the first second and no
		// cinematic is running. InvokeRepeating follows scaled time, so the ticks stop while
		// timeScale is 0.
		if(timer == -1 && !CinematicManager.instance.isRunning && PlayerController.isMoving && Time.timeSinceLevelLoad > 1f) {
			timer = 0;
			InvokeRepeating("TimerCount", 1f, 1f);
		}

		// Exponential smoothing of the unscaled frame time, moving 10% toward the latest frame
		// each time.
		deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
	}

	public void Pause() {
		pause = !pause;
		if(pause) { 
			// Paused audio uses the underwater snapshot. Unpausing restores the normal snapshot
			// only when the water filter is off, so underwater sound stays otherwise.
			underwaterAudio.TransitionTo(0f);
			ShowOptions(false);
		}
		else if(!waterCamera)
			normalAudio.TransitionTo(0f);
		// A timeScale of 0 freezes physics, scaled waits and Time.deltaTime until Pause is called
		// again.
		Time.timeScale = pause ? 0 : 1;
		pauseMenu.SetActive(pause);
		inputs.SetActive(!pause);
		transform.Find("Canvas/Player UI/Pause Menu/Exit Dialog").gameObject.SetActive(false);
	}

	public void GoToHub() {
		if(AdsManager.adRunning)
			return;
		if(!isHub)
			SaveCoins();
		// Reset because this can be called from the pause menu while timeScale is 0. The level
		// number becomes the hub's respawn point.
		Time.timeScale = 1f;
		HubManager.respawnPoint = GetLevelSuffix();
		SceneManager.LoadScene("hub");
	}

	public void RestartLevel() {
		if(AdsManager.adRunning)
			return;
		if(!isHub)
			SaveCoins();
		else HubManager.respawnPoint = 0;
		Time.timeScale = 1f;
		SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
	}

	public void ExitGame() { // OnApplicationQuit saves the coins
		Application.Quit();
	}

	void OnApplicationQuit() {
		if(!isHub)
			SaveCoins();
	}

	private void SaveCoins() {
		// Keeps a best coin count per level, then adds this run's coins to money, doubled when an
		// ad set coinsDoubled. For example, 7 coins doubled adds 14.
		if(coinCount > PlayerPrefs.GetInt(GetBestCoinsPrefName(), 0)) {
			PlayerPrefs.SetInt(GetBestCoinsPrefName(), coinCount);
		}
		PlayerPrefs.SetInt("money", PlayerPrefs.GetInt("money") + (coinCount * (AdsManager.coinsDoubled ? 2 : 1)));
	}

	//Audio

	public void ShowWaterFilter(bool show) { //adapt audio to the environment
		if(waterCamera != show) {
			waterCamera = show;
			waterFilter.SetActive(show);
			if(show)
				underwaterAudio.TransitionTo(.1f);
			else normalAudio.TransitionTo(.1f);
		}
	}

	public void OnCoinCollected() { //display coin count & update door count
		coinCount++;
		coinUI.text = "x" + coinCount;
		if(!isHub) {
			CoinDoor door = GameObject.Find("Coin Door").GetComponent<CoinDoor>();
			if(door != null && door.doorDisplay != null)
				door.doorDisplay.text = coinCount + "/" + door.doorCondition;
		}
	}

	public void SwitchMusic(int id) {
		targetMusic = id;
		StartCoroutine("MusicTransition");
	}

	/// <summary>
	/// Fades the main camera's source out at one volume unit per second, but only if it is audible,
	/// then stops it and fades the new clip in the same way. Time.deltaTime is 0 while paused, so a
	/// fade started then stalls until unpause.
	/// </summary>
	IEnumerator MusicTransition() {
		float volume = 1f;
		AudioSource source = Camera.main.GetComponent<AudioSource>();
		if(source.volume > .05f) {
			while(volume > .05f) {
				volume -= Time.deltaTime;
				source.volume = volume;
				yield return new WaitForEndOfFrame();
			}
		}
		volume = 0f;
		source.Stop();
		// targetMusic is 1-based: 0 leaves the music stopped, and 2 plays musics[1].
		if(targetMusic == 0) //no music
			yield break;
		source.clip = musics[targetMusic - 1];
		source.Play();
		while(volume < .95f) {
			volume += Time.deltaTime;
			source.volume = volume;
			yield return new WaitForEndOfFrame();
		}
		source.volume = 1f;
	}

	//Options

	public void ChangeLanguage(int id) {
		// Ids other than 0–2 keep the current language but still refresh every TranslateUI text.
		if(id == 0)
			LanguageManager.instance.SetLanguage("english");
		else if(id == 1)
			LanguageManager.instance.SetLanguage("french");
		else if(id == 2)
			LanguageManager.instance.SetLanguage("spanish");
		
		TranslateUI[] objects = FindObjectsOfType<TranslateUI>();
		foreach(TranslateUI o in objects)
			o.UpdateText();
	}

	public void MuteMusic(bool music) {
		Camera.main.GetComponent<AudioSource>().mute = !music;
		PlayerPrefs.SetInt("muteMusic", music ? 1 : 0);
	}
	
	public void ChangeShadowQuality(float newQuality) {
		// The slider value is truncated to a level. At 0 the light casts no shadows and projectors
		// are off. At 1 projectors are on without light shadows. Levels 2 and 3 use hard
		// low-resolution or soft high-resolution light shadows, reaching 30 or 50 units, and show
		// the HD_FX objects. Any other value changes nothing here but is still saved and used in
		// the label key.
		switch((int)newQuality) {
			case 0:
				GameObject.Find("Directional Light").GetComponent<Light>().shadows = LightShadows.None;
				ToggleProjectors(false);
				ToggleHD_FX(false);
			break;
			case 1:
				GameObject.Find("Directional Light").GetComponent<Light>().shadows = LightShadows.None;
				ToggleProjectors(true);
				ToggleHD_FX(false);
			break;
			case 2:
				GameObject.Find("Directional Light").GetComponent<Light>().shadows = LightShadows.Hard;
				GameObject.Find("Directional Light").GetComponent<Light>().shadowResolution = UnityEngine.Rendering.LightShadowResolution.Low;
				QualitySettings.shadowDistance = 30f;
				ToggleProjectors(false);
				ToggleHD_FX(true);
			break;
			case 3:
				GameObject.Find("Directional Light").GetComponent<Light>().shadows = LightShadows.Soft;
				GameObject.Find("Directional Light").GetComponent<Light>().shadowResolution = UnityEngine.Rendering.LightShadowResolution.High;
				QualitySettings.shadowDistance = 50f;
				ToggleProjectors(false);
				ToggleHD_FX(true);
			break;
		}
		PlayerPrefs.SetInt("shadows", (int)newQuality);
		qualityLabel.GetComponent<TranslateUI>().key = "ui_quality" + (int)newQuality;
		qualityLabel.GetComponent<TranslateUI>().UpdateText();
	}

	private void ToggleProjectors(bool active) {
		Projector[] projectors = FindObjectsOfType<Projector>();
		foreach(Projector p in projectors)
			p.enabled = active;
	}

	private void ToggleHD_FX(bool active) {
		foreach(GameObject go in hdObjects)
			go.SetActive(active);
	}

	public void ToggleFlowers(bool active) {
		foreach(GameObject go in flowers)
			go.SetActive(active);
		PlayerPrefs.SetInt("showFlowers", active ? 1 : 0);
	}

	public void ToggleBirds(bool active) {
		// Entries destroyed since Start compare equal to null in Unity, so they are skipped.
		foreach(GameObject go in birds)
			if(go != null)
				go.SetActive(active);
		PlayerPrefs.SetInt("showBirds", active ? 1 : 0);
	}

	public void ShowTimer(bool show) {
		timerDisplay.transform.parent.gameObject.SetActive(show);
		PlayerPrefs.SetInt("showTimer", show ? 1 : 0);
	}

	/// <summary>
	/// Only cancels the ticks. timer keeps its value, which is no longer -1, so Update never
	/// restarts it in this scene.
	/// </summary>
	public void StopTimer() { CancelInvoke("TimerCount"); }

	void TimerCount() {
		timer++;
		timerDisplay.text = SecondToTime(timer);
	}

	public void ToggleKeyHelp(bool toggle) {
		if(GameObject.Find("Key Helper") != null)
			GameObject.Find("Key Helper").GetComponent<KeyHelper>().ToggleHelp(toggle);
		PlayerPrefs.SetInt("keyHelp", toggle ? 1 : 0);
	}

	public void LaunchAd(string _reward) {
		AdsManager.instance.ShowAd(_reward);
	}

	public void ShowOptions(bool show) {
		transform.Find("Canvas/Player UI/Pause Menu/Options").gameObject.SetActive(show);
		transform.Find("Canvas/Player UI/Pause Menu/Container").gameObject.SetActive(!show);
	}

	/// <summary>
	/// Formats zero-padded mm:ss, so 125 gives 02:05. Minutes are not capped, so 6000 seconds gives
	/// 100:00.
	/// </summary>
	public static string SecondToTime(int seconds) {
		int m = Mathf.FloorToInt(seconds / 60);
		int s = seconds % 60;

		return (m < 10 ? "0" + m : m.ToString()) + ":" + (s < 10 ? "0" + s : s.ToString());
	}

	private string GetBestCoinsPrefName() {
		return "bestCoins" + GetLevelSuffix();
	}

	private byte GetLevelSuffix() { //used to get the best amount of coins
		byte current = 0;
		try {
			string levelName = SceneManager.GetActiveScene().name;
			current = byte.Parse(levelName[levelName.Length - 1].ToString()); //last char is the level number
		}
		catch {
			// Scene names that do not end in a digit, such as hub, fall back to 0.
			current = 0;
		}

		return current;
	}

	IEnumerator CalculateFPS() {
		while (true) {
			// The shown value is the rounded midpoint of the previous value and the smoothed rate.
			// It refreshes every quarter second of scaled time, so the label freezes while the
			// game is paused.
			fps = Mathf.RoundToInt(Mathf.Lerp(lastFps, 1 / deltaTime, .5f));
			lastFps = fps;
			fpsDisplay.text = fps + " FPS"; 
			yield return new WaitForSeconds(0.25f);
		}
	}
}
