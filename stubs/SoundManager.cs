// Stand-in for the sound manager (global static SoundManager): the real one can't be had here.
// Keeps the volumes, the playing music connection and the last effect asked for; audio output
// is a device and is not rebuilt, so nothing is played.
public static class SoundManager
{
    public static float VolumeSFX { get; private set; } = 1f;
    public static float VolumeMusic { get; private set; } = 1f;
    public static string PlayingConnection { get; private set; }
    public static string LastSFX { get; private set; }

    public static void SetVolumeSFX(float volume)
    {
        VolumeSFX = volume;
    }

    public static void SetVolumeMusic(float volume)
    {
        VolumeMusic = volume;
    }

    public static void PlaySFX(string clipName)
    {
        LastSFX = clipName;
    }

    public static void PlayConnection(string connectionName)
    {
        PlayingConnection = connectionName;
    }

    public static void StopMusicImmediately()
    {
        PlayingConnection = null;
    }
}
