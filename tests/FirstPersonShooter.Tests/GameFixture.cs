using System.Collections.Concurrent;
using System.Reflection;
using FirstPersonShooter;
using FirstPersonShooter.Screen;
using GameEngine.Input;
using Xunit;

namespace FirstPersonShooter.Tests;

/// <summary>
/// The real program, started as Program.Main starts it (window, devices, Content), on a thread of
/// its own. Test steps run on that thread between its updates, where the GL context is current; the
/// game's own update runs only when a step asks for it.
/// </summary>
public sealed class GameFixture : IDisposable
{
    private readonly Thread thread;
    private readonly ManualResetEventSlim ready = new();
    private Exception? startError;

    public TestGame Game { get; private set; } = null!;
    public StringWriter ConsoleOutput { get; } = new();

    public GameFixture()
    {
        Console.SetOut(ConsoleOutput);
        thread = new Thread(() =>
        {
            try
            {
                Game = new TestGame(ready);
                Game.Run();
            }
            catch (Exception error)
            {
                startError = error;
                ready.Set();
            }
        });
        thread.Start();
        ready.Wait(TimeSpan.FromSeconds(60));
        if (startError != null) { throw new InvalidOperationException("The game did not start", startError); }
    }

    /// <summary>Runs a step on the game's thread and hands back its result or its exception.</summary>
    public T Do<T>(Func<TestGame, T> step)
    {
        var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        Game.Steps.Enqueue(() =>
        {
            try { done.SetResult(step(Game)); }
            catch (Exception error) { done.SetException(error); }
        });
        if (!done.Task.Wait(TimeSpan.FromSeconds(60))) { throw new TimeoutException("The game did not run the step"); }
        return done.Task.Result;
    }

    public void Do(Action<TestGame> step) => Do(game => { step(game); return true; });

    /// <summary>Reads once an update until the reading is as expected (input sent from outside
    /// reaches the window a few updates later), and hands back that reading.</summary>
    public T Until<T>(Func<TestGame, T> read, Func<T, bool> expected)
    {
        T reading = Do(read);
        for (int i = 0; i < 60 && !expected(reading); i++) { reading = Do(read); }
        return reading;
    }

    public void Dispose()
    {
        if (Game != null && thread.IsAlive)
        {
            Game.Steps.Enqueue(() => Game.RequestToQuit = true);
            thread.Join(TimeSpan.FromSeconds(30));
        }
    }
}

public sealed class TestGame : MyGame
{
    private readonly ManualResetEventSlim ready;

    public ConcurrentQueue<Action> Steps { get; } = new();

    public TestGame(ManualResetEventSlim ready) : base(1280, 720)
    {
        this.ready = ready;
    }

    public bool Initialised { get; private set; }

    public override bool Init()
    {
        Initialised = base.Init();
        ready.Set();
        return Initialised;
    }

    /// <summary>Runs the steps queued before this update began; a step queued meanwhile waits for
    /// the next update.</summary>
    public override void Update()
    {
        for (int count = Steps.Count; count > 0 && Steps.TryDequeue(out Action? step); count--) { step(); }
    }

    /// <summary>One of the program's own updates, with the input read from the devices.</summary>
    public void Tick(int times = 1)
    {
        for (int i = 0; i < times; i++) { base.Update(); }
    }

    public IScreen ActiveScreen => (IScreen)typeof(MyGame).GetField("activeScreen", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(this)!;

    /// <summary>Updates the active screen with the given input, once the shared cooldown has passed.</summary>
    public void Press(InputState input, int ticks = 1)
    {
        Tick(10);
        for (int i = 0; i < ticks; i++) { ActiveScreen.Update(input); }
    }
}

[CollectionDefinition("game")]
public class GameCollection : ICollectionFixture<GameFixture>
{
}
