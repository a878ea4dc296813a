/*
 * Reports hardware, platform and game settings as analytics events. Start creates a
 * GoogleAnalyticsForApps tracker bound to this component and then runs AllSend. AllSend fires the
 * 37 reporting methods in groups, pausing briefly between groups, while All fires the same methods
 * at once. Each reporting method sends one event under the "Game Info" category, with a fixed
 * action name and the current value as text. The tracker is only assigned in Start, so the
 * reporting methods need Start to have run before they are called.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

public class AnalyticController : MonoBehaviour 
{
	/// <summary>
	/// Cached instance handed out by inst; it stays null until inst is first read.
	/// </summary>
	static AnalyticController _instance;

	/// <summary>
	/// The first read looks for an AnalyticController already in the scene instead of creating one.
	/// It then marks that object's GameObject to survive scene loads, so later scenes keep the same
	/// component and tracker.
	/// </summary>
	public static AnalyticController inst
	{
		get
		{
			if (_instance == null) 
			{
				_instance = FindObjectOfType<AnalyticController>();
				DontDestroyOnLoad(_instance.gameObject);
			}
			
			return _instance;
		}
	}


	/// <summary>
	/// Shared by every reporting method; it is assigned only in Start.
	/// </summary>
	public GoogleAnalyticsForApps analytics;

	public void Start()
	{
		analytics = new GoogleAnalyticsForApps (this);
		// Started by name, so it can also be stopped by name with StopCoroutine("AllSend").
		StartCoroutine ("AllSend");
	}

	/// <summary>
	/// Sends seven groups of five events and a last group of two, waiting 0.1 s after each of the
	/// first seven groups. That spreads the 37 events over about 0.7 s of game time and several
	/// frames. WaitForSeconds follows scaled time, so a time scale of zero holds sending at the
	/// current pause.
	/// </summary>
	IEnumerator AllSend()
	{
		Version ();
		Platform ();
		Language ();
		PlatformOS ();
		Resolution ();
		yield return new WaitForSeconds (0.1f);
		CopyTexture ();
		DeviceModel ();
		DeviceType ();
		GraphicsDeviceID ();
		GraphicsDeviceName ();
		yield return new WaitForSeconds (0.1f);
		GraphicsDeviceType ();
		GraphicsDeviceVendor ();
		GraphicsDeviceVendorID ();
		GraphicsDeviceVersion ();
		VideoMemory ();
		yield return new WaitForSeconds (0.1f);
		MultiThreadRendering ();
		ShaderLevel ();
		MaxTexture ();
		NpotSupport ();
		OperatingSystem ();
		yield return new WaitForSeconds (0.1f);
		ProcessorCount ();
		ProcessorFrequency ();
		ProcessorType ();
		RenderTargets ();
		Textures2D ();
		yield return new WaitForSeconds (0.1f);
		Textures3D ();
		AudioDevice ();
		ComputeShaders ();
		ImageEffects ();
		GPUInstancing ();
		yield return new WaitForSeconds (0.1f);
		ShadowMaps ();
		RenderTextures ();
		CubeMap ();
		Shadows ();
		SparseTextures ();
		yield return new WaitForSeconds (0.1f);
		StencilBuffer ();
		MemorySize ();

		// Logged only after the last group has gone out.
		Debug.Log ("Analytic Send");
	}

	/// <summary>
	/// Sends the same 37 events in the same order as AllSend, but all within the calling frame with
	/// no pauses.
	/// </summary>
	public void All()
	{
		Version ();
		Platform ();
		Language ();
		PlatformOS ();
		Resolution ();
		CopyTexture ();
		DeviceModel ();
		DeviceType ();
		GraphicsDeviceID ();
		GraphicsDeviceName ();
		GraphicsDeviceType ();
		GraphicsDeviceVendor ();
		GraphicsDeviceVendorID ();
		GraphicsDeviceVersion ();
		VideoMemory ();
		MultiThreadRendering ();
		ShaderLevel ();
		MaxTexture ();
		NpotSupport ();
		OperatingSystem ();
		ProcessorCount ();
		ProcessorFrequency ();
		ProcessorType ();
		RenderTargets ();
		Textures2D ();
		Textures3D ();
		AudioDevice ();
		ComputeShaders ();
		ImageEffects ();
		GPUInstancing ();
		ShadowMaps ();
		RenderTextures ();
		CubeMap ();
		Shadows ();
		SparseTextures ();
		StencilBuffer ();
		MemorySize ();
	}




	public void Version()
	{
		analytics.TrackEvent ("Game Info", "Game version", Application.version);
	}

	public void Platform()
	{
		// The value is the RuntimePlatform enum name turned into text.
		analytics.TrackEvent ("Game Info", "Storefront (Steam/GOG)", Application.platform.ToString ());
	}

	public void Language()
	{
		// Reads the language currently selected in the I2 localization manager.
		analytics.TrackEvent ("Game Info", "Selected language", I2.Loc.LocalizationManager.CurrentLanguage);
	}

	public void Resolution()
	{
		// Joins width and height with " * "; a 1920 by 1080 display is sent as "1920 * 1080".
		analytics.TrackEvent ("Game Info", "Screen resolution", Screen.currentResolution.width.ToString () + " * " + Screen.currentResolution.height.ToString ());
	}

	public void PlatformOS()
	{
		// Sends the same SystemInfo.operatingSystem text that OperatingSystem sends, but under the
		// action name "Platform OS".
		analytics.TrackEvent ("Game Info", "Platform OS", SystemInfo.operatingSystem.ToString ());
	}

	public void CopyTexture()
	{
		analytics.TrackEvent ("Game Info", "Copy Texture Support", SystemInfo.copyTextureSupport.ToString ());
	}

	public void DeviceModel()
	{
		analytics.TrackEvent ("Game Info", "Device Model", SystemInfo.deviceModel);
	}

	public void DeviceType()
	{
		analytics.TrackEvent ("Game Info", "Device Type", SystemInfo.deviceType.ToString ());
	}

	public void GraphicsDeviceID()
	{
		// The ID is a number, sent as its decimal text.
		analytics.TrackEvent ("Game Info", "Graphics Device ID", SystemInfo.graphicsDeviceID.ToString ());
	}

	public void GraphicsDeviceName()
	{
		analytics.TrackEvent ("Game Info", "Graphics Device Name", SystemInfo.graphicsDeviceName.ToString ());
	}

	public void GraphicsDeviceType()
	{
		analytics.TrackEvent ("Game Info", "Graphics DeviceType", SystemInfo.graphicsDeviceType.ToString ());
	}

	public void GraphicsDeviceVendor()
	{
		analytics.TrackEvent ("Game Info", "Graphics Device Vendor", SystemInfo.graphicsDeviceVendor.ToString ());
	}

	public void GraphicsDeviceVendorID()
	{
		analytics.TrackEvent ("Game Info", "Graphics DeviceVendor ID", SystemInfo.graphicsDeviceVendorID.ToString ());
	}

	public void GraphicsDeviceVersion()
	{
		analytics.TrackEvent ("Game Info", "Graphics Device Version", SystemInfo.graphicsDeviceVersion.ToString ());
	}

	public void VideoMemory()
	{
		// graphicsMemorySize is in megabytes, so a card with 4 GB shows up as a value of about
		// "4096".
		analytics.TrackEvent ("Game Info", "VideoMemory", SystemInfo.graphicsMemorySize.ToString ());
	}

	public void MultiThreadRendering()
	{
		// Boolean values are sent as "True" or "False" by ToString; the other yes/no capability
		// methods below send text the same way.
		analytics.TrackEvent ("Game Info", "Multi Thread Rendering", SystemInfo.graphicsMultiThreaded.ToString ());
	}

	public void ShaderLevel()
	{
		// graphicsShaderLevel is the shader model times ten, for example "50" for Shader Model
		// 5.0.
		analytics.TrackEvent ("Game Info", "Shader Level", SystemInfo.graphicsShaderLevel.ToString ());
	}

	public void MaxTexture()
	{
		// Largest texture side in pixels, such as "16384".
		analytics.TrackEvent ("Game Info", "Max Texture", SystemInfo.maxTextureSize.ToString ());
	}

	public void NpotSupport()
	{
		analytics.TrackEvent ("Game Info", "Npot Support", SystemInfo.npotSupport.ToString ());
	}

	public void OperatingSystem()
	{
		analytics.TrackEvent ("Game Info", "Operating System", SystemInfo.operatingSystem.ToString ());
	}

	public void ProcessorCount()
	{
		analytics.TrackEvent ("Game Info", "Processor Count", SystemInfo.processorCount.ToString ());
	}

	public void ProcessorFrequency()
	{
		// Processor frequency is in MHz.
		analytics.TrackEvent ("Game Info", "Processor Frequency", SystemInfo.processorFrequency.ToString ());
	}

	public void ProcessorType()
	{
		analytics.TrackEvent ("Game Info", "Processor Name", SystemInfo.processorType.ToString ());
	}

	public void RenderTargets()
	{
		// Sends how many render targets can be bound at the same time.
		analytics.TrackEvent ("Game Info", "Render Targets", SystemInfo.supportedRenderTargetCount.ToString ());
	}

	public void Textures2D()
	{
		analytics.TrackEvent ("Game Info", "2D Textures", SystemInfo.supports2DArrayTextures.ToString ());
	}

	public void Textures3D()
	{
		analytics.TrackEvent ("Game Info", "3D Textures", SystemInfo.supports3DTextures.ToString ());
	}

	public void AudioDevice()
	{
		analytics.TrackEvent ("Game Info", "Audio Device", SystemInfo.supportsAudio.ToString ());
	}

	public void ComputeShaders()
	{
		analytics.TrackEvent ("Game Info", "Compute Shaders", SystemInfo.supportsComputeShaders.ToString ());
	}

	public void ImageEffects()
	{
		analytics.TrackEvent ("Game Info", "Image Effects", SystemInfo.supportsImageEffects.ToString ());
	}

	public void GPUInstancing()
	{
		analytics.TrackEvent ("Game Info", "GPU Instancing", SystemInfo.supportsInstancing.ToString ());
	}

	public void ShadowMaps()
	{
		analytics.TrackEvent ("Game Info", "Shadow Maps", SystemInfo.supportsRawShadowDepthSampling.ToString ());
	}

	public void RenderTextures()
	{
		analytics.TrackEvent ("Game Info", "Render Textures", SystemInfo.supportsRenderTextures.ToString ());
	}

	public void CubeMap()
	{
		analytics.TrackEvent ("Game Info", "Cube Map", SystemInfo.supportsRenderTextures.ToString ());
	}

	public void Shadows()
	{
		analytics.TrackEvent ("Game Info", "Shadows", SystemInfo.supportsShadows.ToString ());
	}

	public void SparseTextures()
	{
		analytics.TrackEvent ("Game Info", "Sparse Textures", SystemInfo.supportsSparseTextures.ToString ());
	}

	public void StencilBuffer()
	{
		analytics.TrackEvent ("Game Info", "Stencil Buffer", SystemInfo.supportsStencil.ToString ());
	}

	public void MemorySize()
	{
		// systemMemorySize is in megabytes.
		analytics.TrackEvent ("Game Info", "Memory Size", SystemInfo.systemMemorySize.ToString ());
	}




}
