/// <summary>
/// Opens the rating address given at construction; Disallow stores true under Route_RateUs and
/// saves the user model at once, after which Allowed returns false.
/// </summary>
public class RateUs : ISocialReminder
{
    private string _rateUrl;
    private string _rateUsPath = BTOUserModel.Route_RateUs;

    public RateUs(string rateUrl)
    {
        _rateUrl = rateUrl;
    }

    public void OpenPage()
    {
        UnityEngine.Application.OpenURL(_rateUrl);
    }

    public void Disallow()
    {
        EntryPoint.Instance.UserModel.SetValue(_rateUsPath, true);
        EntryPoint.Instance.UserModel.Save(null);
    }

    public bool Allowed()
    {
        return !EntryPoint.Instance.UserModel.CheckValue<bool>(_rateUsPath);
    }
}
