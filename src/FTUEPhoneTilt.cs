using Core.Utils;

/// <summary>
/// Overlay showing that tilting the phone moves the balls; it hides itself after a while.
/// </summary>
public class FTUEPhoneTilt : BaseBehaviour
{
    private const float SHOW_TIME = 3f;

    public void OnShow()
    {
        Invoke(() => gameObject.SetActive(false), SHOW_TIME);
    }
}
