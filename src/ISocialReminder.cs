/// <summary>
/// A web page the player is asked to visit until they decline.
/// </summary>
public interface ISocialReminder
{
    void OpenPage();

    void Disallow();

    bool Allowed();
}
