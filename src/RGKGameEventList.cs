/*
 * Rebuilds the event lobby each time the component is enabled: panels from an earlier build are
 * removed, then one panel for each entry of RGKGameData.Tracks is cloned from the template
 * matching its race count and filled with titles and race details. RGKGameData.Tracks must be
 * loaded before the first enable. Trophy and place markers are hidden on every race button.
 */
using UnityEngine;
using GameDataItems;

public class RGKGameEventList : MonoBehaviour {

    public dfPanel EventListPanel;
    public dfPanel EventTemplate1Race;
    public dfPanel EventTemplate2Races;
    public dfPanel EventTemplate3Races;

	public RGKGameEventList () {
	}

	/// <summary>
	/// Runs on every enable, replacing the event panels of an earlier enable.
	/// </summary>
	private void  OnEnable ()
    {
        if (EventListPanel != null)
        {
            // Layout is suspended while panels are removed and added, and resumed once after the
            // loop.
            EventListPanel.SuspendLayout();

            foreach (dfControl oldEvent in EventListPanel.Controls)
            {
                // Only panels named with the prefix set below are removed; other children of
                // EventListPanel stay.
                if (oldEvent.name.StartsWith("EventPanel-"))
                {
                    EventListPanel.RemoveControl(oldEvent);
                    Destroy(oldEvent.gameObject);
                }
            }

            int z = 1;

            //LOBBY of Events
            foreach (TrackData item in RGKGameData.Tracks)
            {
                dfPanel newEvent = null;
                // A track must have one to three races: any other count leaves newEvent null, and
                // the next line throws NullReferenceException.
                switch (item.Races.Count) {
                case 1: newEvent = (dfPanel)Instantiate(EventTemplate1Race);
                    break;
                case 2: newEvent = (dfPanel)Instantiate(EventTemplate2Races);
                     break;
                case 3: newEvent =(dfPanel)Instantiate(EventTemplate3Races); 
                    break;
                }
                // For a track with ID 12 and two races, the name is EventPanel-2-12.
                newEvent.name = "EventPanel-" + item.Races.Count+"-"+item.ID;
                EventListPanel.AddControl(newEvent);
                newEvent.IsVisible = true;
                // zindex runs 1, 2, 3 and so on in Tracks order.
                newEvent.zindex = z;
                z++;

                dfLabel lblTitle = (dfLabel)newEvent.Find("lblTitle");
                lblTitle.Text = item.PanelTitle;

                dfLabel lblExpl = (dfLabel)newEvent.Find("lblExpl");
                lblExpl.Text = item.ChallangeTitle;

                for (int i = 0; i < item.Races.Count; i++)
                {
                    var _race = item.Races[i];
                    // Template buttons are numbered from 1 while i starts at 0, so race 0 fills
                    // btnRaceButtton1.
                    var _racebtn = (dfPanel)newEvent.Find("btnRaceButtton"+(i+1));

                    dfButton btnRace = (dfButton)_racebtn.Find("imgRaceButton");
                    btnRace.BackgroundSprite = _race.BackgroundSprite;

                    dfLabel lblRaceType = (dfLabel)_racebtn.Find("lblRaceType");
                    lblRaceType.Text = _race.RaceType;
                    dfLabel lblTrackName = (dfLabel)_racebtn.Find("lblTrackName");
                    lblTrackName.Text = _race.RaceLocation;

                    dfSprite imgTrophy = (dfSprite)_racebtn.Find("imgTrophy");
                    imgTrophy.IsVisible = false;
                    dfLabel lblPlace = (dfLabel)_racebtn.Find("lblPlace");
                    lblPlace.IsVisible = false;
                }
            }            

            EventListPanel.ResumeLayout();
        }
        else
        {
            Debug.Log("CarPanel Null");
        }
    }
}
