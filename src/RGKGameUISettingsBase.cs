/*
 * Mirrors the player's profile and progress into public fields for a settings UI, and writes the
 * settings back. InitData must run first: it prepares RGKGameData, loads the profile and progress
 * from file when no profile is loaded yet, and then copies the values into the fields through
 * loadValuesFromData. UI handlers and property setters change the fields, and AudioSliderChanged
 * also applies the new volume at once. UpdateOptionsData copies the settings fields into the
 * profile, saves it and reapplies both volumes. A few properties read RGKGameData directly instead
 * of the cached fields, and helpers load a scene asynchronously, search a hierarchy by name and
 * set a damage value on vehicle body materials.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using RacingGameKit.TouchDrive;
using GameDataItems;

public class RGKGameUISettingsBase : MonoBehaviour
{
    #region variables
    //Player Player Profile Data
	public string	m_PlayerName;
	public string	m_PlayerTeam;
	public long		m_PlayerMoney;
	public int 		m_PlayerXP;
	public int 		m_PlayerXPRaw;
	public int 		m_PlayerLevel;
	public string 	m_PlayerCarName;
		
	// Player Settings Data....
	public float	m_audioMusic;
	public float	m_audioFx;
    public int m_graphQuality;
    public bool m_graphReflections;
    public bool m_graphShadows;
    public bool m_graphParticles;
    public bool m_graphShake;
    public float m_graphCamPos;
    public bool m_graphDisplayMile;
	public int m_selectedControl;
    public float m_controlSensitivity;

	// Temp only variables...
    public string m_playerNameTemp;
    public string m_PlayerTeamTemp;
    #endregion

    /// <summary>
    /// Set by LoadALevel, so a caller can poll its isDone or progress while the scene loads.
    /// </summary>
    internal AsyncOperation ASyncOp = null;
    internal iRGKTDM touchDriveManager;

    /// <summary>
    /// SetupData runs first in both branches. If loading from file still leaves PlayerProfile or
    /// PlayerProgress null, loadValuesFromData throws a NullReferenceException when it reads them.
    /// </summary>
    public void InitData()
    {
        GameDataItems.RGKGameData.SetupData();
        if (RGKGameData.PlayerProfile != null)
        {
            loadValuesFromData();
        }
        else
        {
            RGKGameData.GetProfileAndProgressFromFile();
            loadValuesFromData();
        }
    }
    
	/// <summary>
	/// Reads both PlayerProfile and PlayerProgress without null checks; m_PlayerCarName and
	/// m_PlayerXPRaw are not set here.
	/// </summary>
	internal void loadValuesFromData()
	{
        // Profile Name and Team
        m_PlayerName =	RGKGameData.PlayerProfile.PlayerName;
		m_PlayerTeam = RGKGameData.PlayerProfile.PlayerTeamName;
		m_playerNameTemp = m_PlayerName;
		m_PlayerTeamTemp = m_PlayerTeam;
        // Data from Player Progress
		m_PlayerMoney	 = RGKGameData.PlayerProgress.PlayerMoney;
        m_PlayerXP = RGKGameData.PlayerProgress.PlayerXP;
        m_PlayerLevel = RGKGameData.PlayerProgress.PlayerLevel;
		// Control Settings
        m_selectedControl = RGKGameData.PlayerProfile.SettingsControl;
        m_controlSensitivity =  RGKGameData.PlayerProfile.SettingsControlSensitivity;
        // Audio Settings
        m_audioFx = RGKGameData.PlayerProfile.SettingsFXLevel;
        m_audioMusic = RGKGameData.PlayerProfile.SettingsMusicLevel;
		// Graphics Settings
        m_graphQuality = RGKGameData.PlayerProfile.SettingsGraphicsQuality;
        m_graphReflections = RGKGameData.PlayerProfile.SettingsGraphicsReflections;
        m_graphParticles = RGKGameData.PlayerProfile.SettingsGraphicsParticles;
        m_graphShadows = RGKGameData.PlayerProfile.SettingsGraphicsShadows;      
        m_graphShake = RGKGameData.PlayerProfile.SettingsGraphicsShake;
        m_graphCamPos = RGKGameData.PlayerProfile.SettingsGraphicsCamPos;
        m_graphDisplayMile = RGKGameData.PlayerProfile.SettingsGraphicsDisplayMile;
	}
	
	/// <summary>
	/// Does nothing in this class; a subclass has to override it to react to graphics controls.
	/// </summary>
	public virtual void GraphicSettingsChanged(dfControl control,float value)
	{
		// nothing here.. fool-proof file ;-)
	}
	
	/// <summary>
	/// The control is matched by its exact name, so a slider with any other name changes nothing.
	/// The value goes to SoundManager divided by 100, so a slider value of 75 becomes a volume of
	/// 0.75.
	/// </summary>
	public virtual void AudioSliderChanged(dfControl control,float value)
    {
		if (control.name == "sliderFXVolume")
		{
			m_audioFx = value;
			SetSoundManagerProperties(true, value);
		}

		if (control.name == "sliderMusicVolume")
		{
			m_audioMusic = value;
			SetSoundManagerProperties(false, value);
		}        
    }
	
    
    /// <summary>
    /// When PlayerProfile is null nothing is written or saved, and the cached fields keep their
    /// values. Player name, team, money and XP are not copied here; only settings fields are.
    /// </summary>
    public virtual void UpdateOptionsData()
    {
		if (RGKGameData.PlayerProfile!=null)
		{
	        RGKGameData.PlayerProfile.SettingsFXLevel = m_audioFx;
	        RGKGameData.PlayerProfile.SettingsMusicLevel = m_audioMusic;
	        RGKGameData.PlayerProfile.SettingsFXLevel = m_audioFx;
	        RGKGameData.PlayerProfile.SettingsMusicLevel = m_audioMusic;
	        RGKGameData.PlayerProfile.SettingsGraphicsQuality = m_graphQuality;
	        RGKGameData.PlayerProfile.SettingsGraphicsReflections = m_graphReflections;
	        RGKGameData.PlayerProfile.SettingsGraphicsParticles = m_graphParticles;
	        RGKGameData.PlayerProfile.SettingsGraphicsShake = m_graphShake;
	        RGKGameData.PlayerProfile.SettingsGraphicsShadows = m_graphShadows;
	        RGKGameData.PlayerProfile.SettingsGraphicsCamPos = m_graphCamPos;
	        RGKGameData.PlayerProfile.SettingsGraphicsDisplayMile = m_graphDisplayMile;
	        RGKGameData.PlayerProfile.SettingsControl = m_selectedControl;
	        RGKGameData.PlayerProfile.SettingsControlSensitivity = m_controlSensitivity;
	
	        // Saved before the volumes are reapplied, so the stored profile already holds the same
	        // levels that SoundManager receives.
	        RGKGameData.SaveProfileData();
	
	        SetSoundManagerProperties(true, m_audioFx);
	        SetSoundManagerProperties(false, m_audioMusic);
		}
    }
    
	/// <summary>
	/// Scales by 1/50, so 50 gives 1.0, 25 gives 0.5 and 100 gives 2.0.
	/// </summary>
	internal float ConvertSteering(int Value)
	{
        return (1f / 50f) * Value;
	}
    
    /// <summary>
    /// Has an effect only when run with StartCoroutine; it yields until the scene load completes.
    /// </summary>
    internal IEnumerator LoadALevel(string levelName)
    {
        ASyncOp = Application.LoadLevelAsync(levelName);
        yield return ASyncOp;
    }
    
    /// <summary>
    /// Depth-first pre-order search that checks target itself first and returns the first transform
    /// whose name matches, or null when none does. Recursion depth equals the depth of the
    /// hierarchy.
    /// </summary>
    protected internal Transform SearchInChild(Transform target, string name)
    {
        if (target.name == name)
        {
            return target;
        }
        for (int i = 0; i < target.childCount; i++)
        {
            Transform findIt = SearchInChild(target.GetChild(i), name);
            if (findIt != null)
            {
                return findIt;
            }
        }
        return null;
    }

    // Properties for Player Profile
	
	public long PlayerMoney
	{
		get { return  m_PlayerMoney; }
		set {  m_PlayerMoney = value; }
	}
	
	public int PlayerXp
	{
		get { return  m_PlayerXP; }
		set {  m_PlayerXP = value; }
	}

    public int PlayerXpRaw
    {
        get { return m_PlayerXPRaw; }
        set { m_PlayerXPRaw = value; }
    }

	/// <summary>
	/// Reads and writes the live progress rather than m_PlayerMoney, and unlike PlayerXpOnData it
	/// does not check PlayerProgress for null.
	/// </summary>
	public long PlayerMoneyOnData
	{
		get { return  RGKGameData.PlayerProgress.PlayerMoney; }
		set {  RGKGameData.PlayerProgress.PlayerMoney = value;	}
	}

    /// <summary>
    /// Returns 0 and ignores writes while PlayerProgress is null.
    /// </summary>
    public int PlayerXpOnData
	{ 
		get 
        {
            if (RGKGameData.PlayerProgress != null)
            {
                return RGKGameData.PlayerProgress.PlayerXP;
            }
            else
            {
                return 0;
            }  
        }
        set 
        { 
            if (RGKGameData.PlayerProgress != null)
            {
                RGKGameData.PlayerProgress.PlayerXP = value;
            }            
        }
    }

    /// <summary>
    /// Uses the live level rather than m_PlayerLevel, so it reflects changes made after
    /// loadValuesFromData.
    /// </summary>
    public string PlayerLevelFormatted
    {
        get { return String.Format("Level {0}", RGKGameData.PlayerProgress.PlayerLevel); }
    }

	public string PlayerMoneyFormatted
	{
        // The n0 format groups thousands and drops decimals using the current culture, so 1234567
        // shows as "FT$1,234,567" under en-US.
        get { return String.Format("FT${0:n0}", m_PlayerMoney); }
	}
	
	public string PlayerCar
	{
		get { return m_PlayerCarName; }
	}

	// Properties for Settings
	
	public float SettingsAudioMusic
	{
		get { return m_audioMusic; }
		set { m_audioMusic = value; }
	}
	
	public float SettingsAudioFX
	{
		get { return m_audioFx; }
		set { m_audioFx = value; }
	}
	
	public int SettingsGraphQuality
	{
		get { return m_graphQuality; }
		set { m_graphQuality = value; }
	}

    public bool SettingsGraphReflections
    {
        get { return m_graphReflections; }
        set { m_graphReflections = value; }
    }

	public bool SettingsGraphShadows
	{
		get { return m_graphShadows; }
		set { m_graphShadows = value; }
	}
	
	public bool SettingsGraphParticles
    {
        get { return m_graphParticles; }
        set { m_graphParticles = value; }
    }
     
    public bool SettingsGraphShake
    {
        get { return m_graphShake; }
        set { m_graphShake = value; }
    }
    
	public float SettingsGraphCamPos
	{
        get { return m_graphCamPos; }
        set { m_graphCamPos = value; }
    }
     
	public int SettingsControl
	{
        get { return m_selectedControl; }
        set { m_selectedControl = value; }
    }
    
	public float SettingsControlSensitivity
	{
        get { return m_controlSensitivity; }
        set { m_controlSensitivity = value; }
    }
	
    /// <summary>
    /// Wraps m_graphDisplayMile, which UpdateOptionsData stores as SettingsGraphicsDisplayMile.
    /// </summary>
    public bool SetMPH
    {
        get { return m_graphDisplayMile; }
        set { m_graphDisplayMile = value; }
    }

	/// <summary>
	/// IsFx picks the effects channel or the music channel; both take the 0 to 100 value divided by
	/// 100.
	/// </summary>
	internal void SetSoundManagerProperties(bool IsFx, float value)
	{
		if (IsFx == true)
		{
		    SoundManager.SetVolumeSFX(value / 100f);
		}
		else
		{
		    SoundManager.SetVolumeMusic(value / 100f);
		}
	}
    
	/// <summary>
	/// Covers the MeshRenderers on Root and its active children. Reading materials gives each
	/// renderer its own material instances, so the damage value changes only this vehicle. Only
	/// materials whose shader name contains the vehicle body shader path get _DamagePower.
	/// </summary>
	public void ChangeCarDamage(Transform Root, float DamageValue)
	{
		MeshRenderer[] render = Root.GetComponentsInChildren<MeshRenderer>();
		foreach (MeshRenderer target in render)
		{
			if (target != null)
			{
				Material[] materials = target.materials;
				foreach (Material material in materials)
				{
                    if (material.shader.name.Contains("RalmeNex/Vehicle/Vehicle Body") == true)
                        material.SetFloat("_DamagePower", DamageValue);
				}
			}
		}
	}
}
