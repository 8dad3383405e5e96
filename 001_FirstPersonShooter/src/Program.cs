/*
 * Creates the game at 1280 by 720 and runs it.
 */
namespace FirstPersonShooter
{
    class Program
    {
        static void Main(string[] args)
        {
            var game = new MyGame(1280, 720);
            game.Run();
        }
    }
}
