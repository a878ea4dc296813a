/*
 * Mediates between the options view and SaveManager.inst.gameOptions. Each Change call edits
 * tempSettings, a clone of the saved options made on first use. Accepting applies the clone and
 * either commits it at once or, when ApplySettings returns true, asks through a message box
 * whether to keep it. CancelChanges and ResetChanges discard the clone and reapply the saved or
 * default options. Language changes refresh the cached labels and rebuild the dropdown contents
 * through SetUpDefaultValues.
 */
using System;
using UnityEngine;
using I2.Loc;
using UnityEngine.Events;

/// <summary>
/// Supplies commands to view
/// </summary>
public class OptionScreenController : IOptionScreenController
{
	
	private string keepChanges;
	private string yes;
	private string no;
	private string off;
	private string[] quality;

	private IOptionsScreenView view;

	/// <summary>
	/// All ShadowResolution values, matched by localized name in ChangeShadowQuality.
	/// </summary>
	ShadowResolution[] res = Enum.GetValues(typeof(ShadowResolution)) as ShadowResolution[];

	private Vector3 defaultSize;

	private bool shadowOff;

	public OptionScreenController(IOptionsScreenView view)
	{
		this.view = view;
		// view is assigned first because OnLocalizationChange builds the defaults through it and
		// through tempSettings.
		OnLocalizationChange();
		LocalizationManager.OnLocalizeEvent += new LocalizationManager.OnLocalizeCallback(OnLocalizationChange);
		defaultSize = view.GetViewBase().gameObject.transform.localScale;
	}

	void IOptionScreenController.AcсeptChanges ()
	{
		// A true result opens a confirmation: yes copies the edits into the saved options and
		// saves them, and no runs CancelChanges to restore the saved ones. Meanwhile the view
		// shows the pending values.
		if(tempSettings.ApplySettings())
		{
			view.SetViewState(true);
			Global.messageBox.CallMessageBox(keepChanges, 2, yes, no, () =>
 			     {
					SaveManager.inst.gameOptions = tempSettings.Clone();
					view.SetViewState(false);
					SaveManager.inst.SaveOptions();
					
					if(CameraMovement.inst != null && !SaveManager.inst.gameOptions.shadowOff)
					{
						// The shadow distance now set by the quality settings becomes the camera's
						// starting distance before FixShadows.
						CameraMovement.inst.startShadowDist = QualitySettings.shadowDistance;
						CameraMovement.inst.FixShadows();
					}
				}, () =>
				{
					view.GetController().CancelChanges();
				});
			view.SetValues(tempSettings);
		}
		else
		{
			// Commits without asking; clearing tempSettings makes the next edit start from a fresh
			// clone of the saved options.
			SaveManager.inst.gameOptions = tempSettings.Clone();
			tempSettings = null;
			SaveManager.inst.SaveOptions();

			if(CameraMovement.inst != null && !SaveManager.inst.gameOptions.shadowOff)
			{
				CameraMovement.inst.startShadowDist = QualitySettings.shadowDistance;
				CameraMovement.inst.FixShadows();
			}
		}
	}
	
	void IOptionScreenController.CancelChanges ()
	{
		tempSettings = null;
		view.SetValues(SaveManager.inst.gameOptions);
		// Reapplies the saved options to undo anything the accept step applied.
		SaveManager.inst.SaveOptions();
		SaveManager.inst.gameOptions.ApplySettings();
	}
	
