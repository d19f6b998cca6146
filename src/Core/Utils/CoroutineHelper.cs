namespace Core.Utils
{
    /// <summary>
    /// A persistent object to run coroutines that must outlive the component starting them.
    /// </summary>
    public class CoroutineHelper : MonoSingleton<CoroutineHelper>
    {
    }
}
