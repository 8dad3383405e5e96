/*
 * Shows a text to the player until they press Use. It ignores Use for the first 10 updates so that
 * a Use already held when the text opened cannot close it at once.
 */
using GameEngine.Input;

namespace FirstPersonShooter.Logic;

public class NodeReader
{
    public bool IsReading { get; set; }
    public string Text { get; set; }
    private int inputTicks;
    
    private const int MAX_INPUT_TICKS = 10;
    
    public NodeReader()
    {
        Text = string.Empty;
        IsReading = false;
        this.inputTicks = 0;
    }

    public void Update(InputState inputState)
    {
        if (!IsReading) return;

        if (inputTicks < MAX_INPUT_TICKS) inputTicks++;

        // Needs at least 10 updates since ReadText; each ReadText call restarts that wait.
        if (inputTicks >= MAX_INPUT_TICKS && inputState.Use)
        {
            IsReading = false;
        }
    }

    public void ReadText(string text)
    {
        this.Text = text;
        inputTicks = 0;
        IsReading = true;
    }
}
