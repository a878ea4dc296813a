// Stand-in for Unity (UnityEngine): not the engine; one display, as big as the Screen stand-in's current resolution.
namespace UnityEngine
{
    public class Display
    {
        public static Display main { get; } = new Display();
        public static Display[] displays { get; } = { main };

    }
}
