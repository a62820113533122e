/*
 * Drives the player's four-WheelCollider car. During the action phase, Update carries out queued
 * respawns and cuts grip after landings. It then calls ControlVehicle for torque, brakes, nitro,
 * gears, engine sound and stuck detection, and then CheckAir to count grounded wheels and time
 * airtime and wheelies, which become trick scores on landing. Wheel mesh placement, ice detection
 * and steering run in every phase. Input flags come from GameManager, sounds go through
 * SoundManager and score popups through a ScoreShow found by tag. Because CheckAir runs after
 * ControlVehicle, the landing-grip check, the wheelie assist and the wheelie score read values
 * from the previous frame.
 */
#region Using Statements
using UnityEngine;
using System;
using System.Collections;
#endregion

/// <summary>
/// Player Car Logic
/// </summary>
public class PlayerVehicle : MonoBehaviour
{
	#region Constants
	private const float LOOP_SOUND_TIME = 2.7f;
	/// <summary>
	/// Light holding torque set in Start, by ReleaseBrake and on every frame that neither throttle
	/// nor nitro is active.
	/// </summary>
	private const float DEFAULT_BRAKE_TORQUE = 10f;
    private const float MAX_STEER_ANG = 720f;
    /// <summary>
    /// Turns GameManager.steer into steerAngle degrees; for example steer 100 at rest gives the
    /// front wheels -5° and the back wheels 2.5°.
    /// </summary>
    private const float STEER_ADJUSTMENT_FACTOR = 0.05f;
	#endregion

	#region Public Properties
	public WheelCollider FrontLeftWheel;
	public WheelCollider FrontRightWheel;
	
	public WheelCollider BackLeftWheel;
	public WheelCollider BackRightWheel;
    /// <summary>
    /// Layers hit by Update's downward wheel raycasts, which both place the wheel meshes and detect
    /// Ice-tagged ground.
    /// </summary>
    public LayerMask wheelCastMask;

    /// <summary>
    /// Copies of the starting sideways curve with stiffness 0.001; only their stiffness is ever
    /// applied, through SetupWheelFriction, while a wheel is over ice.
    /// </summary>
    private WheelFrictionCurve iceSidewaysFriction;
    private WheelFrictionCurve iceForwardFriction;
    /// <summary>
    /// Read from the front-left wheel in Start; landing and skid code blends stiffness away from
    /// these values and ControlVehicle lerps it back toward them.
    /// </summary>
    private WheelFrictionCurve initialSidewaysFriction;
    private WheelFrictionCurve initialForwardFriction;
    private float lastAirTime;

    /// <summary>
    /// Visual wheels in the order front-left, front-right, back-left, back-right; Update and
    /// ControlVehicle index them 0–3 that way and turn each parent to show steering.
    /// </summary>
    public Transform[] wheelTransforms;

    public GameObject trailHolderRight;
    public GameObject trailHolderLeft;

    public float EngineTorque = 300.0f;
	public float maxBrakeForce = 1f;
	
	public float MaxEngineRPM = 3000.0f;
	public float MinEngineRPM = 1000.0f;

	
	/// <summary>
	/// Indexed by CurrentGear and used as a divisor of EngineTorque; the wheelie assist forces gear
	/// 1, so at least two entries are needed.
	/// </summary>
	public float[] GearRatio;
	
	/// <summary>
	/// Index into GearRatio picked by ShiftGears; separate from GameManager.currentGear, where 0
	/// drives forward and any other value drives in reverse.
	/// </summary>
	public int CurrentGear;
	/// <summary>
	/// Mean rpm of the four wheels times the current ratio, e.g. all wheels at 500 rpm with ratio 2
	/// gives 1000; negative while rolling backward.
	/// </summary>
	private float EngineRPM;

    private bool brakeSoundPlayed = false;
	
	public float startCameraHeight = 15f;
	public float idealCameraHeight = 3f;

    /// <summary>
    /// Its local position becomes the rigidbody's center of mass in Start and the base of the
    /// suspension-driven sideways shift in ControlVehicle.
    /// </summary>
    public Transform centerOfMass;
    private Vector3 initialCOM = Vector3.zero;
    private bool playingSound = false;
    [NonSerialized]
    public static float nitro = 0; //0 - 1 количество зарядов нитро
    /// <summary>
    /// Clamped to 0–1 and written into the static nitro in Start, so each PlayerVehicle that starts
    /// refills the shared tank.
    /// </summary>
    public float startNitro;
	#endregion
	
	#region Private Properties

	private float soundTimer = LOOP_SOUND_TIME;
	private AudioSource audioSource = null;

    /// <summary>
    /// Time still left on the stuck-respawn countdown, saved while the throttle is held so that
    /// releasing it pauses the countdown instead of restarting it.
    /// </summary>
    private float magnitudeTimerLeft = 4f;
    /// <summary>
    /// Time.time deadline of the stuck-respawn countdown.
    /// </summary>
    private float lastMagnitudeTimer = 1f;
    private bool startSoundPlayed = false;
    private bool engineStarted = false;

	private int soundGear = 0;

	/// <summary>
	/// Ramps from 0 toward 1 at one unit per second inside Brake and scales a 140 brake torque;
	/// ReleaseBrake puts it back to 0.
	/// </summary>
	private float brakePower = 0f;
	private bool brakePressed = false;

    /// <summary>
    /// Wheel rpm above which all motor torque is cut; the cap rises to twice this with nitro, and
    /// it also scales the engine pitch.
    /// </summary>
    private float MaxWheelRPM = 1400f;
    private float MinWheelRPMForSound = 20f;
    #endregion

    // последний чекпоинт и его точка сохранения
    private Vector3 savePoint = Vector3.zero;
    private Quaternion saveRot = Quaternion.identity;
    private Vector3 lastSavePoint = Vector3.zero;
    private Quaternion lastSaveRot = Quaternion.identity;

    /// <summary>
    /// Seconds with no wheel grounded, starting at -1 until CheckAir first resets it; CheckAir
    /// reports flight once it passes 0.5.
    /// </summary>
    private float airTimer = -1f;
    /// <summary>
    /// Seconds on the back wheels only, counted in CheckAir and scored in Update once it has
    /// reached 0.5.
    /// </summary>
    private float wheelieTimer = -1f;
    private float lastAirTimer = 0f;
    private bool lastAir = false;
    /// <summary>
    /// Per-frame Euler changes summed over one flight; y and z keep their sign so opposite turns
    /// cancel, while x is summed as an absolute value.
    /// </summary>
    private Vector3 airRotation = Vector3.zero;
    private Vector3 lastEulerRotation = Vector3.zero;
    //число колес на земле
    private int groundFlag;
    /// <summary>
    /// Grounded-wheel count from the last time Update compared counts; used to judge how hard a
    /// landing was.
    /// </summary>
    private int lastGroundFlag;
    [NonSerialized]
    public int wheelieFlag;
    private float lastWheelieTimer;
    private bool lastWheelie = false;
    //эффекты нитро
    public ParticleSystem[] nitroParticles;
    //след правый и левый
    public TrailRenderer leftTrail;
    public TrailRenderer rightTrail;
    /// <summary>
    /// Original parents of the trail objects, which Start detaches; their local positions are kept
    /// so the trails can be put back under the wheels.
    /// </summary>
    private Transform leftTrailParent;
    private Transform rightTrailParent;
    private Vector3 leftTrailPos = Vector3.zero;
    private Vector3 rightTrailPos = Vector3.zero;

