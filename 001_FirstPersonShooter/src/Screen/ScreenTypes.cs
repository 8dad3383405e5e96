/*
 * Names each screen the game can show, from main menu to game win.
 */
using GameEngine.Input;

namespace FirstPersonShooter.Screen
{
	public enum ScreenTypes
	{
		MainMenu,
		Game,
		Pause,
		GameOver,
		GameWin,
		GameStart,
	}
}
