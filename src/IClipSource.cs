/// <summary>
/// Finds a clip and its volume layer by name.
/// </summary>
public interface IClipSource
{
    ClipPair GetAudioClip(string clipName);
}