    /// <summary>
    /// Torque multiplier: 5 while nitro burns, otherwise 1; the rpm caps use it clamped to 1–2.
    /// </summary>
    private float nitroMP = 1f;

    private bool respawnQueue = false;
    private float respawnTimer = 0f;

    /// <summary>
    /// -1 no engine track, 0 idle loop, 1 accelerating, 2 slowing down; a new track plays only when
    /// this changes.
    /// </summary>
    private int soundState = 0;
    private Vehicle vehicle;
    private ScoreShow scoreTexts;
    /// <summary>
    /// Time.time before which air rotation is not added to the tricks; chassis contact in the air
    /// pushes it 0.3 s ahead.
    /// </summary>
    private float noStuntTimer = 0f;
    /// <summary>
    /// Disabled by Respawn and re-enabled by Update once the teleport has happened and 0.2 s have
    /// passed.
    /// </summary>
    private DontGoThroughThings physProtector;

    public Renderer backLight;

    public Material fastWheels;
    private Material initialWheels;
    /// <summary>
    /// True when EngineRPM was above 1000 on the last ControlVehicle call; a change swaps the wheel
    /// material on the next call.
    /// </summary>
    private bool wheelState = false;
    private bool lastWheelState = false;


    /// <summary>
    /// Caches components and initial friction, builds the ice curves, sets center of mass and front
    /// brakes, puts the camera high behind the car and records the spawn pose as the first
    /// checkpoint; a VEHICLE-tagged object with a Vehicle component must exist.
    /// </summary>
    void Start()
    {
        initialWheels = wheelTransforms[0].renderer.material;
        physProtector = gameObject.GetComponent<DontGoThroughThings>();
        audioSource = gameObject.GetComponent<AudioSource>();
        leftTrailPos = leftTrail.transform.localPosition;
        rightTrailPos = rightTrail.transform.localPosition;

        leftTrailParent = leftTrail.transform.parent;
        rightTrailParent = rightTrail.transform.parent;
        // Detached so the trails stay where they were drawn; ControlVehicle moves them back under
        // the wheels only while reverse-braking after touching the ground.
        leftTrail.transform.parent = null;
        rightTrail.transform.parent = null;

        initialSidewaysFriction = FrontLeftWheel.sidewaysFriction;
        initialForwardFriction = FrontLeftWheel.forwardFriction;

        iceSidewaysFriction = new WheelFrictionCurve();
        // asymptoteValue is left at its default here, which has no effect because only stiffness
        // is ever copied from these curves.
        iceSidewaysFriction.asymptoteSlip = initialSidewaysFriction.asymptoteSlip;
        iceSidewaysFriction.extremumSlip = initialSidewaysFriction.extremumSlip;
        iceSidewaysFriction.extremumValue = initialSidewaysFriction.extremumValue;
        iceSidewaysFriction.stiffness = 0.001f;

        // WheelFrictionCurve is a struct, so this is a separate copy, not a shared curve.
        iceForwardFriction = iceSidewaysFriction;
        iceForwardFriction.stiffness = 0.001f;

        nitro = Mathf.Clamp01(startNitro);
        rigidbody.centerOfMass = centerOfMass.localPosition;
        initialCOM = centerOfMass.localPosition;

		vehicle = GameObject.FindGameObjectWithTag("VEHICLE").GetComponent<Vehicle>();

		// изначальная установка тормозов
		FrontLeftWheel.brakeTorque = DEFAULT_BRAKE_TORQUE;
		// Only the front wheels get holding torque here; ControlVehicle sets all four from its
		// first call.
		FrontRightWheel.brakeTorque = DEFAULT_BRAKE_TORQUE;
		
		soundTimer = LOOP_SOUND_TIME;
		playingSound = false;
		
		// настройка камеры
		Camera.mainCamera.GetComponent<SmoothFollow>().offset.y = startCameraHeight;
		// Places the camera offset.z behind the car, then raises it to startCameraHeight and aims
		// it at the car; Update later lowers offset.y toward idealCameraHeight.
		Camera.mainCamera.transform.position = transform.position;
		Camera.mainCamera.transform.position -= transform.forward * Camera.mainCamera.GetComponent<SmoothFollow>().offset.z; 
		Camera.main.GetComponent<SmoothFollow>().target = vehicle.cameraTarget.transform;
	
		Vector3 c = Camera.mainCamera.transform.position;
		c.y = startCameraHeight;
		Camera.mainCamera.transform.position = c;
		Camera.mainCamera.transform.LookAt(transform);
        // The spawn pose is the respawn target until CheckpointSave replaces it.
        savePoint = lastSavePoint = transform.position;
        saveRot = lastSaveRot = transform.rotation;
        GameManager.Instance.currentGoals = -1;
        GameManager.Instance.goalAreas.Clear();
        soundState = -1;
	}

