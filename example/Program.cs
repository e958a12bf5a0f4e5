// The host: sets up the "Game" scene as Unity would load it, and plays it from typed input.
using System;
using UnityEngine;

public static class Program {
    public static void Main() {
        Load();
        string line;
        // The loop stops at the end of input or once Application.Quit has been called. After each
        // line, GUI.lines holds only what the last frame's repaint drew.
        while(!Application.quit && (line = Console.ReadLine()) != null) {
            Play(line);
            foreach(string shown in GUI.lines)
                Console.WriteLine(shown);
        }
    }

    public static void Load() {
        Application.levels["Game"] = BuildGame;
        // LoadLevel only records the name. Engine.Frame plays one frame on the empty scene and
        // runs BuildGame at its end, so the new objects get Awake and Start on the frame after.
        Application.LoadLevel("Game");
        Engine.Frame();
    }

    // "[N] word...": N frames holding the keys named, with the mouse axes given; click=TEXT clicks on the first of them.
    public static void Play(string line) {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        int frames;
        // A leading number is the frame count and is dropped from the words; otherwise one frame
        // is played. So "70" plays 70 frames with nothing held, "space" plays one frame holding
        // space, and "2 x=1" plays two frames with Mouse X at 1.
        if(words.Length == 0 || !int.TryParse(words[0], out frames))
            frames = 1;
        else
            words = words[1..];

        // Keys and axes start empty on each line, so a key held over several lines must be named
        // in each. Since the engine keeps the previous frame's keys, "60 space" gives a key-down
        // only on its first frame.
        Input.keys.Clear();
        Input.axes.Clear();
        foreach(string word in words) {
            string[] pair = word.Split('=', 2);
            if(pair.Length == 1)
                Input.keys.Add(word);
            else if(pair[0] == "click")
                GUI.click = pair[1];
            else
                Input.axes[pair[0] == "x" ? "Mouse X" : pair[0] == "y" ? "Mouse Y" : "Mouse ScrollWheel"] = float.Parse(pair[1]);
        }

        for(int i = 0; i < frames && !Application.quit; i ++)
            Engine.Frame();
    }

    private static void BuildGame() {
        // These names must be set before Block looks up the hurt layer by name. Otherwise
        // NameToLayer finds nothing and gives -1.
        LayerMask.names[8] = LayerNames.HURT_LAYER;
        LayerMask.names[9] = LayerNames.PICKUP_LAYER;

        GameObject brakes = Pickup("Brakes Powerup", new Color(0, 1, 0, 1)), shield = Pickup("Shield Powerup", new Color(0, 0, 1, 1));
        brakes.AddComponent<BrakesPowerup>();
        shield.AddComponent<ShieldPowerup>();

        GameObject reticle = new GameObject("Reticle");
        GameObject flashPlane = new GameObject("Flash Plane");
        flashPlane.AddComponent<Renderer>().material = new Material { color = new Color(1, 1, 1, 0) };
        flashPlane.AddComponent<FlashPlane>().flashColors = new Color[] { new Color(1, 0, 0, 0), new Color(0, 1, 0, 0),
                                                                        new Color(0, 0, 1, 0), new Color(1, 1, 1, 0) };

        GameObject player = new GameObject("Player");
        player.AddComponent<Collider>();
        GameController game = player.AddComponent<GameController>();
        game.speedControl = SpeedControl.PickupsAccelerate;
        game.reticle = reticle;
        game.tailPiecePrefab = Block("Tail Piece");
        game.fieldPiecePrefab = Block("Field Piece");
        game.applePrefab = Pickup("Apple", new Color(1, 0, 0, 1));
        game.powerupPrefabs = new GameObject[] { brakes, shield };
        game.blockDestroyedEventPrefab = Prefab("Block Destroyed Event", 0, new Color(0.5f, 0.5f, 0.5f, 1));
        game.tailDestroyedEventPrefab = Prefab("Tail Destroyed Event", 0, new Color(1, 0.5f, 0, 1));
        game.shieldEventPrefab = Prefab("Shield Event", 0, new Color(0, 0, 1, 0.5f));
        game.firstTailMat = new Material { color = new Color(1, 1, 0, 1) };
        game.lastTailMat = new Material { color = new Color(1, 0, 1, 1) };
        game.brakesTailMat = new Material { color = new Color(0, 1, 0, 1) };
        // It is added disabled, so the engine neither starts it nor sends it updates until
        // something enables it.
        player.AddComponent<MouseOrbit>().enabled = false;
    }

    // Kept out of play until Instantiate copies it.
    private static GameObject Prefab(string name, int layer, Color color) {
        GameObject prefab = new GameObject(name);
        prefab.active = false;
        prefab.layer = layer;
        prefab.AddComponent<Renderer>().material = new Material { color = color };
        return prefab;
    }

    private static GameObject Block(string name) {
        GameObject block = Prefab(name, LayerMask.NameToLayer(LayerNames.HURT_LAYER), new Color(1, 1, 1, 1));
        block.AddComponent<Collider>();
        return block;
    }

    private static GameObject Pickup(string name, Color color) {
        GameObject pickup = Prefab(name, LayerNames.PICKUP_LAYER_NUM, color);
        // As a trigger, touching the player's plain collider fires OnTriggerEnter on both. Two
        // plain colliders never fire it.
        pickup.AddComponent<Collider>().isTrigger = true;
        pickup.AddComponent<Pickup>();
        return pickup;
    }
}
