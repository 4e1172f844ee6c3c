// The start: builds the first scene as Unity does and runs the player loop until the game quits.
using UnityEngine;

static class Program
{
    public static void Main()
    {
        Scenes.BuildFirstScene(true);
        while (!PlayerLoopRunner.IsQuitting) PlayerLoopRunner.Step();
    }
}
