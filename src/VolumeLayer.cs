/// <summary>
/// Volume group of a clip; the values are stored in the ClipSource data, so new layers go last.
/// </summary>
public enum VolumeLayer
{
    Background,
    Effect,
}
