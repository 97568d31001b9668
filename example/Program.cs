using System;
using System.Text;
using UnityEngine;

/// <summary>
/// The host's part: opens the Lobby, then reads one command a line and turns it into headset, mouse and
/// keyboard input, time, and the other players' doings.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        // Debug is on only when the first argument is exactly "debug".
        Levels.Start(args.Length > 0 && args[0] == "debug");
        string line;
        // Stops at end of input or at a line reading quit, spaces around it allowed.
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            Console.Write(Run(line));
        }
    }

    /// <summary>Runs one command and gives what it prints.</summary>
    public static string Run(string line)
    {
        // Runs of spaces count as one. A blank line gives no words and prints nothing.
        string[] word = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        switch (word.Length == 0 ? "" : word[0])
        {
            case "": return "";
            case "look": if (!Look(word.Length > 1 ? word[1] : null)) return "nothing shown is named " + word[1] + "\n"; break;
            case "click": Engine.mouseDown = true; break;
            case "enter": Engine.keys.Add(KeyCode.Return); break;
            case "key":
                // For example "key W+LeftShift 10" presses both keys and steps 10 frames. Key
                // names must match KeyCode names exactly, or Enum.Parse throws.
                foreach (string key in word[1].Split('+')) Engine.keys.Add((KeyCode)Enum.Parse(typeof(KeyCode), key));
                Engine.Step(word.Length > 2 ? int.Parse(word[2]) : 1);
                return "";
            case "mouse": Engine.mouseX = float.Parse(word[1]); break;
            case "gui": Engine.guiClick = new Vector2(float.Parse(word[1]), float.Parse(word[2])); break;
            // Seconds become frames: with a deltaTime of 0.02, "wait 0.5" steps 25 frames.
            case "wait": Engine.Step((int)Math.Round(float.Parse(word[1]) / Time.deltaTime)); return "";
            case "room": MasterServer.hosts.Add(new HostData { gameName = word[1], connectedPlayers = int.Parse(word[2]) }); return "";
            case "peer": Peer(word[1], int.Parse(word[2])); break;
            case "screen": return Screen();
            default: return "unknown command: " + word[0] + "\n";
        }
        // Every command that reaches here advances exactly one frame.
        Engine.Step();
        return "";
    }

    /// <summary>Turns the headset so that the gaze meets that object; without one, away from everything. False when no such object is shown.</summary>
    static bool Look(string name)
    {
        Transform head = Camera.main.transform;
        if (name == null)
        {
            // Yaw 180 faces -z, away from the buttons at z = 5.
            head.rotation = Quaternion.Euler(0, 180, 0);
            return true;
        }
        GameObject target = GameObject.Find(name);
        if (target == null) return false;
        Vector3 d = target.transform.position - head.position;
        // Pitch is negated because a positive x angle tilts the view down. A target at (0, 1, 5)
        // seen from the origin gives a pitch of about -11.3 and a yaw of 0.
        double pitch = -Math.Atan2(d.y, Math.Sqrt(d.x * d.x + d.z * d.z)), yaw = Math.Atan2(d.x, d.z);
        head.rotation = Quaternion.Euler((float)(pitch * 180 / Math.PI), (float)(yaw * 180 / Math.PI), 0);
        return true;
    }

    /// <summary>Another player joins this room and takes a slot, as their buffered RPCs would arrive.</summary>
    static void Peer(string name, int slot)
    {
        UnityMasterServer master = UnityMasterServer.Instance;
        // One more than the own number and every known player's, so the newcomer's number is
        // unused. With own 0 and players 0 and 1, the newcomer gets 2.
        int number = int.Parse(Network.player.ToString()) + 1;
        foreach (PlayerData player in master.players) number = Math.Max(number, player.networkPlayer + 1);
        Engine.Receive(master.networkView, "AddPlayer", name, new NetworkPlayer(number));
        // A negative slot joins the room without taking a place.
        if (slot < 0) return;
        Engine.Receive(master.networkView, "TakeSlot", slot, new NetworkPlayer(number));
        // Game spawns bodies only for players present at load, so a newcomer during the round is
        // spawned here.
        if (Engine.level == "Game") Levels.SpawnPeer(master.GetPlayerDataByNetworkPlayer(new NetworkPlayer(number)));
    }

    /// <summary>What a user sees, then the sounds and the RPCs sent since the last time.</summary>
    static string Screen()
    {
        var screen = new StringBuilder("level " + Engine.level + "\n");
        foreach (TextMesh text in UnityEngine.Object.FindObjectsOfType(typeof(TextMesh)))
        {
            screen.Append("text " + text.transform.root.name + ": " + text.text + "\n");
        }
        foreach (Button button in UnityEngine.Object.FindObjectsOfType(typeof(Button)))
        {
            // Throws for a button without a Highlight child.
            if (button.transform.Find("Highlight").gameObject.activeSelf) screen.Append("lit " + button.name + "\n");
        }
        foreach (string drawn in Engine.drawn) screen.Append("gui " + drawn + "\n");
        screen.Append("cursor " + (UnityEngine.Screen.showCursor ? "shown" : "hidden") + (UnityEngine.Screen.lockCursor ? ", locked\n" : "\n"));
        UnityMasterServer master = UnityMasterServer.Instance;
        foreach (PlayerData player in master.players)
        {
            screen.Append("player " + player.name + " (" + player.networkPlayer + ") slot " + player.slot);
            if (player.model)
            {
                var animation = (Animation)player.model.GetComponentInChildren(typeof(Animation));
                // A stopped animation leaves playing null, and IsPlaying reports false for null.
                bool playing = animation != null && animation.IsPlaying(animation.playing);
                screen.Append(" at " + player.model.transform.position + " facing " + Math.Round(player.model.transform.rotation.eulerAngles.y) + (playing ? " playing " + animation.playing : ""));
            }
            screen.Append(player.isDead ? " dead\n" : "\n");
        }
        foreach (string sound in Engine.sounds) screen.Append("sound " + sound + "\n");
        foreach (string sent in Engine.sent) screen.Append("sent " + sent + "\n");
        // Cleared after printing, so each screen lists only what is new since the last one.
        Engine.sounds.Clear();
        Engine.sent.Clear();
        return screen.ToString();
    }
}
