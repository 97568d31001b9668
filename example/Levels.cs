using System;
using UnityEngine;

/// <summary>
/// The Lobby, Room and Game levels laid out in code as their scene files would hold them; the art is blank
/// placeholders. Buttons stand 5 units in front of the camera, apart from each other.
/// </summary>
public static class Levels
{
    static bool _debug;

    /// <summary>Resets the engine, registers the levels and opens the Lobby until its room list has arrived.</summary>
    public static void Start(bool debug)
    {
        Engine.Reset();
        // Set before LoadLevel, since Lobby reads it when the level is built.
        _debug = debug;
        Engine.levels["Lobby"] = Lobby;
        Engine.levels["Room"] = Room;
        Engine.levels["Game"] = Game;
        Application.LoadLevel("Lobby");
        Engine.Step(3);
    }

    static void Lobby()
    {
        var masterServer = new GameObject("MasterServer");
        // The NetworkView goes on first: AddComponent sends Awake at once, so an Awake that looks
        // up networkView finds it only if the view is already there.
        masterServer.AddComponent<NetworkView>();
        masterServer.AddComponent<UnityMasterServer>().debug = _debug;
        Common();
        var gui = new GameObject("LobbyGUI").AddComponent<LobbyGUI>();
        gui.createRoomButton = Button("CreateRoomButton", -2, 1, "Create Room");
        gui.refreshRoomsButton = Button("RefreshRoomButton", -2, 0, "Refresh");
        gui.helpButton = Button("HelpButton", -2, -1, "Help");
        gui.upArrowButton = Button("TopArrowButton", 2, 1.5f, "Up");
        gui.downArrowButton = Button("BottomArrowButton", 2, -1.5f, "Down");
        gui.roomButton1 = Button("RoomButton1", 0, 1.2f, "");
        gui.roomButton2 = Button("RoomButton2", 0, 0.4f, "");
        gui.roomButton3 = Button("RoomButton3", 0, -0.4f, "");
        gui.roomButton4 = Button("RoomButton4", 0, -1.2f, "");
        gui.noRoomsText = Text("NoRoomsText", "No rooms found.").gameObject;
    }

    static void Room()
    {
        Common();
        var gui = new GameObject("RoomGUI").AddComponent<RoomGUI>();
        gui.medusaSlot = Button("MedusaSlot", 0, 1.5f, "Open");
        gui.soldier1Slot = Button("Soldier1Slot", -2.25f, 0, "Open");
        gui.soldier2Slot = Button("Soldier2Slot", -0.75f, 0, "Open");
        gui.soldier3Slot = Button("Soldier3Slot", 0.75f, 0, "Open");
        gui.soldier4Slot = Button("Soldier4Slot", 2.25f, 0, "Open");
        gui.lobbyButton = Button("LobbyButton", 0, -1.5f, "Lobby");
        gui.waitingForGame = Text("WaitingForGame", "Waiting for next round...").gameObject;
        gui.nextRoundText = Text("NextRoundText", "");
        gui.roomNameText = Text("RoomNameText", "");
    }