	void IOptionScreenController.ResetChanges ()
	{
		tempSettings = null;
		SaveManager.inst.gameOptions = new OptionsContainer();
		// Defaults are followed by fullscreen at the desktop's current resolution. That resolution
		// is also stored as the chosen size before saving, applying and passing monitor, mode and
		// size to SaveManager.inst.StartCor.
		Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, true);
		SaveManager.inst.gameOptions.resolution.height = Screen.currentResolution.height;
		SaveManager.inst.gameOptions.resolution.width = Screen.currentResolution.width;
		view.SetValues(SaveManager.inst.gameOptions);
		SaveManager.inst.SaveOptions();
		SaveManager.inst.gameOptions.ApplySettings();		
		SaveManager.inst.StartCor(SaveManager.inst.gameOptions.monitor, SaveManager.inst.gameOptions.screenMode, SaveManager.inst.gameOptions.resolution.width, SaveManager.inst.gameOptions.resolution.height);
	
	}
	
	void IOptionScreenController.ChangeAmbientVolume (float value)
	{
		tempSettings.ambientVol = value;
	}
	
	void IOptionScreenController.ChangeAmbientAccolusionMode (bool value)
	{
		tempSettings.ambientOcclusion = value;
	}

	void IOptionScreenController.ChangeAnisotropicFilterMode (bool value)
	{
		tempSettings.anisotropicFiltering = value;
	}
	
	void IOptionScreenController.ChangeAntialiasinglevel (string value)
	{
		tempSettings.antialiasing = value;
	}
	
	void IOptionScreenController.ChangeMasterSoundVolume (float value)
	{
		tempSettings.masterSoundVol = value;
	}
	
	void IOptionScreenController.ChangeMusicVolume (float value)
	{
		tempSettings.musicVol = value;
	}
	
	void IOptionScreenController.ChangeSoundVolume (float value)
	{
		tempSettings.soundVol = value;
	}

	void IOptionScreenController.ChangeQualityLevel (string value)
	{
		tempSettings.qualitySettings = value;
	}

	void IOptionScreenController.ChangeMonitor (string value)
	{
		int temp;
		if( int.TryParse(value, out temp))
		{
			// Dropdown labels are 1-based and the stored index is 0-based, so "2" gives 1, and
			// unparsable text selects 0. The same index goes to the UnitySelectMonitor player
			// preference, then the resolution list is rebuilt.
			PlayerPrefs.SetInt("UnitySelectMonitor", temp - 1);
			tempSettings.monitor = temp - 1 ;
		}
		else
		{
			PlayerPrefs.SetInt("UnitySelectMonitor", 0);
			tempSettings.monitor = 0;
		}
		MonitorResolutions();
	}

	void IOptionScreenController.ChangeResolution (string value)
	{
		// For "1920 x 1080" the x is at 5, so width is Substring(0, 4) and height is " 1080";
		// int.Parse accepts the leading space. Text without "x" throws. The edits get a Resolution of
		// their own, since Clone shares it with the saved options.
		tempSettings.resolution = new Resolution { refreshRate = tempSettings.resolution.refreshRate };
		tempSettings.resolution.width = int.Parse(value.Substring(0, value.IndexOf("x") - 1));
		tempSettings.resolution.height = int.Parse(value.Substring(value.IndexOf("x") + 1));
	}
	
	void IOptionScreenController.ChangeShadowQuality(string value)
	{
		// Each pass compares with the localized name of one ShadowResolution and, failing that,
		// with the localized OFF label; with no match, nothing changes.
		for(int i = 0; i < res.Length; i++)
		{
			string temp =  Enum.GetName(typeof(ShadowResolution), res[i]);
			temp = ScriptLocalization.Get(temp);
			if(temp == value)
			{
				tempSettings.shadowQuality = res[i];
				tempSettings.shadowOff = false;
				break;
			}
			else if (value == ScriptLocalization.Get("OFF"))
			{
				tempSettings.shadowOff = true;
				break;
			}	
		}
	}

	
	void IOptionScreenController.ChangeTargetFrameRate (string value)
	{
		// Throws on text that is not an integer.
		tempSettings.targetFramerate = int.Parse(value);
	}	
	
	void IOptionScreenController.ChangeTilshiftMode (bool value)
	{
		tempSettings.tiltshift = value;
	}

	void IOptionScreenController.ChangeTonemappingMode (bool value)
	{
		tempSettings.toneMapping = value;
	}
	
	void IOptionScreenController.ChangeVSyncMode (bool value)
	{
		tempSettings.vsyncMode = value;
	}

	void IOptionScreenController.ScreenMode (bool value)
	{
		tempSettings.screenMode = value;
	}

	void IOptionScreenController.SetRunInBackgroundMode (bool value)
	{
		tempSettings.runInBackground = value;
	}

	void IOptionScreenController.OpenWindow ()
	{	
		Global.uiSound.OpenUISound();
		Global.activeScreen = ActiveScreenType.Options;
		view.GetViewBase().OpenWindowAnimation(defaultSize);
		view.SetScrollBar(1);
		view.SetVsyncMode(tempSettings.vsyncMode);
	}


	void IOptionScreenController.SetValues ()
	{
		view.SetValues(SaveManager.inst.gameOptions);
	}


	private OptionsContainer _tempSettings;
	
	private OptionsContainer tempSettings
	{
		get
		{
			// Null means there are no pending edits; the next read clones the saved options, so
			// after a commit or cancel, editing restarts from them.
			return _tempSettings ?? (_tempSettings = SaveManager.inst.gameOptions.Clone());
		}
		set
		{
			_tempSettings = value;
		}
	}

	//Sets default values for OptionsScreen user options
	public void SetUpDefaultValues()
	{
		//Framerates
		string[] framerates = { "30", "60", "120", "140" };

	
		//Quality Level
		int currentQualityLvlIndex = QualitySettings.GetQualityLevel();
		
		//Anti-Aliasing
		string[] antialiasinglevels = {off, "2", "4", "8" };

		//Monitors
		string[] monitors = new string[Display.displays.Length];
		// Monitor labels run from "1" to the display count.
		int j = 0;
		for(int i = 0; i < Display.displays.Length; i++)                  //Monitors
		{			
			monitors[j] = (i + 1).ToString();
			j++;
		}
		
		//Screen Resolutions
		UnityEngine.Resolution[] resol = Screen.resolutions;
		string[] resolutions = new string[resol.Length];
		int k = 0;
		for(int i = 0; i < resol.Length; i++) 
		{
			resolutions[k++] = resol[i].width +" x "+ resol[i].height ;
		}
		
		
		//Target Framerate Index
		int targetFramerateIndex = 0;
		// A frame rate not in the list leaves index 0, the "30" entry.
		for(int i = 0; i < framerates.Length; i++)
		{
			if(tempSettings.targetFramerate.ToString() == framerates[i])
			{
				targetFramerateIndex = i;
				break;
			}
		}
		
		//Shadows
		int shadowIndex = 0;				
		string shadowResolution = Enum.GetName(typeof(ShadowResolution), QualitySettings.shadowResolution);
		shadowResolution = ScriptLocalization.Get(shadowResolution);
		var temp = new System.Collections.Generic.List<string>(Enum.GetNames(typeof(ShadowResolution)));
		// OFF is prepended, so a shadow resolution's list index is its position in the enum names
		// plus one, and 0 means shadows off, which shadowOff forces.
		temp.Insert(0, "OFF");
		for(int i = 0; i < temp.Count; i++)
		{
			temp[i] = ScriptLocalization.Get(temp[i]);        //Localize shadow resolutions
			if(shadowResolution == temp[i])
				shadowIndex = i;
		}
		if(tempSettings.shadowOff)
			shadowIndex = 0;
		
		//Current Resolution
		int currentResolutionIndex = 0;
		
		// Compares against the desktop resolution in the same "W x H" form; no match selects the
		// first entry.
		string currentResolution = Screen.currentResolution.width + " x " + Screen.currentResolution.height;
		for(int i = 0; i < resolutions.Length; i++) 
		{
			if(currentResolution == resolutions[i]) 
			{	
				currentResolutionIndex = i;
				break;
			}
		}
		
		//Anti-Aliasiing
		int currentAntialiasingIndex = Math.Max(0, Array.IndexOf(antialiasinglevels, QualitySettings.antiAliasing.ToString()));

		// The view reads this array by position: five label arrays, then five selected indices,
		// then the monitor labels.
		view.SetDefaultValues(new object[] { resolutions, framerates, quality, antialiasinglevels, temp.ToArray(),
			currentResolutionIndex, targetFramerateIndex, currentQualityLvlIndex, currentAntialiasingIndex, shadowIndex, monitors });
	}

	//Sets available resolutions depending on selected monitor
	public void MonitorResolutions()
	{
		UnityEngine.Resolution[] resol = Screen.resolutions;
		string[] resolutions = new string[resol.Length];
		int k = 0;
		for(int i = 0; i < resol.Length; i++)                                //Resolutions for chosen monitor
		{
			resolutions[k++] = resol[i].width +" x "+ resol[i].height ;
		}

		//Find saved resolution index
		int index = -1;
		string savedResol = tempSettings.resolution.width + " x " + tempSettings.resolution.height;
		for(int i = 0; i < resolutions.Length; i++)
		{
			if(savedResol == resolutions[i])
			{
				index = i;
				break;
			}
		}

		//Monitor supports smaller resolution than selected
		if(index == -1)
		{
			// When the saved size is not listed, one smaller than the first entry in either
			// dimension selects index 0; otherwise the last entry is selected. Example: 800 x 600
			// against a list starting at 1024 x 768 gives 0.
			if(tempSettings.resolution.width < Screen.resolutions[0].width || tempSettings.resolution.height < Screen.resolutions[0].height)
				index = 0;
			else if(tempSettings.resolution.width > Screen.resolutions[Screen.resolutions.Length - 1].width || tempSettings.resolution.height > Screen.resolutions[Screen.resolutions.Length - 1].height)
				index = Screen.resolutions.Length - 1;
			else
				index = resolutions.Length - 1;
		}

		view.MonitorResolutions(resolutions, index);
	}



	//Set up texts for localization
	public void OnLocalizationChange()
	{
		keepChanges = ScriptLocalization.Keep_changes_;
		yes = ScriptLocalization.Yes;
		no = ScriptLocalization.No;
		off = ScriptLocalization.OFF;
		// Quality names are localized each time, and the defaults are rebuilt so the dropdowns
		// show the new language.
		quality = new string[QualitySettings.names.Length];
		for(int i = 0; i < quality.Length; i++)
		{
			quality[i] = ScriptLocalization.Get(QualitySettings.names[i]);
		}
		SetUpDefaultValues();
	}
}