	/// <summary>
	/// Runs respawns, landing grip, ControlVehicle, trick scoring and engine start in the action
	/// phase, and wheel placement, ice and steering in every phase.
	/// </summary>
	void Update()
	{
        // Moves 10 units per second, so the default 15 reaches 3 in 1.2 s.
        Camera.mainCamera.GetComponent<SmoothFollow>().offset.y = Mathf.MoveTowards(Camera.mainCamera.GetComponent<SmoothFollow>().offset.y, idealCameraHeight, Time.deltaTime * 10);
        if (GameManager.Instance.stateManager.GetCurrentState() == GameManager.Instance.gameStates.actionPhase)
        {
            // если игра запущена
            if (respawnQueue && respawnTimer < Time.time)
            {
                // The teleport runs once the delay given to Respawn has passed; the body goes
                // kinematic with its collider off so it cannot collide on arrival.
                respawnQueue = false;
                rigidbody.velocity = Vector3.zero;
                collider.enabled = false;
                rigidbody.isKinematic = true;
                transform.position = savePoint;
                transform.rotation = saveRot;
                FrontLeftWheel.motorTorque = BackRightWheel.motorTorque =
                    BackLeftWheel.motorTorque = FrontRightWheel.motorTorque =
                    FrontLeftWheel.motorTorque = 0;
                SetupWheelFriction(FrontLeftWheel, initialForwardFriction, initialSidewaysFriction);
                SetupWheelFriction(FrontRightWheel, initialForwardFriction, initialSidewaysFriction);
                SetupWheelFriction(BackLeftWheel, initialForwardFriction, initialSidewaysFriction);
                SetupWheelFriction(BackRightWheel, initialForwardFriction, initialSidewaysFriction);
            }
            else if (Time.time - respawnTimer >= .2f)
            {
                // Reached on frames at least 0.2 s after respawnTimer, so a teleported car stays
                // frozen for 0.2 s; with no respawn pending it keeps physics and the protector on
                // every frame.
                rigidbody.isKinematic = false;
                physProtector.enabled = true;
                collider.enabled = true;
                rigidbody.isKinematic = false;
            }

            // Only a rise in grounded wheels, that is a landing, cuts grip; the harder the landing
            // and the more sideways the motion, the larger the cut.
            if (lastGroundFlag != groundFlag)
            {
                if (groundFlag > lastGroundFlag)
                {
                    WheelFrictionCurve wfc = FrontLeftWheel.sidewaysFriction;

                    // Landing from 0 wheels while moving straight gives 1.05 × 0.75 = 0.7875,
                    // leaving 21% of the starting sideways stiffness; moving sideways gives 1.05,
                    // which Lerp clamps to 1 and so removes all stiffness.
                    float gripLoss = (1.05f - Mathf.Clamp01(lastGroundFlag / 4f)) * (1f - Mathf.Abs(Vector3.Dot(Vector3.Normalize(rigidbody.velocity), transform.forward)) / 4f);
                    wfc.stiffness = Mathf.Lerp(initialSidewaysFriction.stiffness, 0f, gripLoss);

                    FrontLeftWheel.sidewaysFriction = BackRightWheel.sidewaysFriction =
                        BackLeftWheel.sidewaysFriction = FrontRightWheel.sidewaysFriction = wfc;

                    wfc = FrontLeftWheel.forwardFriction;
                    gripLoss = (1.05f - Mathf.Clamp01(lastGroundFlag / 4f)) *
                        (1f - Mathf.Abs(Vector3.Dot(Vector3.Normalize(rigidbody.velocity), transform.forward)) / 2f);
                    // The forward cut is four times stronger: from 0 wheels while moving straight,
                    // 1.05 × 0.5 × 4 = 2.1 clamps to zero stiffness; from 3 wheels it is 0.15 × 4
                    // = 0.6, leaving 40%.
                    wfc.stiffness = Mathf.Lerp(initialForwardFriction.stiffness, 0f, gripLoss * 4);

                    FrontLeftWheel.forwardFriction = BackRightWheel.forwardFriction =
                        BackLeftWheel.forwardFriction = FrontRightWheel.forwardFriction = wfc;
                }
                  // Stored on drops too, so a later landing is measured from the lowest count
                  // reached in the air.
                  lastGroundFlag = groundFlag;
              }

			ControlVehicle();

            if (scoreTexts == null)
            {
                GameObject scoreTextsObj = GameObject.FindGameObjectWithTag("SCORESHOW");
                if (scoreTextsObj != null)
                {
                    scoreTexts = scoreTextsObj.GetComponent<ScoreShow>();
                }
            }

            // wheelieTimer was last set by CheckAir on the previous frame; the score is paid when
            // it falls back under 0.5.
            if (wheelieTimer >= .5f)
            {
                lastWheelie = true;
                lastWheelieTimer = wheelieTimer;
            }
            else
            {
                if (lastWheelie)
                {
                    lastWheelie = false;
                    GameManager.Instance.wheelieRecharge = 5;
                    // A 1.26 s wheelie shows "WHEELIE 1.26s. (50)" and adds RoundToInt(50.4) = 50
                    // points.
                    scoreTexts.Add("WHEELIE " + Mathf.Round(lastWheelieTimer * 100) / 100 + "s. (" + Mathf.RoundToInt(lastWheelieTimer * 40) + ")",
                        Mathf.RoundToInt(lastWheelieTimer * 40));
                }
            }

            if (CheckAir())
            {
                // ControlVehicle moved the center of mass with suspension travel; in the air it
                // goes back to the starting point each frame.
                rigidbody.centerOfMass = initialCOM;
                lastAir = true;
                lastAirTimer = airTimer;
                Vector3 currentEuler = Vector3.zero;
                if (vehicle.chassisCollision)
                {
                    // Chassis contact stops rotation from counting toward tricks for 0.3 s.
                    noStuntTimer = Time.time + .3f;
                }
                if (noStuntTimer < Time.time)
                {
                    //считаем название трюков в полете

                    currentEuler.x = transform.localEulerAngles.x - lastEulerRotation.x;
                    // Wrapping keeps each per-frame change within ±180°, so going from 350° to 10°
                    // counts as +20° and not as -340°.
                    if (currentEuler.x > 180) currentEuler.x -= 360;
                    if (currentEuler.x < -180) currentEuler.x += 360;

                    currentEuler.y = transform.localEulerAngles.y - lastEulerRotation.y;
                    if (currentEuler.y > 180) currentEuler.y -= 360;
                    if (currentEuler.y < -180) currentEuler.y += 360;

                    currentEuler.z = transform.localEulerAngles.z - lastEulerRotation.z;
                    if (currentEuler.z > 180) currentEuler.z -= 360;
                    if (currentEuler.z < -180) currentEuler.z += 360;


                    currentEuler.x = Mathf.Abs(currentEuler.x);
                    airRotation = airRotation + currentEuler;
                }
            }
            else
            {
                // Scoring needs at least three wheels down, so landing on two wheels keeps the
                // flight open.
                if (lastAir && groundFlag > 2)
                {
                    lastAir = false;
                    // Z rotation of 560° gives round(2.07) = 2 rolls, worth 2 × 2 × 350 = 1400 and
                    // shown as "ROLL X2 (1400p)"; one roll shows "ROLL (350p)".
                    float rollNum = Mathf.Round(airRotation.z / 270f);
                    float spinNum = Mathf.Round(airRotation.y / 300f);

                    int reward = 0;
                    string rewardString = string.Empty;
                    if (Mathf.Abs(rollNum) > 0)
                    {
                        reward = Mathf.RoundToInt(Mathf.Abs(rollNum) * Mathf.Abs(rollNum) * 350);

                        rewardString = "ROLL (" + reward + "p)";
                        if (Mathf.Abs(rollNum) > 1)
                        {                        
                            rewardString = "ROLL X" + Mathf.Abs(rollNum) + " (" + reward + "p)";
                        }
                        scoreTexts.Add(rewardString, reward);
                    }

                    if (Mathf.Abs(spinNum) > 0)
                    {
                        // Y rotation of 290° gives round(0.97) = 1 spin, worth 200 and shown as
                        // "SPIN (200p)".
                        reward = Mathf.RoundToInt(Mathf.Abs(spinNum) * Mathf.Abs(spinNum) * 200);
                        
                        rewardString = "SPIN (" + reward + "p)";
                        if (Mathf.Abs(spinNum) > 1)
                        {
                            rewardString = "SPIN X" + Mathf.Abs(spinNum) + " (" + reward + "p)";
                        }
                        scoreTexts.Add(rewardString, reward);
                    }
                    airRotation = Vector3.zero;

                    // A flight of 1.234 s shows "AIR 1.23s. (62p)" and adds RoundToInt(61.7) = 62
                    // points.
                    scoreTexts.Add("AIR " + Mathf.Round(lastAirTimer * 100) / 100 + "s. (" + Mathf.RoundToInt(lastAirTimer*50) + "p)", 
                        Mathf.RoundToInt(lastAirTimer * 50));
                }
            }
            // Updated on every action frame, on the ground too, so the first frame in the air adds
            // only one frame of rotation.
            lastEulerRotation = transform.localEulerAngles;
            //звуковые события
            if (!startSoundPlayed)
            {
                if (!engineStarted)
                {
                    SoundManager.Instance.PlaySound("sfx_engineStartNew", gameObject);
                    engineStarted = true;
                }
                startSoundPlayed = true;
            }
            //end звуковые события
        }
        else
        {
            // Outside the action phase the engine track is stopped every frame, and the first
            // action frame after it starts one again.
            if (SoundManager.Instance.GetMusicState()) SoundManager.Instance.StopMusic();
            soundState = -1;
        }

        // Each stays 1 unless its wheel's ray hits Ice, where it doubles the steering angle.
        float frontLeftIceSteer = 1f;
        float frontRightIceSteer = 1f;
        float backRightIceSteer = 1f;
        float backLeftIceSteer = 1f;

        //проверка льда
        

        

        RaycastHit hit;

        // 1 upright, 0 on its side, negative when upside down; it scales how far a mesh hangs when
        // its ray misses.
        float upright = Vector3.Dot(Vector3.up, transform.up);


        // The ray reaches twice the suspension travel plus the radius; on a hit the mesh is eased
        // toward a point suspension plus radius above the ground at a rate of 20 × deltaTime.
        if (Physics.Raycast(FrontLeftWheel.transform.position, -transform.up, out hit,
            FrontLeftWheel.suspensionDistance * 2f + FrontLeftWheel.radius, wheelCastMask))
        {
            wheelTransforms[0].position = Vector3.Lerp(wheelTransforms[0].position,
                hit.point + transform.up * (FrontLeftWheel.suspensionDistance + FrontLeftWheel.radius),
                Time.deltaTime * 20f);

            // Ice friction set here is blended back toward the starting stiffness by
            // ControlVehicle and by later landings.
            if (hit.transform.tag == "Ice")
            {
                SetupWheelFriction(FrontLeftWheel, iceForwardFriction, iceSidewaysFriction);
                frontLeftIceSteer = 2f;
            }
        }
        else
        {
            // With no ground, the mesh hangs at full suspension travel below the collider, or
            // above it when upside down.
            wheelTransforms[0].position = Vector3.Lerp(wheelTransforms[0].position,
                FrontLeftWheel.transform.position - transform.up * FrontLeftWheel.suspensionDistance * upright,
                Time.deltaTime * 20f);
        }

        if (Physics.Raycast(FrontRightWheel.transform.position, -transform.up, out hit,
            FrontRightWheel.suspensionDistance * 2f + FrontRightWheel.radius, wheelCastMask))
        {
            wheelTransforms[1].position = Vector3.Lerp(wheelTransforms[1].position,
                hit.point + transform.up * (FrontRightWheel.suspensionDistance + FrontRightWheel.radius),
                Time.deltaTime * 20f);

            if (hit.transform.tag == "Ice")
            {
                SetupWheelFriction(FrontRightWheel, iceForwardFriction, iceSidewaysFriction);
                frontRightIceSteer = 2f;
            }
        }
        else
        {
            wheelTransforms[1].position = Vector3.Lerp(wheelTransforms[1].position,
                FrontRightWheel.transform.position - transform.up * FrontRightWheel.suspensionDistance * upright,
                Time.deltaTime * 20f);
        }

        if (Physics.Raycast(BackLeftWheel.transform.position, -transform.up, out hit,
            BackLeftWheel.suspensionDistance * 2f + BackLeftWheel.radius, wheelCastMask))
        {
            wheelTransforms[2].position = Vector3.Lerp(wheelTransforms[2].position,
                hit.point + transform.up * (BackLeftWheel.suspensionDistance + BackLeftWheel.radius),
                Time.deltaTime * 20f);

            if (hit.transform.tag == "Ice")
            {
                SetupWheelFriction(BackLeftWheel, iceForwardFriction, iceSidewaysFriction);
                backLeftIceSteer = 2f;
            }
        }
        else
        {
            wheelTransforms[2].position = Vector3.Lerp(wheelTransforms[2].position,
                BackLeftWheel.transform.position - transform.up * BackLeftWheel.suspensionDistance * upright,
                Time.deltaTime * 20f);
        }

        if (Physics.Raycast(BackRightWheel.transform.position, -transform.up, out hit,
            BackRightWheel.suspensionDistance * 2f + BackRightWheel.radius, wheelCastMask))
        {
            wheelTransforms[3].position = Vector3.Lerp(wheelTransforms[3].position,
                hit.point + transform.up * (BackRightWheel.suspensionDistance + BackRightWheel.radius),
                Time.deltaTime * 20f);

            if (hit.transform.tag == "Ice")
            {
                SetupWheelFriction(BackRightWheel, iceForwardFriction, iceSidewaysFriction);
                backRightIceSteer = 2f;
            }
        }
        else
        {
            wheelTransforms[3].position = Vector3.Lerp(wheelTransforms[3].position,
                BackRightWheel.transform.position - transform.up * BackRightWheel.suspensionDistance * upright,
                Time.deltaTime * 20f);
        }

        if (FrontLeftWheel.rpm >= 0)
        {
            // The steering scale shrinks as EngineRPM rises: 1800 gives 0.5, and from 3240 upward
            // it stays at the 0.1 floor; front wheels turn opposite to the back ones, which turn
            // half as far.
            float toSteer = Mathf.Clamp(1f - Mathf.Clamp01(Mathf.Abs(EngineRPM) / 3600f), .1f, 1f);
            FrontLeftWheel.steerAngle = -(STEER_ADJUSTMENT_FACTOR * GameManager.Instance.steer * toSteer * frontLeftIceSteer);
            FrontRightWheel.steerAngle = -(STEER_ADJUSTMENT_FACTOR * GameManager.Instance.steer * toSteer * frontRightIceSteer);
            BackLeftWheel.steerAngle = STEER_ADJUSTMENT_FACTOR * GameManager.Instance.steer * toSteer * frontLeftIceSteer * .5f;
            BackRightWheel.steerAngle = STEER_ADJUSTMENT_FACTOR * GameManager.Instance.steer * toSteer * frontRightIceSteer * .5f;
        }
        else
        {
            // While the front-left wheel rolls backward, angles are fixed at half size with no rpm
            // reduction.
            FrontLeftWheel.steerAngle = -(STEER_ADJUSTMENT_FACTOR * GameManager.Instance.steer * frontLeftIceSteer) * .5f;
            FrontRightWheel.steerAngle = -(STEER_ADJUSTMENT_FACTOR * GameManager.Instance.steer * frontRightIceSteer) * .5f;
            BackLeftWheel.steerAngle = STEER_ADJUSTMENT_FACTOR * GameManager.Instance.steer * frontLeftIceSteer * .5f;
            BackRightWheel.steerAngle = STEER_ADJUSTMENT_FACTOR * GameManager.Instance.steer * frontRightIceSteer * .5f;
        }
	}


