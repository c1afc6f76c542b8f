/// <summary>
/// Plays clips on named channels; a channel plays one clip at a time.
/// </summary>
public interface ISoundManager
{
    void PlaySound(string channelName, string clipName, bool loop = false);

    void StopSound(string channelName);

    /// <summary>
    /// Volume 0..1 for every clip of the layer played from now on.
    /// </summary>
    void SetVolume(VolumeLayer volumeLayer, float volume);
}
