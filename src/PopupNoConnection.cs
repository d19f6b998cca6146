/// <summary>
/// "No internet" notice; its button calls Close.
/// </summary>
public class PopupNoConnection : PopupBase
{
}