	/// <summary>
	/// Changes gear only when EngineRPM leaves the MinEngineRPM–MaxEngineRPM band, using the
	/// front-left wheel rpm; if no gear matches, CurrentGear stays as it is.
	/// </summary>
	private void ShiftGears()
	{
		// перключение передачи вверх
		int AppropriateGear =CurrentGear;
		
		if ( EngineRPM >= MaxEngineRPM ) {
			AppropriateGear = CurrentGear;
			for ( int i = 0; i < GearRatio.Length; i ++ ) {
				// Upshift picks the lowest gear that drops the engine under the maximum: ratios
				// {4, 2, 1} at 800 rpm give 3200 and then 1600, so gear 1.
				if ( FrontLeftWheel.rpm * GearRatio[i] < MaxEngineRPM ) {
					AppropriateGear = i;
					break;
				}
			}
			CurrentGear = AppropriateGear;
		}
		
		if ( EngineRPM <= MinEngineRPM ) {
			AppropriateGear = CurrentGear;
			for ( int j = GearRatio.Length-1; j >= 0; j -- ) {
				// Downshift picks the highest gear that lifts the engine over the minimum: at 600
				// rpm, ratio 1 gives 600 and ratio 2 gives 1200, so gear 1.
				if ( FrontLeftWheel.rpm * GearRatio[j] > MinEngineRPM )  {
					AppropriateGear = j;
					break;
				}
			}
			CurrentGear = AppropriateGear;
		}
		
	}

