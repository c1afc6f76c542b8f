using UnityEngine;

/// <summary>
/// Tool to keep all audio channels and clips names the same and unique.
/// Additionally, could add basic randomization to clip name.
/// </summary>
public class SoundModifier : MonoBehaviour
{
    public const int DefaultChannelId = 0;

    public static string GetModifiedClipName(string clipName, int randomizationFactor = 1)
    {
        // The random index is drawn from zero up to factor minus one. With factor 3, the name gets
        // a suffix such as "_00", "_01" or "_02".
        int randomNumber = UnityEngine.Random.Range(0, randomizationFactor);
        string randomNumString = randomNumber.ToString("D2");
        if (randomizationFactor == 1)
        {
            return string.Format("{0}", clipName);
        }
        return string.Format("{0}_{1}", clipName, randomNumString);
    }

    public static string GetModifiedChannelName(string channelName, int uniqueChannelId = DefaultChannelId)
    {
        // The id is zero-padded to 16 digits, so id 7 with channel "music" gives
        // "0000000000000007_music".
        return string.Format("{0}_{1}", uniqueChannelId.ToString("D16"), channelName);
    }
}
