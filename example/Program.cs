// Runs the example: builds the scene, then reads commands from standard input, one a line, and
// after each prints one line of what a player would see. An optional first argument seeds Random.
//   click X Y   press Fire1 at screen point X Y, hold it one frame, release (aim, then dash)
//   press X Y   hold Fire1 at screen point X Y for one frame (aim)
//   release     release Fire1 for one frame
//   wait S      run S seconds of frames
//   kill        one enemy of the current area dies, as the enemy would report it
//   hit X Y     an enemy at world point X Y hits the player for 1
//   credits     pause and show the credits, as the pause menu would
//   close       the credits' close button
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        if (args.Length > 0)
        {
            UnityEngine.Random.InitState(int.Parse(args[0]));
        }
        Scene scene = Scene.build();
        Console.WriteLine(scene.status());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            float at(int i) => float.Parse(w[i], CultureInfo.InvariantCulture);
            switch (w.Length == 0 ? "" : w[0])
            {
                case "click": scene.click(at(1), at(2)); break;
                case "press": scene.press(at(1), at(2)); break;
                case "release": scene.release(); break;
                case "wait": scene.wait(at(1)); break;
                case "kill": (AreaController.currArea != null ? AreaController.currArea : scene.startArea).enemyDead(); break;
                case "hit": PlayerController.instance.hit(1, new Vector2(at(1), at(2)), new Vector2(at(1), at(2))); break;
                case "credits":
                    GameController.instance.pause = true;
                    Time.timeScale = 0;
                    scene.creditsCanvas.SetActive(true);
                    break;
                case "close": scene.creditsCanvas.GetComponent<CreditCanvasController>().closeCreditsCanvas(); break;
                default: Console.WriteLine("unknown: " + line); continue;
            }
            Console.WriteLine(scene.status());
        }
    }
}