	/// <summary>
	/// Plays the brake sound and marks the brake as held; the torque is set in Brake or FullStop.
	/// </summary>
	public void PressBrake()
	{
		SoundManager.Instance.PlaySound("brakes", gameObject);
		SoundManager.Instance.StopLoopedSound();
		playingSound = false;
		brakePressed = true;
	}

	/// <summary>
	/// Applies 140 × brakePower to all wheels before ramping brakePower, so the torque lags one
	/// call and reaches 140 after about one second.
	/// </summary>
	private void Brake()
	{
		
		FrontLeftWheel.brakeTorque = 140f*brakePower;
		FrontRightWheel.brakeTorque = 140f*brakePower;
		BackLeftWheel.brakeTorque = 140f*brakePower;
		BackRightWheel.brakeTorque = 140f*brakePower;
		brakePower = Mathf.MoveTowards(brakePower, 1f, Time.deltaTime);
		// Gear 1 until brakePower passes 0.5, then gear 0.
		CurrentGear =  Mathf.RoundToInt( Mathf.Lerp(1,0,brakePower) );
		
		
		// Removes one particle system from each trail holder per call while the right holder still
		// has one.
		if ( trailHolderRight.gameObject.GetComponentInChildren<ParticleSystem>() != null  ) {
			Destroy( trailHolderRight.gameObject.GetComponentInChildren<ParticleSystem>() );
			Destroy( trailHolderLeft.gameObject.GetComponentInChildren<ParticleSystem>() );
		}
	}
	
	/// <summary>
	/// Uses the current brakePower without ramping it; after ReleaseBrake that is 0, which gives
	/// zero brake torque.
	/// </summary>
	public void FullStop()
	{
		FrontLeftWheel.brakeTorque = 140f*brakePower;
		FrontRightWheel.brakeTorque = 140f*brakePower;
		BackLeftWheel.brakeTorque = 140f*brakePower;
		BackRightWheel.brakeTorque = 140f*brakePower;
		CurrentGear =  0;
		
		if ( trailHolderRight.gameObject.GetComponentInChildren<ParticleSystem>() != null  ) {
			Destroy( trailHolderRight.gameObject.GetComponentInChildren<ParticleSystem>() );
			Destroy( trailHolderLeft.gameObject.GetComponentInChildren<ParticleSystem>() );
		}
	}

    /// <summary>
    /// offset is in the checkpoint's local space; the next respawn uses this pose.
    /// </summary>
    public void CheckpointSave(Transform chk, Vector3 offset)
    {
        savePoint = chk.TransformPoint(offset);
        saveRot = chk.rotation;
    }

    /// <summary>
    /// amount is per second; its sign flips with the direction of EngineRPM, and the front and back
    /// wheels move in opposite directions, each clamped to ±max.
    /// </summary>
    public void AddWheelTurnSpin(float amount, float max)
    {
        amount *= Time.deltaTime;
        if (EngineRPM > 0)
        {
            FrontLeftWheel.steerAngle += amount;
            FrontRightWheel.steerAngle += amount;
            BackLeftWheel.steerAngle -= amount;
            BackRightWheel.steerAngle -= amount;
        }
        else
        {
            FrontLeftWheel.steerAngle -= amount;
            FrontRightWheel.steerAngle -= amount;
            BackLeftWheel.steerAngle += amount;
            BackRightWheel.steerAngle += amount;
        }
        FrontLeftWheel.steerAngle = Mathf.Clamp(FrontLeftWheel.steerAngle, -max, max);
        FrontRightWheel.steerAngle = Mathf.Clamp(FrontRightWheel.steerAngle, -max, max);
        BackLeftWheel.steerAngle = Mathf.Clamp(BackLeftWheel.steerAngle, -max, max);
        BackRightWheel.steerAngle = Mathf.Clamp(BackRightWheel.steerAngle, -max, max);
    }

    /// <summary>
    /// Copies only stiffness into the collider's existing curves; below speed 5 the forward
    /// stiffness is multiplied by ten, so the ice value 0.001 becomes 0.01.
    /// </summary>
    public void SetupWheelFriction(WheelCollider col, WheelFrictionCurve forward, WheelFrictionCurve sideways)
    {
        WheelFrictionCurve thiswfc = col.sidewaysFriction;
        thiswfc.stiffness = sideways.stiffness;
        col.sidewaysFriction = thiswfc;

        thiswfc = col.forwardFriction;
        thiswfc.stiffness = forward.stiffness;
        if (rigidbody.velocity.magnitude < 5)
        {
            thiswfc.stiffness *= 10;
        }
        col.forwardFriction = thiswfc;
    }

	/// <summary>
	/// Returns all wheels to the holding torque and resets the brake ramp.
	/// </summary>
	public void ReleaseBrake()
	{
		FrontLeftWheel.brakeTorque = DEFAULT_BRAKE_TORQUE;
		FrontRightWheel.brakeTorque = DEFAULT_BRAKE_TORQUE;
		BackLeftWheel.brakeTorque = DEFAULT_BRAKE_TORQUE;
		BackRightWheel.brakeTorque = DEFAULT_BRAKE_TORQUE;
		brakePower = 0f;
		brakePressed = false;
	}
	
	public float GetRPM() { return EngineRPM; }
	
	/// <summary>
	/// Lowers the volume by 0.05 per frame until it is at or below 0.1, then restores the starting
	/// volume and stops the source.
	/// </summary>
	private IEnumerator StopSoundCoroutine()
	{
		float volumeStart = audioSource.volume;
		
		do {
			audioSource.volume -= 0.05f;
			yield return null;
		}while(audioSource.volume > 0.1f);
		
		audioSource.volume = volumeStart;
		audioSource.Stop();
	}
	
	/// <summary>
	/// Stops the source only when a source exists and the NGUI sound volume is above zero.
	/// </summary>
	public void StopSound()
	{
		if ( audioSource != null ) {
			if ( NGUITools.soundVolume > 0 ) {
				audioSource.Stop();
			}
		}
	}

    /// <summary>
    /// Queues a teleport to savePoint after time seconds and turns off the physics protector until
    /// Update brings the car back.
    /// </summary>
    public void Respawn(float time)
    {
        respawnTimer = Time.time + time;
        respawnQueue = true;
        physProtector.enabled = false;
    }
	
#region Vehicle Control-ish Logic
	
