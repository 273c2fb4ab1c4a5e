using UnityEngine;

/// <summary>
/// Builds a fresh scene through the example, and runs frames.
/// </summary>
static class Play
{
    public static Scene Level(params string[] rows)
    {
        Engine.Reset();
        return new Scene(rows);
    }

    public static void Run(float seconds)
    {
        for (int frame = 0; frame < Mathf.RoundToInt(seconds / Scene.FRAME); frame++)
            Engine.Frame(Scene.FRAME);
    }
}