    /// <summary>Slot 0, the Medusa, stands in the middle; each soldier 3 units away, facing her.</summary>
    static void Game()
    {
        var game = new GameObject("GameController");
        // As in Lobby, the view comes before the component whose Awake may look for it.
        game.AddComponent<NetworkView>();
        GameController controller = game.AddComponent<GameController>();
        Common();
        controller.shieldMirrorMaterial = new Material("ShieldMirror");
        controller.controllerPrefab = Rig();
        controller.spawnPoints = new SpawnPoint[5];
        controller.playerPrefabs = new GameObject[5];
        // One ghost prefab is shared by all four soldiers.
        GameObject ghost = Ghost();
        for (int slot = 0; slot < 5; slot++)
        {
            var spawnPoint = new GameObject("SpawnPoint" + slot);
            // Slot 1 gets yaw 0, so it stands at (0, 0, 3) facing 180. Slot 2 stands at (3, 0, 0)
            // facing 270, slot 3 at (0, 0, -3) and slot 4 at (-3, 0, 0), each facing the origin.
            float yaw = (slot - 1) * 90;
            // Slot 0 keeps the origin and no turn.
            if (slot > 0)
            {
                spawnPoint.transform.position = Quaternion.Euler(0, yaw, 0) * new Vector3(0, 0, 3);
                spawnPoint.transform.rotation = Quaternion.Euler(0, yaw + 180, 0);
            }
            controller.spawnPoints[slot] = spawnPoint.AddComponent<SpawnPoint>();
            controller.playerPrefabs[slot] = slot == 0 ? Medusa() : Soldier(slot, ghost);
        }
        // Bodies for players already in the room when the level loads. The own player and players
        // without a slot (-1) are skipped. Later arrivals come through SpawnPeer from
        // Program.Peer.
        foreach (PlayerData player in UnityMasterServer.Instance.players)
        {
            if (player.networkPlayer != int.Parse(Network.player.ToString()) && player.slot > -1) SpawnPeer(player);
        }
    }

    /// <summary>Another player's body, as their Network.Instantiate arrives here.</summary>
    public static void SpawnPeer(PlayerData player)
    {
        // player.slot must be 0 to 4, the length of both arrays filled in Game.
        Transform spawnPoint = GameController.Instance.spawnPoints[player.slot].transform;
        var body = (GameObject)UnityEngine.Object.Instantiate(GameController.Instance.playerPrefabs[player.slot], spawnPoint.position, spawnPoint.rotation);
        ((NetworkView)body.GetComponent(typeof(NetworkView))).owner = new NetworkPlayer(player.networkPlayer);
    }

    static void Common()
    {
        // Each level builds its own camera and Hud.
        new GameObject("Main Camera").AddComponent<Camera>();
        new GameObject("Hud").AddComponent<Hud>().ImageCrosshair = new Texture2D(32, 32) { name = "Crosshair" };
    }

    static GameObject Button(string name, float x, float y, string label)
    {
        var button = new GameObject(name);
        // z = 5 puts every button 5 units in front of a camera at the origin.
        button.transform.position = new Vector3(x, y, 5);
        // The box is 1.2 wide and 0.6 high. The y steps of 0.8 and 1 and the x steps of 1.5 used
        // above therefore keep the boxes from overlapping.
        button.AddComponent<BoxCollider>().size = new Vector3(1.2f, 0.6f, 0.1f);
        // Program.Screen finds this child by name to tell whether the button is lit.
        Child(button, "Highlight");
        Materials(Child(button, "Marble"), "EmissiveMarble");
        // Screen prints a text under its root's name, so this label shows as the button's.
        TextMesh text = Child(button, "Label").AddComponent<TextMesh>();
        text.text = label;
        button.AddComponent<TextButton>().label = text;
        return button;
    }

    static TextMesh Text(string name, string text)
    {
        TextMesh textMesh = new GameObject(name).AddComponent<TextMesh>();
        textMesh.text = text;
        return textMesh;
    }

    /// <summary>The headset rig: OVRPlayerController with OVRCameraController/CameraRight and ForwardDirection.</summary>
    static GameObject Rig()
    {
        var rig = new GameObject("OVRPlayerController");
        GameObject camera = Child(rig, "OVRCameraController");
        Child(camera, "CameraRight");
        Child(rig, "ForwardDirection");
        camera.AddComponent<OVRCameraController>();
        rig.AddComponent<OVRPlayerController>();
        rig.AddComponent<OVRCrosshair>();
        return Engine.Prefab(rig);
    }

    static GameObject Medusa()
    {
        var medusa = new GameObject("Medusa");
        medusa.AddComponent<NetworkView>();
        medusa.AddComponent<PlayerController>();
        return Engine.Prefab(medusa);
    }

