/*
 * Contract for on-screen controls that draw themselves and update from the current input state.
 */
using GameEngine.Input;

namespace FirstPersonShooter.Controls
{
	public interface IControl
	{
		void Draw();
		void Update(InputState inputState);
	}
}
