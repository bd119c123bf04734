// Stand-in for the racing kit's race UI interface (RacingGameKit.Interfaces): the kit can't be
// had here. The race manager talks to the HUD through it; nothing else of the kit's UI is rebuilt.
namespace RacingGameKit.Interfaces
{
    public interface IRGKUI
    {
        float CurrentCount { get; set; }
        bool ShowCountdownWindow { get; set; }
        bool ShowWrongWayWindow { get; set; }
        void RaceFinished(string RaceType);
        void ShowResultsWindow();
        void PlayerCheckPointPassed(CheckPointItem PassedCheckpoint);
    }
}
