namespace Kanga
{
    /// <summary>
    /// The Kanga name of Evrario.Market.MutationHistoryManager.
    /// </summary>
    public class MutationHistoryManager : Evrario.Market.MutationHistoryManager
    {
    }
}
