// Stand-in for the XNA 4.0 namespaces that MonoGame does not ship: GamerServices and Storage are
// only imported by src/, and of Net only the two types that NetworkGameComponent names are declared.
namespace Microsoft.Xna.Framework.GamerServices { }

namespace Microsoft.Xna.Framework.Storage { }

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>Stand-in for XNA's network session; no session is ever created here.</summary>
    public class NetworkSession { }

    /// <summary>The kinds of network session XNA names.</summary>
    public enum NetworkSessionType { Local, SystemLink, PlayerMatch, Ranked }
}