    /// <summary>
    /// Child splits these on '/' into nested objects. Ghost and Soldier build the same bone path.
    /// </summary>
    const string SPINE = "SoldierRigged:Hips/SoldierRigged:SpineLower/SoldierRigged:SpineUpper";
    const string NECK = "SoldierRigged:NeckBase/SoldierRigged:Neck";

    static GameObject Ghost()
    {
        var ghost = new GameObject("Ghost");
        Child(Child(ghost, SPINE), NECK);
        Clips(ghost.AddComponent<Animation>());
        return Engine.Prefab(ghost);
    }

    static GameObject Soldier(int slot, GameObject ghost)
    {
        var root = new GameObject("Soldier" + slot);
        GameObject body = Child(root, "Body");
        GameObject soldier = Child(body, "Soldier");
        GameObject spine = Child(soldier, SPINE);
        Child(spine, NECK);
        Child(spine, "SoldierRigged:Clavicle_L/SoldierRigged:Shoulder_L/SoldierRigged:Elbow_L");
        foreach (string part in new[] { "Head", "ShadowHead", "Body" })
        {
            GameObject mesh = Child(soldier, "SoldierRigged:" + part);
            // ShadowHead gets the head and helmet materials. Head and Body get SoldierHead and
            // SoldierBody.
            Materials(mesh, part == "ShadowHead" ? new[] { "SoldierHead", "SoldierHelmet" } : new[] { "Soldier" + part });
            mesh.AddComponent<CrossFade>();
        }
        Clips(soldier.AddComponent<Animation>());
        Child(body, "GazeTarget");
        Materials(Child(body, "ShieldMirror"), "Shield");
        GameObject stoneEffect = Child(body, "StoneEffect");
        Materials(stoneEffect, "StoneEffect");
        // The same texture object goes to the StoneEffect and to the controller.
        var stone = new Texture2D(256, 256) { name = "Stone" };
        stoneEffect.AddComponent<StoneEffect>().stoneTexture = stone;
        root.AddComponent<NetworkView>();
        SoldierController controller = root.AddComponent<SoldierController>();
        controller.slot = slot;
        controller.ghostPrefab = ghost;
        controller.invisibleShadowCaster = new Material("InvisibleShadowCaster");
        controller.stoneTexture = stone;
        controller.footStepSounds = new[] { new AudioClip("Footstep1"), new AudioClip("Footstep2") };
        controller.stoneEffectSound = new AudioClip("StoneEffect");
        controller.arrowDeathSound = new AudioClip("ArrowDeath");
        controller.soundController = root.AddComponent<AudioSource>();
        return Engine.Prefab(root);
    }

    /// <summary>The soldier's clips: the moves loop, the attack, the poses and the death play once.</summary>
    static void Clips(Animation animation)
    {
        foreach (string clip in new[] { "Idle", "Walking", "WalkingBackwards", "Running", "RunningBackwards", "StrafingLeft", "StrafingRight" })
        {
            // Infinite length: IsPlaying stays true until another clip plays or Stop is called.
            animation.AddClip(clip, float.PositiveInfinity);
        }
        foreach (string clip in new[] { "Attacking", "Petrified1", "Petrified2", "Death" })
        {
            // Played once, lasting one second.
            animation.AddClip(clip, 1);
        }
    }

    /// <summary>Makes the children along path under parent and gives the last.</summary>
    static GameObject Child(GameObject parent, string path)
    {
        // Each part makes a new object even if a sibling of that name exists. "A/B" puts A under
        // parent and B under A, and returns B.
        foreach (string name in path.Split('/'))
        {
            var child = new GameObject(name);
            child.transform.parent = parent.transform;
            parent = child;
        }
        return parent;
    }

    static void Materials(GameObject target, params string[] materials)
    {
        // One new material per name, in the given order.
        target.AddComponent<Renderer>().materials = Array.ConvertAll(materials, name => new Material(name));
    }
}
