/*
 * The Kanga-namespace name for EvrarioEvents, adding no members of its own.
 */
namespace Kanga
{
    public class KangaEvents : Evrario.Utils.EvrarioEvents
    {
    }
}