	/// <summary>
	/// Управляет всей логикой машины. Запускается из Update()
	/// </summary>
	private void ControlVehicle()
	{
        // Cleared every call; only the two skid branches below turn it on.
        backLight.enabled = false;
        // The material follows the wheelState from the previous call.
        if (lastWheelState != wheelState)
        {
            lastWheelState = wheelState;
            for (int i = 0; i < wheelTransforms.Length; i++)
            {
                if (wheelState)
                    wheelTransforms[i].renderer.material = fastWheels;
                else
                    wheelTransforms[i].renderer.material = initialWheels;
            }
        }

        // подсчет текущих оборотов двигателя
        EngineRPM = (FrontLeftWheel.rpm + FrontRightWheel.rpm + BackLeftWheel.rpm + BackRightWheel.rpm) / 4f * GearRatio[CurrentGear];

        if (EngineRPM > 1000)
            wheelState = true;
        else wheelState = false;

        for (int i = 0; i < wheelTransforms.Length; i++)
        {
            // EngineRPM 1000 turns the meshes 800° per second.
            wheelTransforms[i].Rotate(Vector3.right * EngineRPM * .8f * Time.deltaTime, Space.Self);
        }
		
		// звук двигателя
		if (Singleton<GameManager>.Instance.accelerating
		    || (Singleton<GameManager>.Instance.nitro && nitro > 0f))
		{
            // soundState is -1 at the start and after leaving the action phase, so the first frame
            // always starts one engine track, and a track restarts only when the state changes.
            if (soundState != 1)
            {
                SoundManager.Instance.PlayMusic("engine_accelerate", (Singleton<GameManager>.Instance.soundVolume));
                soundState = 1;
            }

		}
		else if (FrontLeftWheel.rpm > 1)
		{
            if (soundState != 2)
            {
                // Plays while the front-left wheel still turns forward faster than 1 rpm with no
                // throttle.
                SoundManager.Instance.PlayMusic("engine_slowdown", (Singleton<GameManager>.Instance.soundVolume));
                soundState = 2;
            }
		}
		else
		{
            if (soundState != 0)
            {
                // The idle loop is played at twice the game sound volume.
                SoundManager.Instance.PlayMusic("engine_loop", (Singleton<GameManager>.Instance.soundVolume) * 2f);
                soundState = 0;
            }

		}

        // Pitch is 0.6 at rest, about 0.93 at 1400 wheel rpm and about 1.27 at 2800.
        SoundManager.Instance.UpdateMusicPitch(0.6f + Mathf.Abs(FrontLeftWheel.rpm/ MaxWheelRPM/ 3f));

        // при высоких передачах используется алгоритм стабилизации автомобиля
        bool wheelieAssist = Singleton<GameManager>.Instance.wheelie && groundFlag >= 2;

        // groundFlag here is the count from the previous frame's CheckAir.
        if (wheelieAssist)
        {
            // A velocity change of 0.2 upward at each front wheel, every frame the assist is on.
            rigidbody.AddForceAtPosition(FrontLeftWheel.transform.up * .2f, FrontLeftWheel.transform.position, ForceMode.VelocityChange);
            rigidbody.AddForceAtPosition(FrontRightWheel.transform.up * .2f, FrontRightWheel.transform.position, ForceMode.VelocityChange);

            BackLeftWheel.motorTorque = EngineTorque / 2;    // нагоняем скорость в направлении автомобиля
            BackRightWheel.motorTorque = EngineTorque / 2;
            // The forced gear can be changed again by ShiftGears later in this call.
            CurrentGear = 1;

            
            if (BackLeftWheel.rpm > MaxWheelRPM*  Mathf.Clamp(nitroMP, 1f, 2f) || BackRightWheel.rpm < -MaxWheelRPM * Mathf.Clamp(nitroMP, 1f, 2f))
            {
                BackLeftWheel.motorTorque = 0;
                BackRightWheel.motorTorque = 0;
            }
        }

        // An ungrounded wheel counts as fully extended (1).
        float fl = 1f;
        float fr = 1f;
        float bl = 1f;
        float br = 1f;

        WheelHit hit;
        bool grounded = FrontLeftWheel.GetGroundHit(out hit);
        if (grounded)
        {
            Vector3 v = FrontLeftWheel.transform.InverseTransformPoint(hit.point);
            // Ground depth below the wheel minus the radius, over the suspension travel: 0 is
            // fully compressed and 1 fully extended.
            fl = (-v.y - FrontLeftWheel.radius) / FrontLeftWheel.suspensionDistance;
        }
        grounded = FrontRightWheel.GetGroundHit(out hit);
        if (grounded)
        {
            Vector3 v = FrontRightWheel.transform.InverseTransformPoint(hit.point);
            fr = (-v.y - FrontRightWheel.radius) / FrontRightWheel.suspensionDistance;
        }
        grounded = BackLeftWheel.GetGroundHit(out hit);
        if (grounded)
        {
            Vector3 v = BackLeftWheel.transform.InverseTransformPoint(hit.point);
            bl = (-v.y - BackLeftWheel.radius) / BackLeftWheel.suspensionDistance;
        }
        grounded = BackRightWheel.GetGroundHit(out hit);
        if (grounded)
        {
            Vector3 v = BackRightWheel.transform.InverseTransformPoint(hit.point);
            br = (-v.y - BackRightWheel.radius) / BackRightWheel.suspensionDistance;
        }
        // With fl = bl = 0.2 and fr = br = 0.8 the shift is (0.6 + 0.6) / 2 × 5 = 3 units toward
        // local right, the side with the more extended wheels.
        Vector3 centerTemp = initialCOM + Vector3.right * (fr - fl + (br - bl)) / 2f * 5f;

        Debug.DrawRay(transform.TransformPoint(centerTemp) + transform.up*2, transform.forward, Color.red);
        // Eased at 5 × deltaTime; in the air Update resets the center of mass after this call.
        rigidbody.centerOfMass = Vector3.Lerp(rigidbody.centerOfMass, centerTemp, Time.deltaTime * 5);
        Debug.DrawRay(transform.TransformPoint(centerTemp), transform.forward * 2, Color.magenta);
        // поворот колес
        wheelTransforms[0].parent.rotation = transform.rotation* Quaternion.AngleAxis(FrontLeftWheel.steerAngle, transform.up);
        // Both front meshes follow the front-left steer angle.
        wheelTransforms[1].parent.rotation = transform.rotation* Quaternion.AngleAxis(FrontLeftWheel.steerAngle, transform.up);
        // Back mesh angles are clamped to ±120° for display only.
        wheelTransforms[2].parent.rotation = transform.rotation * Quaternion.AngleAxis(Mathf.Clamp(BackLeftWheel.steerAngle, -120, 120), transform.up);
        wheelTransforms[3].parent.rotation = transform.rotation * Quaternion.AngleAxis(Mathf.Clamp(BackRightWheel.steerAngle, -120, 120), transform.up);

        // Runs after EngineRPM was computed at the top of this call.
        ShiftGears();
        // счетчик звука (стоит ли играть?)
        soundTimer += Time.deltaTime;

        // фрикцион управляемых колес
        WheelFrictionCurve wfc = FrontLeftWheel.forwardFriction;
        // Forward grip recovers at a rate of deltaTime per frame only while lastAir is false.
        if (!lastAir)
        {
            wfc.stiffness = Mathf.Lerp(wfc.stiffness, initialForwardFriction.stiffness, Time.deltaTime);
            FrontLeftWheel.forwardFriction = wfc;
            FrontRightWheel.forwardFriction = wfc;
            BackLeftWheel.forwardFriction = wfc;
            BackRightWheel.forwardFriction = wfc;
        }
        wfc = FrontLeftWheel.sidewaysFriction;
        // Sideways grip recovers only when all four wheels have zero brake torque, which this call
        // sets only in the two drive branches.
        if (FrontLeftWheel.brakeTorque + FrontRightWheel.brakeTorque + BackLeftWheel.brakeTorque + BackRightWheel.brakeTorque <= 0)
        {
            wfc.stiffness = Mathf.Lerp(wfc.stiffness, initialSidewaysFriction.stiffness, Time.deltaTime * .5f);
            FrontLeftWheel.sidewaysFriction = wfc;
            FrontRightWheel.sidewaysFriction = wfc;
            BackLeftWheel.sidewaysFriction = wfc;
            BackRightWheel.sidewaysFriction = wfc;
        }
		
		// если стоит разрешение на регулировку скорости и игрок не тормозит или нитро нажали
		if ( Singleton<GameManager>.Instance.accelerating 
		    || (Singleton<GameManager>.Instance.nitro && nitro > 0f))
		{
            // Nitro drains at 0.3 per second, so a full tank lasts about 3.3 s.
            if (Singleton<GameManager>.Instance.nitro)
            {
                if (nitro > 0f)
                {
                    nitro = Mathf.MoveTowards(nitro, 0, Time.deltaTime * .3f);
                    nitroMP = 5f;
                    for (int e = 0; e < nitroParticles.Length; e++)
                    {
                        if (nitroParticles[e].isStopped)
                        {
                            nitroParticles[e].Play();
                        }
                    }
                }
                else
                {
                    nitroMP = 1;
                    // Checks only the first particle system to decide whether to stop them all, so
                    // nitroParticles must not be empty.
                    if (nitroParticles[0].isPlaying)
                    {
                        for (int e = 0; e < nitroParticles.Length; e++)
                        {
                            nitroParticles[e].Stop();
                        }
                    }
                }
            }
            else
            {
                nitroMP = 1;
                for (int e = 0; e < nitroParticles.Length; e++) nitroParticles[e].Stop();
            }
            // Если машинка медленно стоит - сбрасывать ее алгоритмом, если стоит в воздухе - тоже
            float magnitude = rigidbody.velocity.magnitude;
            // In any of the stuck cases below, the countdown stops being pushed forward; after
            // about 1 s Respawn(0.2) fires, and the next one cannot fire for another 1.5 s.
            magnitudeTimerLeft = lastMagnitudeTimer - Time.time;
            if (magnitude <= .2f)
            {
                if (lastMagnitudeTimer < Time.time)
                {
                    lastMagnitudeTimer = Time.time + 1.5f;
                    Respawn(.2f);
                }
            }
            else if (groundFlag < 4 && magnitude <=2)
            {
                if (lastMagnitudeTimer < Time.time)
                {
                    lastMagnitudeTimer = Time.time + 1.5f;
                    Respawn(.2f);
                }
            }
            // если машина в тупике или перевернулась - resetim.)
            else if (Vector3.Dot(transform.up, Vector3.up) < 0 && groundFlag == 0 && 
                rigidbody.angularVelocity.magnitude < 1f && magnitude <= 2f)
            {
                if (lastMagnitudeTimer < Time.time)
                {
                    lastMagnitudeTimer = Time.time + 1.5f;
                    Respawn(.2f);
                }
            }
            else
            {
                // Moving normally keeps the deadline 1 s ahead.
                lastMagnitudeTimer = Time.time + 1f;
            }

			// очистка поворота камеры от действий игрока
			Camera.mainCamera.GetComponent<SmoothFollow>().userRotationY = 0;
			
			// проверка и запуск эффекта протектора если двигатель вышел на нужные обороты и экран разрешен
			if ( FrontLeftWheel.rpm > 20 && EffectManager.IsEffectPlaying(GameManager.Instance.prefabs.fxTrail, trailHolderRight) == false )
			{
				// Starts the trail effect on both holders when the front-left wheel passes 20 rpm
				// and the right holder has none playing.
				EffectManager.PlayEffect(GameManager.Instance.prefabs.fxTrail, trailHolderRight);
				EffectManager.PlayEffect(GameManager.Instance.prefabs.fxTrail, trailHolderLeft);
			}


			// в зависимости от передачи управляем вращением колес "вперед-назад"
			if (Singleton<GameManager>.Instance.currentGear == 0)
			{
				// Front torque is EngineTorque × nitroMP / ratio and back torque is 30% of it: 300
				// with ratio 2 gives 150 and 45, or 750 and 225 with nitro.
				FrontLeftWheel.motorTorque = EngineTorque  *nitroMP / GearRatio[CurrentGear];
				FrontRightWheel.motorTorque = EngineTorque  * nitroMP / GearRatio[CurrentGear];
                BackLeftWheel.motorTorque = EngineTorque * nitroMP / GearRatio[CurrentGear] * .3f;
				BackRightWheel.motorTorque = EngineTorque  * nitroMP / GearRatio[CurrentGear] * .3f;

                if (FrontLeftWheel.rpm < 0)
                {
                    // Driving forward while still rolling backward slides the rear: at -300 rpm
                    // with a steer angle of 4° or more, stiffness sits halfway between the
                    // starting value and 0.04.
                    wfc.stiffness = Mathf.Lerp(initialSidewaysFriction.stiffness, 0.04f, -FrontLeftWheel.rpm / 600f * Mathf.Clamp01(Mathf.Abs(FrontLeftWheel.steerAngle/4f)));
                    FrontLeftWheel.sidewaysFriction = wfc;
                    FrontRightWheel.sidewaysFriction = wfc;
                    BackLeftWheel.sidewaysFriction = wfc;
                    BackRightWheel.sidewaysFriction = wfc;
                    BackLeftWheel.brakeTorque = 60;
                    BackRightWheel.brakeTorque = 60;
                    backLight.enabled = true;
                }
                else
                {
                    BackLeftWheel.brakeTorque = BackRightWheel.brakeTorque = FrontLeftWheel.brakeTorque = FrontRightWheel.brakeTorque = 0;
                }
				// воспроизведение звуков двигателя
				if ( playingSound==false )
				{
					playingSound = true;
					
					// note - это важно! тип играемого звука - isForwardGear или нет
					soundGear = 0;
				}
				else
				{
					if (soundGear == 1)
					{
						SoundManager.Instance.StopLoopedSound();
						playingSound = false;
					}	
				}
                
				// Camera indices 3 and 4 are the reverse views; moving forward returns them to 0
				// and 1.
				if (FrontLeftWheel.rpm >= 0)
				{
					if (Singleton<GameManager>.Instance.GetCurrentCameraIndex() == 3)
					{
						Singleton<GameManager>.Instance.SetCurrentCameraIndex(0);
						Camera.mainCamera.GetComponent<SmoothFollow>().target = vehicle.cameraTarget.transform;
						Camera.mainCamera.transform.parent = null;
					}
					else if (Singleton<GameManager>.Instance.GetCurrentCameraIndex() == 4)
					{
						Singleton<GameManager>.Instance.SetCurrentCameraIndex(1);
						Camera.mainCamera.GetComponent<SmoothFollow>().target = null;
						Camera.mainCamera.transform.position = vehicle.cameraTransform2.position;
						Camera.mainCamera.transform.rotation = vehicle.cameraTransform2.rotation;
						Camera.mainCamera.transform.parent = vehicle.transform;
					}
				}
				// Re-arms the one-shot skid sound for the next reverse brake.
				brakeSoundPlayed = false;
			}
			else
			{
                if (FrontLeftWheel.rpm > 0)
                {
                    wfc = FrontLeftWheel.sidewaysFriction;
                    // Reverse selected while rolling forward skids: EngineRPM 200 with a steer
                    // angle of 4° or more halves the sideways stiffness, and the rear brakes get
                    // 200.
                    wfc.stiffness = Mathf.Lerp(initialSidewaysFriction.stiffness, 0f, EngineRPM / 400f * Mathf.Clamp01(Mathf.Abs(FrontLeftWheel.steerAngle / 4f)));
                    FrontLeftWheel.sidewaysFriction = wfc;
                    FrontRightWheel.sidewaysFriction = wfc;
                    BackLeftWheel.sidewaysFriction = wfc;
                    BackRightWheel.sidewaysFriction = wfc;
                    BackLeftWheel.brakeTorque = 200;
                    BackRightWheel.brakeTorque = 200;
                    backLight.enabled = true;
                    if (!lastAir)
                    {
                        leftTrail.transform.position = leftTrailParent.TransformPoint(leftTrailPos);
                        rightTrail.transform.position = rightTrailParent.TransformPoint(rightTrailPos);
                    }
                    // Plays once per skid, when the right front wheel spins at 200 rpm or more and
                    // both front wheels are grounded.
                    if (FrontRightWheel.rpm >= 200 && !brakeSoundPlayed && 
                        FrontRightWheel.isGrounded && FrontLeftWheel.isGrounded)
                    {
                        SoundManager.Instance.PlaySound("brakes", gameObject);
                        SoundManager.Instance.StopLoopedSound();
                        brakeSoundPlayed = true;
                    }
                }
				else
				{
					BackLeftWheel.brakeTorque = BackRightWheel.brakeTorque = FrontLeftWheel.brakeTorque = FrontRightWheel.brakeTorque = 0;
				}
				
				// Reverse torque is EngineTorque / ratio × -0.6 at the front and × -0.2 at the
				// back: 300 with ratio 2 gives -90 and -30.
				FrontLeftWheel.motorTorque = EngineTorque/ GearRatio[CurrentGear]* -.6f * nitroMP;
				FrontRightWheel.motorTorque = EngineTorque/ GearRatio[CurrentGear]* -.6f * nitroMP;
                BackLeftWheel.motorTorque = EngineTorque / GearRatio[CurrentGear] * -.2f * nitroMP;
                BackRightWheel.motorTorque = EngineTorque / GearRatio[CurrentGear] * -.2f * nitroMP;
                
				// аналогично, при вращении в обратную сторону


                    if (FrontLeftWheel.rpm < 0)
                    {
                        // Once the car actually rolls backward, cameras 0 and 1 switch to their
                        // reverse views 3 and 4.
                        if (Singleton<GameManager>.Instance.GetCurrentCameraIndex() == 0)
                        {
                            Singleton<GameManager>.Instance.SetCurrentCameraIndex(3);
                            Camera.mainCamera.GetComponent<SmoothFollow>().target = vehicle.cameraTargetReverse.transform;
                            Camera.mainCamera.transform.parent = vehicle.transform;
                        }
                        else if (Singleton<GameManager>.Instance.GetCurrentCameraIndex() == 1)
                        {
                            Singleton<GameManager>.Instance.SetCurrentCameraIndex(4);
                            Camera.mainCamera.GetComponent<SmoothFollow>().target = vehicle.cameraTargetReverse.transform;
                            Camera.mainCamera.transform.parent = vehicle.transform;
                        }
                    }
			}
            // Torque is cut beyond ±1400 front-left rpm, or ±2800 with nitro, since nitroMP 5 is
            // clamped to 2.
            if (FrontLeftWheel.rpm > MaxWheelRPM * Mathf.Clamp(nitroMP, 1f, 2f) || FrontLeftWheel.rpm < -MaxWheelRPM * Mathf.Clamp(nitroMP, 1f, 2f))
            {
                FrontLeftWheel.motorTorque = 0;
                FrontRightWheel.motorTorque = 0;
                BackLeftWheel.motorTorque = 0;
                BackRightWheel.motorTorque = 0;
            }
		}
		else
		{
            // With no throttle, the looped sound stops once the front-left wheel is almost still,
            // between 0 and ±20 rpm.
            if ((FrontLeftWheel.rpm > 0 && FrontLeftWheel.rpm < MinWheelRPMForSound) ||
                (FrontLeftWheel.rpm < 0 && FrontLeftWheel.rpm > -MinWheelRPMForSound))
            {
                SoundManager.Instance.StopLoopedSound();
                playingSound = false;
            }
			FrontLeftWheel.brakeTorque = DEFAULT_BRAKE_TORQUE;
			BackLeftWheel.brakeTorque = DEFAULT_BRAKE_TORQUE;
			FrontRightWheel.brakeTorque = DEFAULT_BRAKE_TORQUE;
			BackRightWheel.brakeTorque = DEFAULT_BRAKE_TORQUE;
			
			// отжали газ!
			FrontLeftWheel.motorTorque = 0f;
			FrontRightWheel.motorTorque = 0f;
			BackLeftWheel.motorTorque = 0f;
			BackRightWheel.motorTorque = 0f;
            nitroMP = 1f;
            for (int e = 0; e < nitroParticles.Length; e++) nitroParticles[e].Stop();

            // Keeps the countdown's remaining time unchanged while the throttle is off.
            lastMagnitudeTimer = Time.time + magnitudeTimerLeft;
		}
	}

