// Stand-ins for namespaces that the game's files name in a using and take nothing from.
namespace Stores { }
namespace UnityEngine.Advertisements { }
namespace UnityEngine.Purchasing { }
namespace Facebook.MiniJSON { }
