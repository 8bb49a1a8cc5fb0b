// Stand-in for the screenshot asset: only its namespace, which GUIController names; the game calls nothing of it.
namespace DarkArtsStudios.ScreenshotCreator.Runtime
{
    static class Placeholder { }
}
