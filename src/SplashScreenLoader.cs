/*
 * Runs the game's startup sequence and then loads the "GameEnter" scene. Awake tries a Galaxy
 * sign-in, picks the localization language from Galaxy's game language, loads saved options to set
 * the resolution, and prepares three movie textures on this object's RawImage. Start, EvtanexLogo
 * and PlaySplashIntro form a chain of coroutines, each fading its video in and starting the next
 * stage. The intro stage shows timed, localized subtitles over gameIntro. Update lets a click or
 * Escape skip the running stage, and the end or skip of the intro fades out the audio before the
 * scene change.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using System.IO;
using I2.Loc;
using FullSerializer;
using Galaxy.Api;
using System.Text;
using System.Security.Cryptography;

public class SplashScreenLoader : MonoBehaviour {

	float timer;
	/// <summary>
	/// Decrypt uses the UTF-8 bytes of this string as the cipher key, so its byte length must be a
	/// valid Rijndael key size.
	/// </summary>
	private readonly string key = "REPLACE_WITH_32_CHARACTER_KEY_00";

	/// <summary>
	/// Read from the RawImage in Awake right after obvonoLogo is assigned, so it is the first
	/// stage's video.
	/// </summary>
	private MovieTexture movie;
	private RawImage splashImage;

	string optionspath;
	public OptionsContainer gameOptions;

	string language;

	MovieTexture splashScreenLogo;
	MovieTexture obvonoLogo;
	MovieTexture gameIntro;
	AudioSource audioSource;

	GameObject splashTextObj;
	Text splashTextText;

	Outline splashTextOutline;
	/// <summary>
	/// Used both as the tween length of each subtitle fade and as the wait around it, so fades and
	/// waits stay in step.
	/// </summary>
	float textFadeInOutAnimationTime = 0.3f;

	/// <summary>
	/// Holds the vSync setting from before the splash, which is restored when the intro ends or is
	/// skipped.
	/// </summary>
	int vsyncprevious;

	/// <summary>
	/// Parallel to timeStamps: entry i is shown for timeStamps[i] seconds, and the loop walks
	/// timeStamps.Length entries, so both arrays must keep the same length (28 now). A key of
	/// "empty" shows blank text.
	/// </summary>
	string[] textKeys = { "intro_01_01", "intro_01_02", "intro_02_01", "intro_02_02", "intro_03_01", "intro_03_02", "intro_03_03", "intro_05_01", "intro_05_02", "intro_05_03", "intro_06_01", "intro_06_02", "intro_06_03", "intro_07_01", "intro_07_02", "intro_07_03", "intro_07_04", "intro_07_05", "intro_08_01", "intro_08_02", "intro_08_03", "intro_09_01", "intro_10_01", "intro_11_01", "intro_11_02", "intro_11_03", "intro_11_04", "intro_11_05" };
	/// <summary>
	/// Each value is the full slot for one subtitle, fades included, so it must exceed twice the
	/// fade time (0.6).
	/// </summary>
	float[] timeStamps = { 3.5f, 3.5f, 3.4f, 3.4f, 3.0f, 3.0f, 2.3f, 2.2f, 2.2f, 2.2f, 2.0f, 2.0f, 2.0f, 2.75f, 2.75f, 2.75f, 2.75f, 2.75f, 2.75f, 2.95f, 3.9f, 4.0f, 4.6f, 2.5f, 2.5f, 2.5f, 2.5f, 3.0f };

	private static readonly fsSerializer _serializer = new fsSerializer();

	static System.Action sa;

	private void Awake()
	{
		try
		{
			// Any exception during init or sign-in is only logged, so the splash still runs when
			// Galaxy is not available.
			GalaxyInstance.Shutdown(true);
			Galaxy.Api.InitParams initParams = new Galaxy.Api.InitParams("YOUR_GALAXY_CLIENT_ID", "YOUR_GALAXY_CLIENT_SECRET");
			GalaxyInstance.Init(initParams);
			GalaxyInstance.User().SignInGalaxy();

		}
		catch (Exception e)
		{
			Debug.Log("Not Signed in");
		}

		Cursor.visible = false;

		try
		{
			language = GalaxyInstance.Apps().GetCurrentGameLanguage();
			Debug.Log("Language: " + language);
		}
		catch (Exception ex)
		{
			// Used when Galaxy cannot report a language.
			language = "english";
			Debug.Log("Language: defaults");
		}
		// A language with no branch here leaves the current localization language unchanged and
		// skips LocalizeAll.
		if (language == "english")
		{
			if(LocalizationManager.HasLanguage("English (United States)", true, true))
			{
				LocalizationManager.CurrentLanguage = "English (United States)";
			}
			LocalizationManager.LocalizeAll(true);
		}
		else if (language == "french")
		{
			if (LocalizationManager.HasLanguage("French", true, true))
			{
				LocalizationManager.CurrentLanguage = "French";
			}
			LocalizationManager.LocalizeAll(true);
		}
		else if (language == "italian")
		{
			if (LocalizationManager.HasLanguage("Italian", true, true))
			{
				LocalizationManager.CurrentLanguage = "Italian";
			}
			LocalizationManager.LocalizeAll(true);
		}
		else if (language == "german")
		{
			if (LocalizationManager.HasLanguage("Dutch (Standard)", true, true))
			{
				LocalizationManager.CurrentLanguage = "Dutch (Standard)";
			}
			LocalizationManager.LocalizeAll(true);
		}
		else if (language == "spanish")
		{
			if (LocalizationManager.HasLanguage("Spanish (Spain)", true, true))
			{
				LocalizationManager.CurrentLanguage = "Spanish (Spain)";
			}
			LocalizationManager.LocalizeAll(true);
		}
		else if (language == "russian")
		{
			if (LocalizationManager.HasLanguage("Russian (Russia)", true, true))
			{
				LocalizationManager.CurrentLanguage = "Russian (Russia)";
			}
			LocalizationManager.LocalizeAll(true);
		}
		else if (language == "polish")
		{
			if (LocalizationManager.HasLanguage("Polish", true, true))
			{
				LocalizationManager.CurrentLanguage = "Polish";
			}
			LocalizationManager.LocalizeAll(true);
		}
		else if (language == "korean")
		{
			if (LocalizationManager.HasLanguage("Korean", true, true))
			{
				LocalizationManager.CurrentLanguage = "Korean";
			}
			LocalizationManager.LocalizeAll(true);
		}
		else if (language == "chinese (simplified)")
		{
			if (LocalizationManager.HasLanguage("Chinese (Simplified)", true, true))
			{
				LocalizationManager.CurrentLanguage = "Chinese (Simplified)";
			}
			LocalizationManager.LocalizeAll(true);
		}


		// Must be set before LoadOptions, which builds its file path from it.
		optionspath = Application.persistentDataPath + "/Options/";

		LoadOptions();

		if(gameOptions != null)
		{
			Screen.SetResolution(gameOptions.resolution.width, gameOptions.resolution.height, gameOptions.screenMode);
		}
		else
		{
			// With no loaded options, the current display resolution is used, in full screen.
			Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, true);
		}

		gameIntro = Resources.Load("GameIntro") as MovieTexture;
		splashScreenLogo = Resources.Load("SplashScreenLogo") as MovieTexture;
		obvonoLogo = Resources.Load("ObvonoLogo") as MovieTexture;
		audioSource = GetComponent<AudioSource>();

		GetComponent<RawImage>().texture = obvonoLogo;

		splashTextObj = transform.GetChild(0).gameObject;
		splashTextObj.SetActive(false);

		splashTextText = splashTextObj.GetComponent<Text>();
		splashTextOutline = splashTextObj.GetComponent<Outline>();

		movie = GetComponent<RawImage>().texture as MovieTexture;

		splashImage = GetComponent<RawImage>();
		// Starts invisible so the first FadeIn in Start fades the logo up from zero.
		splashImage.canvasRenderer.SetAlpha(0.0f);

	}

	/// <summary>
	/// If options.json is missing, gameOptions keeps whatever value it already had.
	/// </summary>
	public void LoadOptions()
	{
		if (File.Exists(optionspath + "options.json"))
		{
			gameOptions = this.Deserialize<OptionsContainer>(optionspath, "options.json");
			Global.gameSpeed = GameSpeedType.Normal;
		}
	}

	public T Deserialize<T>(string filePath, string fileName)
	{
		// Creates the folder when it is missing, so a later save into it can succeed.
		if (!new DirectoryInfo(filePath).Exists)
		{
			Directory.CreateDirectory(filePath);
		}

		if (File.Exists(filePath + fileName))
		{
			object deserialized = null;
			fsData data = null;

			using (StreamReader reader = new StreamReader(filePath + fileName))
			{
				data = fsJsonParser.Parse(reader.ReadToEnd());
			}

			// The result is asserted before the cast, so a parse problem surfaces here, not as a
			// default value.
			fsResult result = _serializer.TryDeserialize(data, typeof(T), ref deserialized);
			result.AssertSuccessWithoutWarnings();

			try
			{
				return (T)deserialized;
			}
			catch (Exception e) { return default(T); }
		}

		// A missing file yields default(T), which is null for a class such as OptionsContainer.
		return default(T);
	}

	string Decrypt(string toDecrypt)
	{
		byte[] keyArray = System.Text.Encoding.UTF8.GetBytes(key);

		//Base64 to decrypt
		byte[] toEncryptArray = System.Convert.FromBase64String(toDecrypt);

		// ECB mode takes no IV, so only the key and the padding are set before decrypting.
		RijndaelManaged rDel = new RijndaelManaged();
		rDel.Key = keyArray;
		rDel.Mode = System.Security.Cryptography.CipherMode.ECB;
		rDel.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
		ICryptoTransform cTransform = rDel.CreateDecryptor();

		byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);

		return System.Text.Encoding.UTF8.GetString(resultArray);
	}

	IEnumerator Start()
	{
		// vSync is switched off for the videos. Only the end or skip of the intro restores it.
		vsyncprevious = QualitySettings.vSyncCount;
		QualitySettings.vSyncCount = 0;


		movie.Play();
		FadeIn();
		// Each stage shows its video for 3.5 seconds before fading out. The next coroutine then
		// waits a further second before swapping textures.
		yield return new WaitForSeconds(3.5f);
		FadeOut();
		StartCoroutine("EvtanexLogo");
	}

	IEnumerator EvtanexLogo()
	{
		yield return new WaitForSeconds(1f);

		movie.Stop();
		GetComponent<RawImage>().texture = splashScreenLogo;
		splashScreenLogo.Play();
		FadeIn();
		yield return new WaitForSeconds(3.5f);
		FadeOut();
		StartCoroutine("PlaySplashIntro");
	}

	IEnumerator PlaySplashIntro()
	{
		// This 1-second wait, like the one in EvtanexLogo, means the next video is not yet
		// playing on the frame of a click. As a result, a single click never skips two stages.
		yield return new WaitForSeconds(1f);

		splashScreenLogo.Stop();
		GetComponent<RawImage>().texture = gameIntro;
		audioSource.clip = gameIntro.audioClip;

		FadeIn();
		gameIntro.Play();
		audioSource.Play();

		splashTextObj.SetActive(true);
		// The subtitle starts fully transparent so that its first TextFadeIn rises from zero.
		splashTextText.color = new Color(splashTextText.color.r, splashTextText.color.g, splashTextText.color.b, 0.0f);

		for (int i = 0; i < timeStamps.Length; i++)
		{
			if (textKeys[i] != "empty") splashTextText.text = ScriptLocalization.Get(textKeys[i]); else splashTextText.text = string.Empty;
			TextFadeIn(splashTextObj);
			yield return new WaitForSeconds(textFadeInOutAnimationTime);
			// The hold is the slot minus both fades. For 3.5 that gives 0.3 in, 2.9 held and 0.3
			// out.
			yield return new WaitForSeconds(timeStamps[i] - textFadeInOutAnimationTime - textFadeInOutAnimationTime);
			TextFadeOut(splashTextObj);
			yield return new WaitForSeconds(textFadeInOutAnimationTime);
		}

		splashTextText.text = string.Empty;
		EndIntroSong();
		// Runs right after the volume tween starts, not when it ends.
		QualitySettings.vSyncCount = vsyncprevious;
	}

	void Update()
	{
		// A click during the one-second gap between stages finds no video playing and is ignored.
		if (Input.GetMouseButtonUp(0) || Input.GetKeyDown(KeyCode.Escape))
		{
			
			if (splashScreenLogo.isPlaying)
			{
				FadeOut();
				splashScreenLogo.Stop();
				StopCoroutine("EvtanexLogo");
				StartCoroutine("PlaySplashIntro");
			}
		}

		if (Input.GetMouseButtonUp(0) || Input.GetKeyDown(KeyCode.Escape))
		{
			if (movie.isPlaying)
			{
				FadeOut();
				movie.Stop();
				StopCoroutine("Start");
				StartCoroutine("EvtanexLogo");
			}
		}

		if (Input.GetMouseButtonUp(0) || Input.GetKeyDown(KeyCode.Escape))
		{
			if (gameIntro.isPlaying)
			{
				FadeOut();
				// Skipping the intro does the same clean-up as its natural end: it clears the
				// text, fades the audio, loads the next scene and restores vSync.
				gameIntro.Stop();
				StopCoroutine("PlaySplashIntro");
				splashTextText.text = string.Empty;
				EndIntroSong();
				QualitySettings.vSyncCount = vsyncprevious;
			}
		}
	}

	void TextFadeIn(GameObject text)
	{
		// LeanTween drives TextUpdate from alpha 0 to 1 over the fade time.
		LeanTween.value(text, TextUpdate, 0, 1, textFadeInOutAnimationTime);
	}

	void TextFadeOut(GameObject text)
	{
		LeanTween.value(text, TextUpdate, 1, 0, textFadeInOutAnimationTime);
	}

	public void EndIntroSong()
	{
		// Fades the volume from 1 to 0 over one second. The cursor comes back and GameEnter loads
		// only when the fade completes.
		LeanTween.value(audioSource.gameObject, DecVolume, 1, 0, 1f).onComplete = () =>
		{
			Cursor.visible = true;
			SceneManager.LoadScene("GameEnter");
		};
	}

	void DecVolume(float val)
	{
		audioSource.volume = val;
	}

	void TextUpdate(float val)
	{
		// The text and its outline get the same alpha, so the outline fades together with the
		// letters.
		splashTextText.color = new Color(splashTextText.color.r, splashTextText.color.g, splashTextText.color.b, val);
		splashTextOutline.effectColor = new Color(splashTextOutline.effectColor.r, splashTextOutline.effectColor.g, splashTextOutline.effectColor.b, val);
	}

	private void FadeIn()
	{
		// With ignoreTimeScale false, this one-second fade follows Time.timeScale.
		splashImage.CrossFadeAlpha(1.0f, 1f, false);

	}

	private void FadeOut()
	{
		splashImage.CrossFadeAlpha(0.0f, 1f, false);
	}
}
