/*
 * Turns one text command into simulated player input or an inspection of the running game. Each
 * input command sets keys or touches through Input and then advances the game with Host.Frame or
 * Host.Run, so a command returns only after the game has reacted. The stick and the drag use
 * separate touch ids (1 and 2), so the stick can stay held while a drag runs. The only state kept
 * between commands is whether the stick touch is down. Show walks the live UI and tanks and prints
 * each one to the console.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's hands and eyes: each command runs the frames it takes and prints what it saw.
/// </summary>
public static class Commands
{
    /// <summary>
    /// A stick command puts touch 1 at stickCenter plus (x, y) times stickRadius, so "stick 0.5 -1"
    /// puts it at (210, 60).
    /// </summary>
    static readonly Vector2 stickCenter = new Vector2(160, 160);
    const float stickRadius = 100;
    /// <summary>
    /// Records that touch 1 is down, so a later stick command moves the existing touch instead of
    /// starting a new one at the centre.
    /// </summary>
    static bool stickHeld;

    public static void Run(string line)
    {
        // Runs of spaces count as one separator, so extra spaces do nothing, and a blank line
        // returns without running a frame.
        string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return;
        switch (w[0])
        {
            // Host.Run turns seconds into whole frames of Time.fixedDeltaTime, so at a 0.02 step
            // "wait 1" runs 50 frames.
            case "wait": Host.Run(Number(w[1])); break;
            case "click": Click(w[1]); break;
            // The key name is matched to a KeyCode without regard to case, so "space" and "Space"
            // both work.
            case "key": Key((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true)); break;
            case "stick": Stick(Number(w[1]), Number(w[2])); break;
            case "drag": Drag(Number(w[1]), Number(w[2])); break;
            case "show": Show(); break;
            default: Console.WriteLine("commands: wait S | click NAME | key NAME | stick X Y | drag DX DY | show"); break;
        }
    }

    /// <summary>
    /// The invariant culture makes "0.5" parse with a decimal point whatever the machine's locale.
    /// </summary>
    static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    public static void Click(string name)
    {
        // Only the first button with that GameObject name is pressed, because the return ends the
        // search.
        foreach (Button b in UnityEngine.Object.FindObjectsOfType<Button>())
        {
            if (b.gameObject.name != name) continue;
            // A scene requested during the click is built only at the end of the frame, so a
            // changed count means one more frame must run before the new scene's scripts have
            // started.
            int loads = Host.sceneLoads;
            try
            {
                // A button that is not interactable is reported and not invoked, and an exception
                // from a listener is printed so that the command still runs its frames.
                if (b.interactable) b.onClick.Invoke();
                else Host.Print(name + " is not interactable");
            }
            catch (Exception e)
            {
                Host.Print("Exception in " + name + ": " + e);
            }
            Host.Frame();
            if (loads != Host.sceneLoads) Host.Frame(); // the new scene's first frame
            return;
        }
        Host.Print("no button " + name);
    }

    public static void Key(KeyCode key)
    {
        Input.PressKey(key);
        Host.Frame();
        Host.Frame();
    }

    public static void Stick(float x, float y)
    {
        // "stick 0 0" lets go of touch 1 and clears the held flag, so the next non-zero stick
        // starts again from the centre.
        if (x == 0 && y == 0)
        {
            Input.ReleaseTouch(1);
            stickHeld = false;
        }
        else
        {
            // A new press starts at the centre and a frame passes before it moves, so a joystick
            // sees the touch begin at its centre and then move away from it.
            if (!stickHeld) Input.SetTouch(1, stickCenter);
            Host.Frame();
            Input.SetTouch(1, stickCenter + new Vector2(x, y) * stickRadius);
            stickHeld = true;
        }
        Host.Frame();
    }

    public static void Drag(float dx, float dy)
    {
        // The touch moves in 11 even steps from the screen centre to the centre plus (dx, dy), one
        // frame per step, then is released. For example, "drag 100 0" on an 800x600 screen goes
        // from (400, 300) to (500, 300) in steps of 10 and takes 12 frames in all.
        Vector2 start = new Vector2(Screen.width / 2, Screen.height / 2);
        for (int i = 0; i <= 10; i++)
        {
            Input.SetTouch(2, start + new Vector2(dx, dy) * (i / 10f));
            Host.Frame();
        }
        Input.ReleaseTouch(2);
        Host.Frame();
    }

    public static void Show()
    {
        Console.WriteLine("scene " + Application.loadedLevelName);
        foreach (Text t in UnityEngine.Object.FindObjectsOfType<Text>())
            Console.WriteLine("  text " + t.gameObject.name + ": " + t.text);
        foreach (Button b in UnityEngine.Object.FindObjectsOfType<Button>())
            Console.WriteLine("  button " + b.gameObject.name + (b.interactable ? "" : " (not interactable)"));
        // Only Filled images are listed as bars, with fillAmount to two decimals.
        foreach (Image i in UnityEngine.Object.FindObjectsOfType<Image>())
            if (i.type == Image.Type.Filled) Console.WriteLine("  bar " + i.gameObject.name + ": " + i.fillAmount.ToString("0.00", CultureInfo.InvariantCulture));
        foreach (Tank t in UnityEngine.Object.FindObjectsOfType<Tank>())
            Console.WriteLine("  tank" + (t.GetComponent<PlayerTank>() != null ? " (player)" : "") + " at " + t.transform.position
                + " health " + t.health + "/" + t.maxHealth + (t.Destroyed ? " destroyed" : ""));
    }
}
