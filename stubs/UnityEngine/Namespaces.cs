// Stand-in for the Unity engine: one type for each namespace that the game's usings name.
namespace UnityEngine.Bindings
{
    public class NativeHeaderAttribute : System.Attribute
    {
    }
}

namespace UnityEngine.Scripting
{
    public class PreserveAttribute : System.Attribute
    {
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
    }
}
