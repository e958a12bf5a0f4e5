/*
 * Runs one round of a trail-flying game: this object flies forward every physics step, steered by
 * accumulated mouse motion and A/D roll, and lays tail chunks that become obstacles. Awake builds
 * the block grid and the first apple, and in PlayerControlled mode starts the round at once;
 * otherwise the Begin button or Space starts it. While the round is on, FixedUpdate scores,
 * steers, lays tail and raycasts ahead in that order, and Update runs the clock. Trigger contacts
 * collect apples and powerups; EndRound applies a multiplier, reveals stored effects and saves the
 * high score.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// PlayerControlled holds speed at its set value; PickupsAccelerate starts at startingSpeed and
/// raises the target speed by pickupSpeedIncrease per apple.
/// </summary>
public enum SpeedControl { PlayerControlled, PickupsAccelerate }
public enum Conclusion { Success, Crashed, TimeUp, GiveUp }
public class PlayerPrefsData : MonoBehaviour { public static string highScore = "HighScore"; }

public class GameController : MonoBehaviour {
    public SpeedControl speedControl;
    public float speed;
    public float gameLength = 60f;
    public float damping = 0.01f;
    public float playerAcceleration = 0.01f;

    public GameObject reticle, tailPiecePrefab, fieldPiecePrefab, applePrefab;
    public GameObject blockDestroyedEventPrefab, tailDestroyedEventPrefab, shieldEventPrefab;
    public GameObject[] powerupPrefabs;
    public Material firstTailMat, lastTailMat, brakesTailMat;

    public float startingSpeed = 0.15f;
    public float pickupSpeedIncrease = 0.05f;
    public float pickupAcceleration = 0.005f;

    /// <summary>
    /// Distance between tail chunks, summed from speed once per physics step.
    /// </summary>
    public float distToNextTrailChunk = 1f;
    /// <summary>
    /// Each new apple also spawns a powerup when Random.value exceeds this, so 0.25 gives about a
    /// 75% chance.
    /// </summary>
    public float powerupSpawnThresh = .25f;
    public float brakePowerInc = 1f;
    /// <summary>
    /// Brake supply spent per physics step while S is held; at 0.1, one brakePowerInc of 1 lasts
    /// ten steps.
    /// </summary>
    public float brakeDec = .1f;
    /// <summary>
    /// Speed removed per braking step; speed never drops below zero.
    /// </summary>
    public float brakingPower = .01f;
    /// <summary>
    /// Roll in degrees added per physics step at full lean, reached after rollLerpTime seconds of
    /// holding A or D.
    /// </summary>
    public float rollPower = 2.5f;
    public float rollLerpTime = 1f;

    /// <summary>
    /// -1 keeps every tail chunk; any other value caps the live chunks, destroying the oldest
    /// first.
    /// </summary>
    public int trailSize = 100;
    public int fieldSize = 4;
    public int spacing = 10;
    public int pickupAdd = 25;

    public float scoreTimeDamping = 0.01f;
    public float scorePickupsDamping = 1f;
    public float scoreMouseDamping = 0.01f;
    /// <summary>
    /// End-of-round multipliers per Conclusion; scoreGiveUpMult is zero unless set in the
    /// inspector, so giving up then zeroes the score.
    /// </summary>
    public float scoreSuccessMult = 2f;
    public float scoreCrashedMult = 0.5f;
    public float scoreTimeUpMult = 1f;
    public float scoreGiveUpMult;

    public Vector2 helpBox = new Vector2(700, 186);
    private const int xButtonSize = 30;

    /// <summary>
    /// Shared counts that powerups raise and that shields and braking spend.
    /// </summary>
    public static int nShields;
    public static float nBrake;
    public static GameController me;
    /// <summary>
    /// Parent for apples and for effect objects kept inactive during play; EndRound switches every
    /// child on at once.
    /// </summary>
    [System.NonSerialized] public Transform eventObjectContainer;

    private Conclusion conclusion;
    private RaycastHit hit;
    private Vector3 initPosition;
    /// <summary>
    /// Running sum of mouse axis input since the scene loaded, not a per-frame delta.
    /// </summary>
    private Vector2 mouse, prevMouse;

	private FixedSizeQueue<Transform> trailQueue = new FixedSizeQueue<Transform>();

    private Transform worldCenter;
    private Transform tailContainer;
    private Transform powerupContainer;
    private Transform firstTailChunk;
    private Transform prevTailChunk;
    private Transform envContainer;

    private bool roundOver;
    private bool roundStarted;
    private bool braking;
    private bool displayHelp;
    private float distanceSinceLastChunk;
    private float timeRemaining;
    private float startTime;
    /// <summary>
    /// timeRemaining when the mouse last moved; it begins at gameLength, so the mouse score term
    /// starts out equal to the elapsed time.
    /// </summary>
    private float lastMovementTime;
    private float score;
    private float scoreMultiplier;
    private float worldScalePos;
    /// <summary>
    /// Target that AccelerateToFullSpeed raises speed to.
    /// </summary>
    private float fullSpeed;
    private float speedSizer;
    /// <summary>
    /// Roll start times are zero while the key is up; end times are Infinity when no roll-out is
    /// easing.
    /// </summary>
    private float startRollPos;
    private float startRollNeg;
    private float endRollPos = Mathf.Infinity;
    private float endRollNeg = Mathf.Infinity;
    private int pickupsGot;
    private int highScore;
    private int nTailChunks;
    /// <summary>
    /// Static, so the GUI toggle survives a scene reload.
    /// </summary>
    private static bool resizeWithSpeed = true;

    private bool DestroyTail { get { return trailSize != -1; } }
    private bool RoundOn { get { return roundStarted && !roundOver; } }
    /// <summary>
    /// With the defaults, 4 blocks times 10 units gives 40.
    /// </summary>
    private float FieldScale { get { return fieldSize * spacing; } }
    /// <summary>
    /// Each axis is uniform from 0 to worldScalePos, measured from the world origin.
    /// </summary>
    private Vector3 RandomGridPosition { get { return new Vector3(worldScalePos * Random.value, worldScalePos * Random.value,
                                                                  worldScalePos * Random.value); } }

    private void Awake() {
        me = this;

        // Captured before the player moves; the block grid and the world center are laid out from
        // it.
        initPosition = transform.position;
        tailContainer = new GameObject("Tail Container").transform;
        eventObjectContainer = new GameObject("Event Object Container").transform;
        powerupContainer = new GameObject("Powerup Container").transform;
        // spacing / 2 is integer division: 40 + 5 = 45 with the defaults.
        worldScalePos = FieldScale + spacing / 2;

        // The grid is built across frames, one block per frame, so 64 frames for a fieldSize of 4.
        StartCoroutine(CreateEnvironment());
        CreateApple();

        // Without a cap, Limit stays 0, but CreateTail then never enqueues.
        if(DestroyTail)
            trailQueue.Limit = trailSize;

        if(PlayerPrefs.HasKey(PlayerPrefsData.highScore))
            highScore = PlayerPrefs.GetInt(PlayerPrefsData.highScore);

        // Other modes wait for the Begin button or Space in OnGUI.
        if(speedControl == SpeedControl.PlayerControlled)
            BeginGame();
    }

    private void BeginGame() {
        startTime = Time.time;
        roundStarted = true;
        roundOver = false;
        lastMovementTime = gameLength;
        fullSpeed = speed;

        if(speedControl == SpeedControl.PickupsAccelerate) {
            fullSpeed = startingSpeed;
            // If speed already exceeds startingSpeed, the coroutine skips its loop and snaps speed
            // down to startingSpeed.
            StartCoroutine(AccelerateToFullSpeed());
        }

        Debug.Log("Begin!");
    }

    private void Restart() {
        // Reloading the scene rebuilds every object; static fields such as nShields and nBrake
        // keep their values.
        Application.LoadLevel("Game");
        roundOver = roundStarted = false;
        Debug.Log("Restart");
    }

    private IEnumerator CreateEnvironment() {
        worldCenter = new GameObject("World Center").transform;
        // Middle of the grid: blocks span spacing to fieldSize times spacing on each axis, which
        // with the defaults is 10 to 40, centered at 25.
        worldCenter.position = initPosition + Vector3.one * (FieldScale / 2 + spacing / 2);
        // Requires a MouseOrbit on the same object; it orbits this center once it is enabled.
        GetComponent<MouseOrbit>().target = worldCenter;
        envContainer = new GameObject("Environment Container").transform;

        // Indices start at 1, so the nearest block sits one spacing from initPosition on each
        // axis.
        for(int x = 1; x <= fieldSize; x ++) {
            for(int y = 1; y <= fieldSize; y ++) {
                for(int z = 1; z <= fieldSize; z ++) {
                    Transform surroundingPiece = (Instantiate(fieldPiecePrefab, initPosition + new Vector3(x, y, z) * spacing,
                                                              Quaternion.identity) as GameObject).transform;
                    surroundingPiece.parent = envContainer;
                    yield return null;
                }
            }
        }
    }

    private void OnGUI() {
        GUILayout.Box("Pickups got: " + pickupsGot + "\nSpeed: " + Utils.DecimalChop(speed) + "\nScore: " + Utils.DecimalChop(score));

        if(roundStarted) {
            GUILayout.Box("Shields: " + nShields + "\nBrakes (S): " + Utils.DecimalChop(nBrake));
            GUILayout.Box("Time: " + Utils.DecimalChop(timeRemaining) + "\nTailLen: " + nTailChunks);
        }
        else {
            if(GUILayout.Button("Begin! (space)", GUILayout.Height(30)) || Input.GetKeyDown(KeyCode.Space))
                BeginGame();

            resizeWithSpeed = GUILayout.Toggle(resizeWithSpeed, "Resize with Speed");

            if(!displayHelp) {
                if(GUILayout.Button("Help!", GUILayout.Height(30)))
                    displayHelp = true;
            }
            else {
                GUI.Box(new Rect(Screen.width / 2 - helpBox.x / 2, Screen.height / 2 - helpBox.y / 2, helpBox.x, helpBox.y), string.Empty);
                GUI.Box(new Rect(Screen.width / 2 - helpBox.x / 2, Screen.height / 2 - helpBox.y / 2, helpBox.x, helpBox.y),
                        "\nGrab as many red blocks as you can before the time runs out!" +
                        "\nFor maximum awesomeness, run back into the starting block (yellow) before the time is up to close your loop." +
                        "\n\nPress Space to begin, abort, or restart the game (depending on what's going on)." +
                        "\nHold A or D to roll left or right, respectively." +
                        "\n\nThe green blocks are Brake powerups. If you have at least one, press S to brake." +
                        "\nThe blue blocks are Shield powerups. If you have at least one, you can crash through a white block or tail." +
                        "\n\nIMPORTANT: The \"Resize with Scale\" feature is slow. If the game's running choppily, turn it off!!");

                // The close button is centered on the help box's top-right corner.
                if(GUI.Button(new Rect(Screen.width / 2 + helpBox.x / 2 - xButtonSize / 2, Screen.height / 2 - helpBox.y / 2 - xButtonSize / 2,
                                       xButtonSize, xButtonSize), "X"))
                    displayHelp = false;
            }
        }

        GUILayout.Box("High score: " + highScore);

        // Shown only after a started round has ended; Space here reloads the scene.
        if(roundOver && roundStarted) {
            if(GUILayout.Button("Restart (space)", GUILayout.Height(30)) || Input.GetKeyDown(KeyCode.Space))
                Restart();

            GUILayout.Box(conclusion.ToString());
        }
    }

    private void FixedUpdate() {
        if(RoundOn) {
            // Score is computed from the previous step's state, and collision is checked after the
            // newest tail chunk is laid.
            ComputeScore();
            PlayerControls();
            CreateTail();
            CheckCollision();
        }
    }

    private void Update() {
        if(RoundOn) {
            // Space releases in the first second are ignored, so letting go of the Space that
            // began the round does not count as giving up.
            if(Input.GetKeyUp(KeyCode.Space) && Time.time - startTime > 1)
                EndRound(Conclusion.GiveUp);

            // Counts down from gameLength; a round begun at 20 s shows 60 - 75 + 20 = 5 seconds
            // left at 75 s.
            timeRemaining = gameLength -Time.time + startTime;

            if(timeRemaining < 0) {
                timeRemaining = 0;
                EndRound(Conclusion.TimeUp);
            }
        }

        if(Input.GetKeyDown(KeyCode.Escape))
            Application.Quit();
    }

    private void PlayerControls() {
        // While S is held, the brakes apply each step as long as the supply lasts; running out
        // mid-hold releases them once.
        if(Input.GetKey("s")) {
            if(nBrake > 0)
                ApplyBrakes();
            else if(braking) { // so when you crash, no need to release S again
                braking = false;
                ReleaseBrakes();
            }
        }
        else if(braking)
            ReleaseBrakes();

        // Stays zero unless a roll key is held or a roll-out is still easing.
        float newRoll = 0;

        // The first held step only records the start time; the lean then ramps in, reaching half
        // of rollPower (1.25) after 0.5 s when rollLerpTime is 1.
        if(Input.GetKey("a") && startRollPos == 0)
            startRollPos = Time.time;
        else if(Input.GetKey("a"))
            newRoll = Mathf.Lerp(0, rollPower, (Time.time - startRollPos) / rollLerpTime);
        else if(startRollPos != 0) {
            startRollPos = 0;
            endRollPos = Time.time;
        }

        // The roll-out always eases from full rollPower down to zero over rollLerpTime, however
        // briefly A was held, and it overrides a held-A value; Lerp clamps, so it reaches exactly
        // zero.
        if(endRollPos != Mathf.Infinity) {
            newRoll = Mathf.Lerp(rollPower, 0, (Time.time - endRollPos) / rollLerpTime);

            if(newRoll <= 0) {
                newRoll = 0;
                endRollPos = Mathf.Infinity;
            }
        }

        // D mirrors A with negative roll and runs after it, so a D value wins when both apply.
        if(Input.GetKey("d") && startRollNeg == 0)
            startRollNeg = Time.time;
        else if(Input.GetKey("d"))
            newRoll = Mathf.Lerp(0, -rollPower, (Time.time - startRollNeg) / rollLerpTime);
        else if(startRollNeg != 0) {
            startRollNeg = 0;
            endRollNeg = Time.time;
        }

        if(endRollNeg != Mathf.Infinity) {
            newRoll = Mathf.Lerp(-rollPower, 0, (Time.time - endRollNeg) / rollLerpTime);

            if(newRoll >= 0) {
                newRoll = 0;
                endRollNeg = Mathf.Infinity;
            }
        }

        // Accumulating makes the mouse offset act like a stick: turning continues until the mouse
        // is moved back. An offset of 100 with damping 0.01 yaws 1 degree per step.
        mouse = new Vector2(mouse.x + Input.GetAxis("Mouse X"), mouse.y + Input.GetAxis("Mouse Y"));

        // Speed is distance per physics step, not scaled by time.
        transform.position += transform.forward * speed;
        transform.rotation *= Quaternion.Euler(new Vector3(mouse.y * -damping, mouse.x * damping, newRoll));
        
        // Any change in the accumulated offset counts as movement and restarts the mouse score
        // term.
        if(mouse.x - prevMouse.x != 0f || mouse.y - prevMouse.y != 0f)
            lastMovementTime = timeRemaining;

        prevMouse = mouse;
    }

    private void ApplyBrakes() {
        braking = true;
        // Supply and speed are both floored at zero.
        nBrake -= brakeDec;

        if(nBrake < 0)
            nBrake = 0;

        speed -= brakingPower;

        if(speed < 0)
            speed = 0;
    }

    private void ReleaseBrakes() {
        braking = false;
        // Speed climbs back by pickupAcceleration every 0.1 s toward fullSpeed.
        StartCoroutine(AccelerateToFullSpeed());
    }

    private void CreateTail() {
        // Distance is added after the check, so at speed 0.15 and a spacing of 1 a chunk appears
        // every seventh step.
        if(distanceSinceLastChunk > distToNextTrailChunk) {
            prevTailChunk = (Instantiate(tailPiecePrefab, transform.position, transform.rotation) as GameObject).transform;
            prevTailChunk.transform.parent = tailContainer;

            if(resizeWithSpeed) {
                // Slower flight gives wider chunks: at speed 0.3 against a startingSpeed of 0.15,
                // the chunk is scaled 0.5 across, with its length unchanged.
                speedSizer = startingSpeed / speed;
                prevTailChunk.transform.localScale = new Vector3(speedSizer, speedSizer, 1f);
            }

            distanceSinceLastChunk = 0f;

            // For the very first chunk, this brake material is overwritten just below.
            if(braking)
                prevTailChunk.renderer.material = brakesTailMat;

            // Post-increment makes this true only for the first chunk, which becomes the Success
            // target in CheckCollision.
            if(nTailChunks ++ == 0) {
                prevTailChunk.renderer.material = firstTailMat;
                firstTailChunk = prevTailChunk;
                Debug.Log("made ftc: " + firstTailChunk);
            }

            if(DestroyTail) {
                object destroy = null;
				// Once more than Limit chunks exist, the oldest comes back here and is destroyed.
				trailQueue.Enqueue(prevTailChunk, out destroy);
                if(destroy != null) Destroy(((Transform)destroy).gameObject);
            }
        }

        distanceSinceLastChunk += speed;
    }

    private void CheckCollision() {
        // Only hurt-layer objects within one unit ahead count: hitting the first tail chunk wins,
        // and anything else crashes unless a shield absorbs it.
        if(Physics.Raycast(transform.position, transform.forward, out hit, 1f, LayerNames.HURT_LAYER_MASK)) {
            if(hit.collider.transform == firstTailChunk)
                EndRound(Conclusion.Success);
            else if(nShields <= 0)
                EndRound(Conclusion.Crashed);
            else
                UseShieldOn(hit.transform);
        }
    }

    /// <summary>
    /// With the default weights, 3 apples, 20 s elapsed and 5 s since the mouse last moved give 3 ×
    /// 1 + 20 × 0.01 + 5 × 0.01 = 3.25.
    /// </summary>
    private void ComputeScore() {
        score = pickupsGot * scorePickupsDamping + (gameLength - timeRemaining) * scoreTimeDamping +
                (lastMovementTime - timeRemaining) * scoreMouseDamping;
    }

    private IEnumerator AccelerateToFullSpeed() {
        // The last step may overshoot, so speed is then set to fullSpeed exactly; going from 0.15
        // to 0.20 at 0.005 takes ten steps, about a second.
        while(speed < fullSpeed) {
            speed += pickupAcceleration;
            yield return new WaitForSeconds(0.1f);
        }

        speed = fullSpeed;
    }

    private void CreateApple() {
        // A new apple is made only when one is collected, so one uncollected apple exists at a
        // time; powerups pile up until they are picked up.
        Transform apple = (Instantiate(applePrefab, RandomGridPosition, Quaternion.identity) as GameObject).transform;
        apple.parent = eventObjectContainer;

        if(Random.value > powerupSpawnThresh)
            CreatePowerup();
    }

    private void CollectApple(GameObject pickupCollected) {
        pickupsGot ++;

        Material m = pickupCollected.renderer.material;
        // The apple is faded and deactivated, not destroyed; as a child of eventObjectContainer it
        // reappears at round end, marking where it was taken.
        m.color = new Color(m.color.r, m.color.g, m.color.b, 0.4f);
        
        pickupCollected.active = false;
        // Each apple lengthens the allowed tail, for example from 100 to 125.
        trailQueue.Limit += pickupAdd;
        CreateApple();

        if(speedControl == SpeedControl.PickupsAccelerate) {
            // The target is current speed plus the increment, so braking just before an apple
            // lowers the new target.
            fullSpeed = speed + pickupSpeedIncrease;
            StartCoroutine(AccelerateToFullSpeed());
        }

        FlashPlane.Flash(FlashEvent.GOT_APPLE);

        // The high score counts apples, not score.
        if(pickupsGot > highScore)
            highScore = pickupsGot;
    }

    private void CreatePowerup() {
        // Random.Range with ints excludes the upper bound, so every prefab index can be picked.
        Transform powerup = (Instantiate(powerupPrefabs[Random.Range(0, powerupPrefabs.Length)],
                                         RandomGridPosition, Quaternion.identity) as GameObject).transform;
        powerup.parent = powerupContainer;
    }

    // Tell Powerup script this happened. PowerupType is identifier, the Powerup does its job itself.
    private void CollectPowerup(GameObject collected) {
        FlashPlane.Flash(FlashEvent.GOT_POWERUP);
        // The prefab's Powerup subclass applies its own effect before the object is destroyed.
        collected.GetComponent<Powerup>().DoPower();
        Destroy(collected);
    }

    private void UseShieldOn(Transform collided) {
        GameObject eventPrefab = null;

        // The obstacle's parent container picks the effect: field block or tail chunk.
        if(collided.parent == envContainer)
            eventPrefab = blockDestroyedEventPrefab;
        else if(collided.parent == tailContainer)
            eventPrefab = tailDestroyedEventPrefab;

        if(eventPrefab != null) {
            GameObject destroyBlockEvent = Instantiate(eventPrefab, collided.position, collided.rotation) as GameObject;
            // Effects are stored inactive under eventObjectContainer and shown only when EndRound
            // activates it.
            destroyBlockEvent.active = false;
            destroyBlockEvent.transform.parent = eventObjectContainer;
        }
        else
            Debug.LogWarning("That's weird, eventPrefab came is still null -- hit a hurty thing that's not environment or tail?? Check it out.");

        GameObject shieldEvent = Instantiate(shieldEventPrefab, collided.position, collided.rotation) as GameObject;
        shieldEvent.active = false;
        shieldEvent.transform.parent = me.eventObjectContainer;

        // The obstacle is removed so the flight passes through, at the cost of one shield.
        Destroy(collided.gameObject);
        FlashPlane.Flash(FlashEvent.USED_SHIELD);
        nShields --;
    }

    private void EndRound(Conclusion ending) {
        conclusion = ending;
        roundOver = true;
        // Hands the camera to MouseOrbit, reveals the stored effects and apples, and hides the
        // reticle and the flash plane.
        GetComponent<MouseOrbit>().enabled = true;
        eventObjectContainer.gameObject.SetActiveRecursively(true);
        reticle.active = false;
        FlashPlane.me.gameObject.active = false;
        Debug.Log(conclusion);
        Debug.Log("ftc: " + firstTailChunk);
        // The newest chunk gets the end material, marking where the flight stopped.
        prevTailChunk.renderer.material = lastTailMat;

        switch(conclusion) {
            case Conclusion.Success:
                score *= scoreSuccessMult;
                break;
            case Conclusion.Crashed:
                score *= scoreCrashedMult;
                break;
            case Conclusion.TimeUp:
                score *= scoreTimeUpMult;
                break;
            case Conclusion.GiveUp:
                score *= scoreGiveUpMult;
                break;
        }

        // Saved whether or not it changed this round.
        PlayerPrefs.SetInt(PlayerPrefsData.highScore, highScore);
        PlayerPrefs.Save();
    }

	private void OnTriggerEnter(Collider other) {
        // Anything on the pickup layer without a Powerup component is treated as an apple.
        if(other.gameObject.layer == LayerNames.PICKUP_LAYER_NUM) {
            Powerup powerup = other.GetComponent<Powerup>();

            if(powerup != null)
                CollectPowerup(other.gameObject);
            else
                CollectApple(other.gameObject);
        }
    }
}
