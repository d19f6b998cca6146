// SpillzBootstrap imports Kanga.Facebook but uses nothing from it; the namespace only has to exist.
namespace Kanga.Facebook
{
}
