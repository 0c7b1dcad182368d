/*
 * Drives the player's rolling ball. Awake spawns a camera rig that follows it and an options UI.
 * Start loads carried-over settings and powers from CarryoverInfo.Instance and sizes the rolling
 * speed histories. Each Update averages recent velocity into speedBoi, which picks the music sound
 * level and the face sprite. It then casts a circle along the Gravity component's direction to
 * detect ground, and turns mouse clicks into push, crystal and lightning actions aimed from the
 * ball toward the cursor. FixedUpdate caps speed, and green shard and speed platform triggers
 * refill the push.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class RalphController : MonoBehaviour
{
    [Header("Sprites")]
    [SerializeField]
    public Faces ralphFace;

    #region Hovedskrot

    [Header("Object References")]
    [SerializeField]
    private GameObject crystalSpawnerProjectile;
    [SerializeField]
    private GameObject dustParticles;
    [SerializeField]
    private GameObject pushParticles;
    [SerializeField]
    private GameObject ZParticles;

    [SerializeField]
    public GameObject cameraGroup;
    [SerializeField]
    public GameObject UIOptionsPrefab;

    [Header("Mouse")]
    [SerializeField]
    public bool useClampedMouse;
    [SerializeField]
    private GameObject mouseClamper;
    [SerializeField]
    private LayerMask solidLayer;

    [Header("Below is just stats for debugging")]
    [Header("PowerUps")]

    public bool hasPushPower;
    /// <summary>
    /// Start sets all three powers from CarryoverInfo.GetPowers.
    /// </summary>
    public bool hasCrystalPower;
    public bool hasMagnetPower;
    #region moveMents Stats
    [Header("SpeedStats")]
    public Vector2 liveVelocity;
    /// <summary>
    /// Mean of velocityHistory, which spans roughly two seconds of frames.
    /// </summary>
    public Vector2 averageVelocityVector;

    private Vector3 futurePosition;
    public float liveVelocityMagnitude;
    /// <summary>
    /// Mean speed magnitude over the history window. It selects the sound level and face, scales
    /// the landing shake and dust, and picks the hold-boost strength.
    /// </summary>
    public float speedBoi;
    #endregion
    #endregion
    #region Hide Vars
    GameObject ZParticlesInst;
    GameObject pushParticlesInst;
    /// <summary>
    /// Time of the last push or hold-boost frame; pushCooldown is measured from it.
    /// </summary>
    float timeSincePushForCD;
    GameObject mouseCursorInst;
    float currentGrav;
    /// <summary>
    /// Set when leaving the ground above speed 15; it blocks face changes until the next ground
    /// contact clears it.
    /// </summary>
    bool lockRainbow;

    /// <summary>
    /// sleepStart marks when speed fell below 0.35.
    /// </summary>
    bool sleepStart;
    /// <summary>
    /// doOnceSleep limits the sleep effect to once per still spell. The Level1 intro sets it so the
    /// intro stillness never triggers sleep.
    /// </summary>
    bool doOnceSleep;

    /// <summary>
    /// True during the Level1 intro, and Update leaves the sound level alone while it is set.
    /// RemoveBars clears it.
    /// </summary>
    [HideInInspector] public bool level1PrePushPower;

    bool isGrounded;
    float timeSinceGround;
    float timeStandingStill;
    /// <summary>
    /// Ring buffer indexed by historyPosition, which wraps to 0 at the end.
    /// </summary>
    Vector2[] velocityHistory;
    int historyPosition;

    /// <summary>
    /// Written at the already advanced historyPosition, one slot ahead of the matching velocity
    /// entry. It stays in range because the wrap happens first.
    /// </summary>
    float[] magnitudeHistory;

    /// <summary>
    /// Collider height divided by 2.02, just under the true radius. It is the ground-cast radius
    /// and the crystal spawn offset.
    /// </summary>
    float objDistanceToGround;

    Vector2 clickedPushDirection;
    float pushPowerPressedTime;
    bool hasPressedPushButton;
    #endregion
    #region Movement Settings
    [Header("Movement Settings")]
    [SerializeField]
    private float maxVelocity = 24;
    [SerializeField]
    private float pushCooldown = 0.25f;

    //Push power
    [SerializeField]
    private float pushPower = 10;
    /// <summary>
    /// Refilled on ground contact (only once the cooldown has passed), by green shards and by speed
    /// platforms with alsoResetJump. A push needs both this and pushPowerCDReady.
    /// </summary>
    public bool pushPowerReady = true;
    public bool pushPowerCDReady = true;

    float standardLinearDrag;
    /// <summary>
    /// Lets the W-key intro skip fire only once.
    /// </summary>
    bool doSkip;
    #endregion
    #region Power Settings

    bool crystalPowerReady = true;

    bool lightningReady = true;
    #endregion

    Vector3 dampVelocity = Vector3.zero;

    public GameObject camInst { get; set; }
    public GameObject uiInst { get; set; }

    /// <summary>
    /// The camera keeps the ball's x and y but the prefab's own z offset.
    /// </summary>
    private void Awake() {

        camInst = Instantiate(cameraGroup, new Vector3(transform.position.x, transform.position.y, cameraGroup.transform.localPosition.z), transform.rotation);
        camInst.GetComponent<SmoothFollow2D>().target = transform;
        uiInst = Instantiate(UIOptionsPrefab, new Vector3(0, 0, 0), transform.rotation);
    }
    void Start()
    {
        // The carried-over mouse lock setting replaces the inspector value.
        useClampedMouse = CarryoverInfo.Instance.mouseLocked;
        // The fade flag is consumed here, so the fade-in plays once per request.
        if (CarryoverInfo.Instance.doFade)
        {
            gameObject.GetComponent<PlayerDie>().FadeBackIn();
            CarryoverInfo.Instance.doFade = false;
        }
        if (useClampedMouse)
        {
            mouseCursorInst = Instantiate(mouseClamper, gameObject.transform.position, Quaternion.identity);
            mouseCursorInst.GetComponent<MouseCursor>().ralph = gameObject;
        }

        // Baseline gravity that GravityWait restores after a shard lowers it.
        currentGrav = GetComponent<Gravity>().force;

        CarryoverInfo.Instance.GetPowers(out hasPushPower, out hasCrystalPower, out hasMagnetPower);

        // GainPushPower creates pushParticlesInst, which Update uses when pushing.
        if (hasPushPower)
        {
            GainPushPower();
        }

        standardLinearDrag = GetComponent<Rigidbody2D>().drag;

        // The buffers hold about two seconds at the first frame's rate. A deltaTime of 0.0166
        // gives 60, so each buffer has 120 entries.
        int framerate = (int)(1 / Time.deltaTime);
        velocityHistory = new Vector2[framerate * 2];
        magnitudeHistory = new float[framerate * 2];
        ralphFace.canChange = true;

        // A fresh Level1 start (no checkpoint) for the object named "Ralph" strips the push and
        // stops the ball. The W hint shows only if a later level was reached. With a checkpoint,
        // the intro canvas is hidden.
        if (SceneManager.GetActiveScene().name == "Level1")
        {
            if (!CarryoverInfo.Instance.checkpointUsed && gameObject.name == "Ralph")
            {
                hasPushPower = false;
                doOnceSleep = true;
                level1PrePushPower = true;
                GetComponent<Rigidbody2D>().velocity = Vector2.zero;

                if (CarryoverInfo.Instance.furthestLevel > 1)
                {
                    GameObject.Find("WText").GetComponent<Text>().enabled = true;
                }

            }
            if (CarryoverInfo.Instance.checkpointUsed && gameObject.name == "Ralph")
            {
                GameObject.Find("IntroCan").SetActive(false);
                level1PrePushPower = false;
            }

        }

    }
    private void FixedUpdate()
    {
        GetComponent<Rigidbody2D>().velocity = Vector2.ClampMagnitude(GetComponent<Rigidbody2D>().velocity, maxVelocity);
    }
    void Update()
    {
        #region SetSpeeds

        // The chained assignment stores the current velocity in both the buffer and liveVelocity.
        velocityHistory[historyPosition] = liveVelocity = GetComponent<Rigidbody2D>().velocity;
        historyPosition++;
        if (historyPosition >= velocityHistory.Length)
        {
            historyPosition = 0;
        }
        float sumX = 0;
        float sumY = 0;
        // Unfilled slots count as zero, so the averages ramp up from zero over the first window
        // after Start.
        for (int i = 0; i < velocityHistory.Length; i++)
        {
            sumX = sumX + velocityHistory[i].x;
            sumY = sumY + velocityHistory[i].y;
        }
        averageVelocityVector = new Vector2(sumX / velocityHistory.Length, sumY / velocityHistory.Length);

        liveVelocityMagnitude = liveVelocity.magnitude;

        magnitudeHistory[historyPosition] = liveVelocityMagnitude;

        float sumMagnitude = 0;
        for (int i = 0; i < magnitudeHistory.Length; i++)
        {
            sumMagnitude = sumMagnitude + magnitudeHistory[i];
        }
        speedBoi = sumMagnitude / magnitudeHistory.Length;
        #endregion

        // The intro skip works only in Level1, once, without a checkpoint, and after reaching a
        // later level. It throws the ball right with an impulse of 30.
        if (SceneManager.GetActiveScene().name == "Level1" && !doSkip && CarryoverInfo.Instance.furthestLevel > 1 && !CarryoverInfo.Instance.checkpointUsed && gameObject.name == "Ralph" && Input.GetKeyDown("w"))
        {
            if (GameObject.Find("RalphinaHappy") != null)
            {
                GameObject.Find("RalphinaHappy").GetComponent<OpeningRalph>().RemoveSprite();
            }
            doSkip = true;
            GameObject.Find("WText").GetComponent<Text>().enabled = false;
            GetComponent<Rigidbody2D>().AddForce(new Vector2(30f, 0), ForceMode2D.Impulse);
        }

        // The gaps between bands (15–18, 12.5–13.5, 10–11, 7.5–8.5, 5–6) change nothing. For
        // example, at speed 16 the last level chosen stays in place.
        if (!level1PrePushPower)
        {
            if (speedBoi > 18)
            {
                CarryoverInfo.Instance.currentSoundLevel = CarryoverInfo.SoundLevel.e5;
            }
            else if (speedBoi < 15 && speedBoi > 13.5f)
            {
                CarryoverInfo.Instance.currentSoundLevel = CarryoverInfo.SoundLevel.e4;
            }
            else if (speedBoi < 12.5f && speedBoi > 11.0f)
            {
                CarryoverInfo.Instance.currentSoundLevel = CarryoverInfo.SoundLevel.e3;
            }
            else if (speedBoi < 10 && speedBoi > 8.5f)
            {
                CarryoverInfo.Instance.currentSoundLevel = CarryoverInfo.SoundLevel.e2;
            }
            else if (speedBoi < 7.5f && speedBoi > 6)
            {
                CarryoverInfo.Instance.currentSoundLevel = CarryoverInfo.SoundLevel.e1;
            }
            else if (speedBoi < 5)
            {
                CarryoverInfo.Instance.currentSoundLevel = CarryoverInfo.SoundLevel.main;
            }
        }
        #region FaceControl
        // Changeable faces are restarted every frame and swap the sprite at once. A non-changeable
        // face (power-up, death) holds until canChange returns.
        if (ralphFace.canChange && !lockRainbow)
        {
            if (speedBoi > 15)
            {
                StartCoroutine(ChangeRalphFace(ralphFace.highSpeed, 0.5f, true));
            }
            else if (speedBoi > 10)
            {
                StartCoroutine(ChangeRalphFace(ralphFace.midSpeed, 0.5f, true));
            }
            else if (!sleepStart)
            {
                StartCoroutine(ChangeRalphFace(ralphFace.standard, 0.5f, true));
            }
            if (speedBoi < 0.35 && !sleepStart)
            {
                sleepStart = true;
                timeStandingStill = Time.time;
            }
            // After six seconds still, the Z particles are placed at z -2 and the face turns
            // sleepy, once per still spell.
            if (Time.time - timeStandingStill > 6 && !doOnceSleep && sleepStart)
            {
                doOnceSleep = true;
                ZParticlesInst = Instantiate(ZParticles, transform.position, Quaternion.Euler(Vector3.zero));
                ZParticlesInst.transform.position = new Vector3(transform.position.x, transform.position.y, -2);
                StartCoroutine(ChangeRalphFace(ralphFace.sleepy, 0, true));
            }
            // Moving again resets both sleep flags and removes any Z particles.
            if (speedBoi > 0.35 && sleepStart)
            {
                sleepStart = false;
                doOnceSleep = false;
                if (ZParticlesInst != null)
                {
                    Destroy(ZParticlesInst);
                }
            }

        }
        #endregion
        #region Movement
        // Aim vector from the ball to the cursor. MovDirection points toward the cursor and
        // MovDirectionOPP away from it, so pushes send the ball away from the cursor.
        Vector2 positionR = transform.position;

        Vector2 directionR = Input.mousePosition;
        directionR = Camera.main.ScreenToWorldPoint(directionR);

        float x = directionR.x - positionR.x;
        float y = directionR.y - positionR.y;
        if (useClampedMouse)
        {
            x = mouseCursorInst.transform.position.x - positionR.x;
            y = mouseCursorInst.transform.position.y - positionR.y;
        }

        Vector2 PushDirection = new Vector2(x, y);
        Vector2 MovDirection = PushDirection.normalized;

        Vector2 MovDirectionOPP = new Vector2(-x, -y).normalized;

        // For a collider 1 unit tall, the cast radius is about 0.495 and it reaches about 0.033
        // along gravity.
        objDistanceToGround = (GetComponent<CircleCollider2D>().bounds.size.y) / 2.02f;
        Vector2 grav = GetComponent<Gravity>().currentDirection;

        RaycastHit2D ground = Physics2D.CircleCast(transform.position, objDistanceToGround, grav, (objDistanceToGround / 15), solidLayer);

        if (ground)
        {
            // Angle of the surface normal measured from +y, used to tilt the landing dust.
            float angle = Mathf.Atan2(ground.normal.x, ground.normal.y) * Mathf.Rad2Deg;

            // Runs only on the frame of landing. Shake, sound and bigger dust need more than 2 s
            // since takeoff and speed above 4. Volume is speedBoi/20 clamped to 0.5–1, so speed 12
            // gives 0.6.
            if (!isGrounded)
            {
                GameObject dustInst = Instantiate(dustParticles, new Vector2(ground.point.x, ground.point.y), Quaternion.Euler(new Vector3(0, 0, -angle)));

                if (Time.time - timeSinceGround > 2 && speedBoi > 4f)
                {

                    GetComponent<CamShakeSimple>().DoShake(speedBoi);

                    float shakeVolume = Mathf.Clamp(speedBoi / 20, 0.5f, 1);

                    CarryoverInfo.Instance.audioManager.Play("HitGround", 1, shakeVolume);

                    var siz = dustInst.GetComponent<ParticleSystem>().sizeOverLifetime;
                    siz.sizeMultiplier *= (speedBoi / 8);
                    var em = dustInst.GetComponent<ParticleSystem>().emission;
                    var bur = em.GetBurst(0);
                    bur.count = 20;
                    em.SetBurst(0, bur);

                }
            }

            // Ground uses the rigidbody's original drag; the air uses 0.2.
            GetComponent<Rigidbody2D>().drag = standardLinearDrag;
            isGrounded = true;

            if (lockRainbow)
            {
                lockRainbow = false;
            }

            // Touching ground refills the push only once the cooldown has passed.
            if (pushPowerCDReady)
            {
                pushPowerReady = true;
            }

        }
        else
        {
            // Runs on the takeoff frame and records the time that the landing check measures
            // against.
            if (isGrounded)
            {
                timeSinceGround = Time.time;

                if (speedBoi > 15)
                {
                    lockRainbow = true;
                }
            }

            GetComponent<Rigidbody2D>().drag = 0.2f;
            isGrounded = false;
        }

        // Both this time check and the PushPowerCooldown coroutine can set the cooldown flag.
        if (Time.time - timeSincePushForCD > pushCooldown)
        {
            pushPowerCDReady = true;
        }

        // Left click gives an impulse away from the cursor and points the push particles toward
        // it. It then clears both flags, starts the cooldown and opens the hold window.
        if (Input.GetMouseButtonDown(0) && pushPowerReady && pushPowerCDReady && hasPushPower)
        {
            clickedPushDirection = MovDirectionOPP;
            pushPowerPressedTime = Time.time;
            pushParticlesInst.transform.rotation = Quaternion.Euler(new Vector3(0, 0, Vector2.SignedAngle(Vector2.down, MovDirection)));
            pushParticlesInst.GetComponent<ParticleSystem>().Play();

            GetComponent<Rigidbody2D>().AddForce(clickedPushDirection * pushPower, ForceMode2D.Impulse);

            pushPowerReady = false;
            pushPowerCDReady = false;
            CarryoverInfo.Instance.GetComponent<AudioManager>().Play("Jump", Random.Range(0.6f, 1.4f));
            timeSincePushForCD = Time.time;
            StartCoroutine(PushPowerCooldown(pushCooldown));

            hasPressedPushButton = true;
        }

        // Holding the button between 0.1 and 0.26 s after the press adds a per-frame force of
        // pushPower × 140 (or × 160 at speed 6 or below) × deltaTime. Each boosted frame also
        // restarts the cooldown.
        if (Input.GetMouseButton(0) && hasPressedPushButton && Time.time - pushPowerPressedTime < 0.26f && Time.time - pushPowerPressedTime > 0.1f)
        {
            timeSincePushForCD = Time.time;
            if (speedBoi > 6)
                GetComponent<Rigidbody2D>().AddForce(clickedPushDirection * pushPower * 140 * Time.deltaTime, ForceMode2D.Force);
            else
                GetComponent<Rigidbody2D>().AddForce(clickedPushDirection * pushPower * 160 * Time.deltaTime, ForceMode2D.Force);
        }
        if (Input.GetMouseButtonUp(0))
        {
            hasPressedPushButton = false;
        }

        // Any existing crystal cluster is destroyed before firing. Vector2.Angle is unsigned, so
        // it is negated when aiming right to turn the projectile's up toward the aim. The
        // projectile spawns 1.1 radii ahead.
        if (Input.GetMouseButtonDown(2) && hasCrystalPower && GameObject.Find("Crystal Spawner Projectile(Clone)") == null)
        {
            if (GameObject.Find("Crystal Cluster(Clone)") != null)
            {
                Destroy(GameObject.Find("Crystal Cluster(Clone)"));
                CarryoverInfo.Instance.GetComponent<AudioManager>().Play("CrystalBreak");
            }

            float angle = Vector2.Angle(Vector2.up, MovDirection);
            angle = MovDirection.x > 0 ? -angle : angle;
            Quaternion spawnRota = Quaternion.Euler(new Vector3(0, 0, angle));
            Vector2 spawnPos = new Vector2(transform.position.x + MovDirection.x * (objDistanceToGround * 1.1f), transform.position.y + MovDirection.y * (objDistanceToGround * 1.1f));

            GameObject crystalProjInst = Instantiate(crystalSpawnerProjectile, spawnPos, spawnRota);

            crystalProjInst.GetComponent<Projectile>().direction = MovDirection;
            crystalProjInst.GetComponent<Rigidbody2D>().AddForce(MovDirection * 2000);

            crystalPowerReady = false;
            StartCoroutine(CrystalShootCooldown(3.5f));
        }

        // Right click fires lightning from the ball's position toward the cursor.
        if (Input.GetMouseButtonDown(1) && hasMagnetPower)
        {
            GetComponent<RalphLightning>().Fire(transform.position, MovDirection);
        }

        #endregion
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        // Draws the ground-check radius offset downward in world space.
        Gizmos.DrawWireSphere((Vector2)transform.position + Vector2.down * (objDistanceToGround / 10), objDistanceToGround);
    }

    public void GainPushPower()
    {
        // Each call instantiates a new push particle object that follows the ball.
        hasPushPower = true;

        pushParticlesInst = Instantiate(pushParticles);
        pushParticlesInst.GetComponent<TrueFollow>().target = transform;
    }

    public void PowerUpFace()
    {
        if (ralphFace.canChange)
        {
            // Locks the power-up face for 8 seconds unless another face is already locked.
            StartCoroutine(ChangeRalphFace(ralphFace.powerup, 8, false));
        }
    }

    /// <summary>
    /// Shows the drowning or dying face, locked for 8 seconds whatever canChange is.
    /// </summary>
    public void DeathFace(bool drowning)
    {
        if (drowning)
        {
            StartCoroutine(ChangeRalphFace(ralphFace.drowning, 8, false));
        }
        else
        {
            StartCoroutine(ChangeRalphFace(ralphFace.dying, 8, false));
        }
    }

    IEnumerator PushPowerCooldown(float cooldown)
    {
        yield return new WaitForSeconds(cooldown);

        pushPowerCDReady = true;
    }

    IEnumerator LightningCooldown(float cooldown)
    {
        yield return new WaitForSeconds(cooldown);

        lightningReady = true;
    }

    IEnumerator CrystalShootCooldown(float cooldown)
    {
        yield return new WaitForSeconds(cooldown);

        crystalPowerReady = true;
    }

    public void RalphFace(Sprite faceSprite, float waitTime, bool changeAble)
    {
        // Public entry point so other components can run the face coroutine.
        StartCoroutine(ChangeRalphFace(faceSprite, waitTime, changeAble));
    }

    /// <summary>
    /// A changeable face takes effect immediately and releases nothing; a non-changeable face locks
    /// canChange for waitTime seconds and then releases it, unless a later face has taken its place.
    /// </summary>
    IEnumerator ChangeRalphFace(Sprite faceSprite, float waitTime, bool changeAble)
    {//are going to have to be pretty insistent on changes from other face if this is to work
        ralphFace.canChange = changeAble;
        GetComponent<SpriteRenderer>().sprite = faceSprite;
        yield return new WaitForSeconds(waitTime);
        if (!changeAble && GetComponent<SpriteRenderer>().sprite == faceSprite)
        {
            Debug.Log("Done Waiting");
            ralphFace.canChange = true;
        }
    }
    private void OnTriggerEnter2D(Collider2D collision)
    {
        // A ready shard starts its own cooldown, refills the push and briefly changes gravity
        // through GravityWait.
        if (collision.gameObject.tag == "GreenShard" && collision.GetComponent<RefreshJump>().isReady)
        {
            collision.GetComponent<RefreshJump>().GivePower();

            //ralph-gravity related bellow

            StartCoroutine(GravityWait());


        }

        if (collision.gameObject.tag == "SpeedPlatform")
        {
            // Velocity is zeroed first, so the launch ignores the incoming motion.
            GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            int angle;
            if (collision.GetComponent<SpeedPlatform>().overrideAngle)
            {
                angle = collision.GetComponent<SpeedPlatform>().angle;
            }
            else
            {
                // Without an override, the platform's z rotation is truncated to whole degrees.
                angle = (int)collision.transform.rotation.eulerAngles.z;

            }
            Debug.Log("Speed trigger");
            int boi = collision.gameObject.GetComponent<SpeedPlatform>().speedPlatformBoi;
            // Turns the angle into a unit direction, so 90 gives (0, 1) and launches straight up
            // with force speedPlatformBoi.
            Vector3 pos = Quaternion.AngleAxis(angle, Vector3.forward) * Vector3.right;
            pos = pos.normalized;
            GetComponent<Rigidbody2D>().AddForce(pos* boi, ForceMode2D.Impulse);

            // The push is refilled only if the platform is ready, but GivePower runs on every
            // contact.
            if (collision.GetComponent<SpeedPlatform>().alsoResetJump &&collision.GetComponent<SpeedPlatform>().isReady)
            {
                pushPowerCDReady = true;
                pushPowerReady = true;
            }
            collision.GetComponent<SpeedPlatform>().GivePower();
        }
    }

    IEnumerator GravityWait()
    {
        // Sets gravity force to 7 and refills the push. Without a held push, baseline gravity
        // returns after 0.08 s; during a held push it is restored at once.
        GetComponent<Gravity>().force = 7;
        pushPowerCDReady = true;
        pushPowerReady = true;
        if (!hasPressedPushButton)
        {
            yield return new WaitForSeconds(0.08f);
            GetComponent<Gravity>().force = currentGrav;

        }
        else if (hasPressedPushButton)
        {
            GetComponent<Gravity>().force = currentGrav;
            yield return new WaitForSeconds(0f);

        }
    }
}