    /// <summary>
    /// Counts grounded wheels into groundFlag, advances airTimer and wheelieTimer, and returns true
    /// once airTimer passes 0.5 s.
    /// </summary>
    private bool CheckAir()
    {
        bool isInAir = false;
        groundFlag = 0;
        groundFlag += FrontLeftWheel.isGrounded ? 1 : 0;
        groundFlag += FrontRightWheel.isGrounded ? 1 : 0;
        int frontGroundFlag = groundFlag;
        wheelieFlag = 0;
        groundFlag += BackLeftWheel.isGrounded ? 1 : 0;
        groundFlag += BackRightWheel.isGrounded ? 1 : 0;

        wheelieFlag = groundFlag - wheelieFlag;

        if (groundFlag == 0)
        {
            // Air time counts only while the car moves faster than 1 and its chassis touches
            // nothing.
            if (rigidbody.velocity.magnitude > 1 && !vehicle.chassisCollision)
            {
                airTimer += Time.deltaTime;
            }
        }
        else
        {
            // With exactly one wheel down, airTimer is held, not reset.
            if (groundFlag > 1)
            {
                airTimer = 0f;
            }
        }

        

        // Both front wheels are up and two wheels are grounded, so both back wheels carry the car;
        // the timer runs only above speed 3.
        if (frontGroundFlag == 0 && wheelieFlag == 2)
        {
            if (rigidbody.velocity.magnitude > 3)
            {
                wheelieTimer += Time.deltaTime;
            }
        }
        else
        {
            wheelieTimer = 0;
        }

        
        if (airTimer > .5f)
        {
            isInAir = true;
        }
        return isInAir;
    }

    #endregion
}
