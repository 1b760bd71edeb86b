// Stand-in for the engine's assets (engine stand-in): blank placeholders with a name; nothing is drawn or heard.
namespace UnityEngine
{
    public class Font : Object
    {
    }
}
