using UnityEngine;

/// <summary>
/// RGKCarUISpeedPush.
/// </summary>
public class RGKCarUISpeedPush : MonoBehaviour
{
	private RaceUIMobileSample	RGKActiveUI;

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start ()
	{
		// If the object or its component is missing, RGKActiveUI stays null and nothing is pushed.
		GameObject RacerManager	= GameObject.Find("_RaceManager");
		if(RacerManager!=null)
		 RGKActiveUI	 = RacerManager.GetComponent(typeof(RaceUIMobileSample)) as RaceUIMobileSample;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(RGKActiveUI!=null)
		 RGKActiveUI.PlayerSpeed	= rigidbody.velocity.magnitude*3.6f;
	}
}
