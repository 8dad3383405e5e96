/*
 * Contract for game screens: draw, update from input, activate and deactivate.
 */
using GameEngine.Input;

namespace FirstPersonShooter.Screen
{
	public interface IScreen
	{
		void Draw();
		void Update(InputState inputState);
		void Activate();
		void Deactivate();
	}
}
