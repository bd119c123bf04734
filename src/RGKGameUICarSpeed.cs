using UnityEngine;
using System;
using RacingGameKit.RGKCar;
using GameDataItems;
using UnityEngine.UI;
using Random = UnityEngine.Random;

/// <summary>
/// Drives the dashboard each frame from the engine on the same object: a speed readout in mph or
/// km/h, the gear, and a needle rotated in proportion to RPM.
/// </summary>
public class RGKGameUICarSpeed : MonoBehaviour
{
	
	private RGKCar_Engine rgkCarEngine;
	
	private dfLabel lblSpeed;
	private dfLabel lblMetric;
	private dfLabel lblGear;
	private dfPanel pnlNeedle;
	
	private float minAngle = 0;
	
	private float maxAngle = 225;
	private float angleRes;
	
	// Use this for initialization
	void Start() 
	{
		try
		{
			rgkCarEngine = transform.GetComponent<RGKCar_Engine>();
			
            // Degrees per RPM: 225 / 9000 = 0.025, so 4000 RPM turns the needle 100 degrees.
            angleRes = maxAngle / 9000;

            // A missing object makes Find return null and this line throw; the catch swallows it,
            // and this field and the later ones stay null, so Update skips them.
            lblSpeed = GameObject.Find("lblSpeed").GetComponent(typeof(dfLabel)) as dfLabel;
			lblGear = GameObject.Find("lblGear").GetComponent(typeof(dfLabel)) as dfLabel;
            pnlNeedle = GameObject.Find("pnlNeedle").GetComponent(typeof(dfPanel)) as dfPanel;
			lblMetric = GameObject.Find("lblMetric").GetComponent(typeof(dfLabel)) as dfLabel;
		}
		catch
		{
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		//works for a car with 9000 max rpm
		
        if (lblSpeed != null && lblMetric != null)
		{
			// Without a player profile the readout falls back to km/h.
			if(RGKGameData.PlayerProfile != null)
			{
				if(RGKGameData.PlayerProfile.SettingsGraphicsDisplayMile)
				{
					lblSpeed.Text = string.Format("{0:0}", (rgkCarEngine.SpeedAsMile));
					lblMetric.Text = "mph";
				}
				else
				{
					lblSpeed.Text = string.Format("{0:0}", (rgkCarEngine.SpeedAsKM));
					lblMetric.Text = "km/h";
				}	
			}	
			else
			{
				lblSpeed.Text = string.Format("{0:0}", (rgkCarEngine.SpeedAsKM));
				lblMetric.Text = "km/h";		
			}
		}

		if (lblGear != null)
		{
			// Gear -1 shows as "R"; every other value, including 0, is printed as its number.
			if (rgkCarEngine.Gear == -1)
			{
				lblGear.Text = string.Format("{0}", "R");
			}
			else
			{
				lblGear.Text = string.Format("{0}", rgkCarEngine.Gear);
			}
		}


        if (pnlNeedle != null)
        {
            // The angle is negated, so rising RPM rotates the needle the opposite way to a
            // positive z rotation.
            pnlNeedle.transform.eulerAngles = new Vector3(0, 0, rgkCarEngine.RPM * angleRes * -1);
        }
	}	

}
