/*
 * Names the two mouse modes, Gaming and UI; no logic is attached.
 */
namespace GameEngine.Input
{
    public enum MouseMode
    {
        Gaming,
        UI
    }
}
