// Namespaces the scripts import whose types are not part of this game's code.
namespace Spillz { }
namespace Utils { }
namespace BrataNoUtils { }
namespace RateUs { }
namespace Prefabs.Video { }
namespace Core.LCAP { }
namespace Core.Interface { }
namespace Core.Platform { }
namespace Core.Backend { }
namespace Evrario.Stats { }
namespace Kanga.Utils { }
namespace Entry.Gameplay { }
namespace Entry.Objects { }
namespace Entry.Pickups { }
namespace UI.InGameUI { }
namespace UI.InGameUIMapPath { }
namespace UI.InGameUIPachinko.Popups { }
