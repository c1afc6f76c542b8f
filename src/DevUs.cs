/// <summary>
/// Opens the page given at construction; Disallow stores true under Route_DevUs and saves the user
/// model, after which Allowed returns false.
/// </summary>
public class DevUs : ISocialReminder
{
    private string _url;
    private string _path = BTOUserModel.Route_DevUs;

    public DevUs(string url)
    {
        _url = url;
    }

    public void OpenPage()
    {
        UnityEngine.Application.OpenURL(_url);
    }

    public void Disallow()
    {
        EntryPoint.Instance.UserModel.SetValue(_path, true);
        EntryPoint.Instance.UserModel.Save(null);
    }

    public bool Allowed()
    {
        return !EntryPoint.Instance.UserModel.CheckValue<bool>(_path);
    }
}
