// The start: builds the game scene in code (as the loading screen would have loaded it) and runs the engine's loop.
public static class Program
{
    public static void Main(string[] args)
    {
        Scene.Build();
        UnityEngine.Engine.Run();
    }
}
