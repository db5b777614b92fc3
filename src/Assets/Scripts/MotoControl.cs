using UnityEngine;
using System.Collections;

/// <summary>
/// Needs a child hierarchy matching the exact paths looked up in Awake (bodyRoot/... for physics,
/// root/... for bones) and a scene holding the named HUD objects; a missing name makes that lookup
/// throw in Awake.
/// </summary>
public class MotoControl : MonoBehaviour {
    /// <summary>
    /// Overwritten in Awake with the current level's scene name, before anything else runs.
    /// </summary>
    [HideInInspector]
    public string curScene = "none";

    //отображаемое имя байка
    public string text = "";

    //отображаемое описание байка
    public string desc = "";

    //идентификатор байка
    public int bikeID;

    //модель байка
    public GameObject bikeModel;

    //текущие параметры раскраски
    public int paintIndex1 = 1;    //цвет 1 массив покраски
    public int paintIndex2 = 1;    //цвет 2
    public int decalIndex = 1;     //декали
    public int rimIndex = 1;       //диски
    public int bikeNumber = 16;    //номер

    /*--Покупка/продажа юнита -------------------------------------
    --------------------------------------------------------------------------*/

    //заблокирован ли байк
    public bool isLocked = false;

    //наличие юнита у игрока
    public bool isOwned = true;

    //стоимость юнита
    public int cost = 1000;

    //стоимость улучшения мощности
    public int upgPowerCost = 100;
    public int upgControlCost = 100;
    public int upgNitroCost = 100;

    //сила улучшения параметров на текущий момент
    public int upgPower = 0;
    public int upgControl = 0;
    public int upgNitro = 0;

    //оригинальные параметры раскраски
    public int origPaintIndex1 = 1;
    public int origPaintIndex2 = 1;
    public int origDecalIndex = 1;
    public int origRimIndex = 1;
    public int origBikeNumber = 16;

    //owned status
    public bool origIsOwned = false;
    public bool origIsLocked = false;

    //unlocked customizations
    public bool paintUnlocked = false;
    public bool decalsUnlocked = false;
    public bool rimsUnlocked = false;

    //new flags
    public bool newBike = false;
    public bool newPower = false;
    public bool newControl = false;
    public bool newNitro = false;
    public bool newPaint = false;
    public bool newDecals = false;
    public bool newRims = false;

    /*--Дополнительные параметры байка ---------------------------------------
    --------------------------------------------------------------------------*/

    //параметры jet'а
    public Color jetColor = Color.blue; //цвет

    //GUI параметры
    TextWithShadow txtTimer;
    TextWithShadow txtPlace;
    TextWithShadow txtLap;
    TextWithShadow txtScore;
    TextWithShadow txtAddScore;

    GameObject nitroFire;
    Transform nitroBar;
    LensFlare nitroFlare;

    Transform arrowOppRight;
    TextWithShadow txtOppRight;
    Transform arrowOppLeft;
    TextWithShadow txtOppLeft;

    GUITexture whitening;
    GUITexture blackening;

    //параметры колес
    public float wheelBlurSpeed = 10f;    //скорость при которой включается анимация колеса
    public Material matWheel;         //материал для обычного колеса
    public Material matWheelBlur;     //материал для колеса с блюром

    public bool useRealWheels = false;

    //звуки
    public float engineVolume = 1f;     //громкость звуков

    /*-- физика байка ----------------------------------------------------------
    --------------------------------------------------------------------------*/

    //параметры физики
    public float physMassScale = 1f;    //множитель "веса" корпуса
    /// <summary>
    /// SetParams gives each body mass × its ratio × physMassScale; with the defaults (mass 10,
    /// scale 1) that is 8 for the body, 1 for each suspension and wheel and 5 for the rider, 17 in
    /// total, because the ratios are not normalised to 1.
    /// </summary>
    public float mass = 10f;            //общий вес
    public float bodyMassRatio = 0.8f;  //коэф. доли массы корпуса относительно всей
    public float wheelMassRatio = 0.1f; //колес
    public float suspMassRatio = 0.1f;  //подвесок
    public float riderMassRatio = 0.5f; //райдера
    //жесткость осей колес
    public float backSpring = 3f;  //задняя
    public float backDamper = 3f;
    /// <summary>
    /// SetParams writes backSpring/backDamper into the rear suspension joint's angular X drive and
    /// the front values into the fork joint's linear X drive, each multiplied by physMassScale.
    /// </summary>
    public float frontSpring = 75f;//передняя
    public float frontDamper = 5f;
    //жесткость райдера на байке
    public float riderUpSpring = 100f;  //подкручивание вверх
    /// <summary>
    /// The riderUp values go to the rider joint's Y drive and the riderLean values to its Z drive,
    /// both scaled by physMassScale in SetParams.
    /// </summary>
    public float riderUpDamper = 3f;
    public float riderLeanSpring = 100f;//наклон вперед назад
    public float riderLeanDamper = 3f;
    //параметры мотора
    public float targetSpeed = 3000f;   //максимальная скорость вращения колес в град/c
    /// <summary>
    /// Scaled in place by physMassScale in SetParams; UpdateControls sets the rear drive's maximum
    /// force to gas × motorPower.
    /// </summary>
    public float motorPower = 0.5f;     //мощность мотора (множитель абсолютный)
    /// <summary>
    /// MoveTowards rates used in UpdateRPM: rpm climbs from 0 to 1 in about 0.67 s under gas and
    /// falls from 1 to 0 in 0.5 s without it.
    /// </summary>
    private float rpmAcc = 1.5f;        //скорости набора и спада оборотов
    private float rpmDecc = 2f;
    //параметры антивиллинга
    public float antiWheelieForce = 1500f; //максимальная сила, которая опускает нос в режиме антивиллинга
    /// <summary>
    /// Multiplies the slope term: with dotToFloor 0.5 the factor is 1 + clamp01(0.5 × 1.5) × 4 = 4,
    /// so full gas gives a torque of −4 × 1500 × deltaTime about Z.
    /// </summary>
    public float antiWheelieAdaptKoeff = 4f;//чем круче подъём, тем больше сила, опускающая нос
    //параметры тормоза
    public float brakePower = 1f;       //мощность тормоза
    //параметры нитро
    public float nitroPower = 5000f;    //мощность ускорителя
    /// <summary>
    /// UpdateControls drains nitroAmount by deltaTime / nitroDuration each physics step, so at 0.1
    /// a full tank lasts 0.1 s; with a 0.02 s fixed step that is 0.2 per step.
    /// </summary>
    public float nitroDuration = 0.1f;  //время работы ускорителя
    //параметры наклонов
    public float leanDist = 0.3f;       //дистанция смещения центра масс
    public float leanPower = 1500f;     //мощность наклонов
    /// <summary>
    /// Lean works as a velocity controller: the target Z angular velocity is −actualLean ×
    /// leanSpeed rad/s, and the torque is the gap to the current Z angular velocity × leanPower ×
    /// deltaTime.
    /// </summary>
    public float leanSpeed = 15f;       //скорость наклонов

    //рассогласование райдера и байка
    public Vector3 riderBodyShift = Vector3.zero;
    public Vector3 riderBodyOffsetForTweak = Vector3.zero;

    /*--Переменные для физики байка-------------------------------------------
    --------------------------------------------------------------------------*/
    Animation riderAnim;
    //эффекты
    ParticleManager partsManager;

    //райдер
    [HideInInspector]
    public Rider rider;
    //камера
    [HideInInspector]
    public CameraControl cameraControl;
    //jet
    Jet jet;
    /// <summary>
    /// The jetPos transform of the physics body; exhaust smoke is emitted from its position along
    /// its forward axis.
    /// </summary>
    Transform exhaust;

    /// <summary>
    /// Every rigidbody under this object, bodyRoot included, found once in Awake; locPos and locRot
    /// are parallel arrays of the same length.
    /// </summary>
    Rigidbody[] rigids;
    /// <summary>
    /// Filled by StoreRigidLocPos and read back by RestoreRigidLocPos, so the whole rig can be
    /// moved or turned as one piece by changing only bodyRoot.
    /// </summary>
    Vector3[] locPos;   //локальные позиции в системе bodyRoot'a для rigids
    Quaternion[] locRot; //локальные повороты в системе bodyRoot'a для rigids

    //физические компоненты
    [HideInInspector]
    public Rigidbody bodyRoot;
    [HideInInspector]
    public Rigidbody bodyWheelB;
    [HideInInspector]
    public Rigidbody bodyWheelF;
    [HideInInspector]
    public Rigidbody bodySuspB;
    [HideInInspector]
    public Rigidbody bodySuspF;
    [HideInInspector]
    public Rigidbody bodyRider;
    Vector3 bodyRiderLocPos;    //локальная позиция райдера
    [HideInInspector]
    public Transform bodyTransform;

    //визуальные компоненты
    //все скелетные кости байка     
    [HideInInspector]
    public Transform boneRoot;
    [HideInInspector]
    public Transform boneFork;
    [HideInInspector]
    public Transform boneWheelBack;
    [HideInInspector]
    public Transform boneWheelFront;
    [HideInInspector]
    public Transform boneSuspBack;
    [HideInInspector]
    public Transform boneSuspFront;

    TrailRenderer trail;
    Material trailMat;
    /// <summary>
    /// Switched between matWheel and matWheelBlur in UpdateModel according to how fast each wheel
    /// spins.
    /// </summary>
    Renderer wheelBRenderer1;
    Renderer wheelBRenderer2;
    Renderer wheelFRenderer1;
    Renderer wheelFRenderer2;

    //оригинальный меш байка
    Mesh originalMesh;

    //компоненты
    [HideInInspector]
    public Wheel wheelB;     //визуальное колесо
    [HideInInspector]
    public Wheel wheelF;     //визуальное колесо
    /// <summary>
    /// Its angular X drive is both the engine and the rear brake.
    /// </summary>
    ConfigurableJoint jointWheelB; //задняя ось
    /// <summary>
    /// Its angular X drive is used only as a brake.
    /// </summary>
    ConfigurableJoint jointWheelF; //передняя ось
    /// <summary>
    /// Its Y and Z drives hold the rider on the seat; StopAllMotors zeroes its target position.
    /// </summary>
    ConfigurableJoint jointRider;  //соединение райдера с байком
    /// <summary>
    /// Its angular X motion is Locked in normal riding and Limited after EnableFreeRotFork.
    /// </summary>
    ConfigurableJoint jointSuspF;  //подвеска вилки
    Suspension suspB;
    Suspension suspF;

    /*-- звуки ---------------------------------------------------------
       звук двигателя 
    ------------------------------------------------------------------- */
    //состояние звука двигателя
    enum engineStates {
        esIdle,                 //холостой ход

        /// <summary>
        /// esGas, esPreCut, esAfterCut and esRelease play one-shot transition clips that
        /// UpdateSounds mostly waits out before leaving, while esIdle, esWork and esCut are the
        /// only states input ever asks for.
        /// </summary>
        esGas,                  //начальный разгон
        esLow,                  //разгон на низком газу
        esMid,                  //разгон на среднем газу
        esWork,                 //разгон в общем случае

        esRelease,              //сброс оборотов без газа
        esPreCut,               //перед авторезом
        esCut,                  //авторез
        esAfterCut,             //после автореза
    }

    /// <summary>
    /// Gates UpdateSounds and exhaust smoke; SetStartAnim sets it at once or PlayStartSound sets it
    /// after its delay.
    /// </summary>
    bool engineOn = false;
    /// <summary>
    /// engineSound is bodyRoot's existing AudioSource and engineSound2 is added in Awake;
    /// UpdateSounds alternates between them so a new clip starts on one while the other fades.
    /// </summary>
    AudioSource engineSound;
    AudioSource engineSound2;
    //clips
    public AudioClip engineStart;
    public AudioClip engineIdle;
    public AudioClip enginePreCutOff;
    public AudioClip engineCutOff;
    public AudioClip engineAfterCutOff;
    //other
    public AudioClip[] engineHigh;
    /// <summary>
    /// Clips are picked with Random.Range(0, Length), so these arrays and engineHigh need at least
    /// one entry once their states are reached.
    /// </summary>
    public AudioClip[] engineAcc;
    public AudioClip[] engineRelease;
    //pitches
    public float engineIdlePitch;
    public float enginePitch;
    public float engineCutOffPitch;

    /*-- основные параметры байка ---------------------------------------
        движения байка (управление) 
        внешние параметры    
       ---------------------------------------------------------------- */
    [HideInInspector]
    public float zPos;  //оригинальная z позиция байка
    float angle;        //общий угол байка

    /// <summary>
    /// Recomputed each physics step as −(rear wheel Z spin in deg/s) / targetSpeed; not clamped, so
    /// it can go negative or above 1, and the motor only pushes while it is below 1.
    /// </summary>
    float wheelRpm;         //обороты колеса (0 .. 1)
    /// <summary>
    /// fakeWheelSpeed is set in UpdateRPM; times targetSpeed it gives the displayed rear wheel spin
    /// in deg/s in UpdateModel.
    /// </summary>
    [HideInInspector]
    public float fakeWheelSpeed;  //скорость для отображения анимации колес
    /// <summary>
    /// rpm only follows throttle input, not wheel speed; UpdateSounds compares it with wheelRpm to
    /// choose the rev-limiter sound.
    /// </summary>
    [HideInInspector]
    public float rpm;             //обороты мотора (0 .. 1)
    float overRpm;

    Vector3 bodyAngles;     //углы боди рута
    /// <summary>
    /// Copied from bodyAngles at the end of FixedUpdate; UpdateTricks counts flips from
    /// Mathf.DeltaAngle between the two, which handles the 359° to 0° wrap.
    /// </summary>
    Vector3 bodyAnglesPrev; //углы боди рута предыдущие
    Vector3 bodyAnglesSpeed; //скорость изменение углов боди рута

    /// <summary>
    /// bodyRiderStartPos is bodyRider's local position at Awake, and riderBodyOffset is recomputed
    /// each physics step in UpdateModel as the rider's offset from it.
    /// </summary>
    [HideInInspector]
    public Vector3 bodyRiderStartPos;   //начальная позиция райдера в системе байка
    [HideInInspector]
    public Vector3 riderBodyOffset;    //смещение райдера относительно начальной позиции

    /// <summary>
    /// flying means neither wheel touches; flyingTime and notFlyingTime count how long each state
    /// has lasted, and flyingPrev, copied at the end of FixedUpdate, exposes the takeoff and
    /// landing edges.
    /// </summary>
    bool flying = false;    //летит в воздухе
    float flyingTime = 0;
    float notFlyingTime = 0;
    bool flyingPrev = false;

    /// <summary>
    /// Dot of the bike's up with the ground normal under the touching wheel(s): below −0.25 on the
    /// ground crashes the bike, above 0.25 allows the anti-wheelie torque; it keeps its last value
    /// while airborne or crashed.
    /// </summary>
    float dotToFloor = 0;

    /// <summary>
    /// Both wheels touching; a false-to-true change against rollingPrev is the landing that pays
    /// out tricks in UpdateTricks.
    /// </summary>
    bool rolling = false;   //едет на обоих колесах
    bool rollingPrev = false;

    bool wheelBTouch = false;       //задняя в касании
    bool wheelBTouchPrev = false;

    bool wheelFTouch = false;       //передняя в касании
    bool wheelFTouchPrev = false;

    /// <summary>
    /// Seconds with only the rear wheel touching; past 0.1 s UpdateControls raises the rear wheel's
    /// target speed by 500 deg/s.
    /// </summary>
    float wheelieTime = 0;

    /*-- параметры нитро ---------------------------------------------
    --------------------------------------------------------------------------*/
    //состояние нитро
    [HideInInspector]
    public float nitroAmount = 0.5f;    //количество нитро в баллоне 0..1
    /// <summary>
    /// nitroAmount above is clamped to 0..1 at the start of every Update, so AddScore and cheats
    /// can push it past 1 only until the next frame.
    /// </summary>
    float inNitroTimer = 0;     //время после отключения нитро
    bool wasInNitro = false;    //был ли в прошлом кадре
    [HideInInspector]
    public bool inNitro = false;        //в режиме нитро = ускорение
    /// <summary>
    /// inFullNitro is set when a nitro press finds the tank above 0.99; it keeps the nitro flame
    /// HUD lit and lets CheckTrick start a nitro combo.
    /// </summary>
    [HideInInspector]
    public bool inFullNitro = false;    //в полном режиме нитро
    /// <summary>
    /// inNitroCombo is the slow-motion trick state: BeginNitroCombo sets it, UpdateNitroCombo fades
    /// camera and time scale, and landing, crashing or the fade running out clears it.
    /// </summary>
    [HideInInspector]
    public bool inNitroCombo = false;   //в нитрокомбо режиме

    [HideInInspector]
    public bool controlling = false;    //управление байком
    [HideInInspector]
    public bool crashed = false;        //райдер улетел
    [HideInInspector]
    public bool finished = false;       //райдер финишировал (на трассе)

    /// <summary>
    /// Counted in Crash; Finish grants the no-crash win achievement only while it is still zero and
    /// place is 1.
    /// </summary>
    int crashCount = 0;                  //количество крашей

    /// <summary>
    /// Accumulates frame time so Global.instance.CheckAchs runs about ten times a second instead of
    /// every frame.
    /// </summary>
    float achCheckTimer = 0;        //таймер вызова проверки ачивментов

    /*-- параметры заезда и оппонентов ------------------------------------
   --------------------------------------------------------------------------*/
    Transform startPos;
    float startXPos;
    float trackLength = 10;
    [HideInInspector]
    public int curLap = 1;
    /// <summary>
    /// numLaps comes from the current level in Start; lap counting in CheckCheckPoints only runs
    /// when it is above 1.
    /// </summary>
    int numLaps;
    bool lapHasPassed = false;
    /// <summary>
    /// CheckCheckPoints only counts a new lap while this is true and clears it afterwards; this
    /// class never sets it to true.
    /// </summary>
    public bool lapPassed;
    /// <summary>
    /// Whether the tracked point was past the start line last frame; starting true keeps a bike
    /// spawned past the line from counting a lap on its first frame.
    /// </summary>
    bool wasAfterStart = true;

    /// <summary>
    /// Every Checkpoint found by tag in Start; all are tested each frame against the bike's x, so
    /// their order does not matter.
    /// </summary>
    ArrayList checkpoints;
    [HideInInspector]
    public Checkpoint curCheckpoint;    //текущий чекпоинт

    /*-- Входные переменные -----------------------------------------------------
    --------------------------------------------------------------------------*/
    bool autoGas = false;   //режим автоматического газа
    bool leanDeadZone = false;    //"мертвая зона" при падении

    /// <summary>
    /// Starts at 1, and LockControls and Finish set it back to 1, so the wheels are held by the
    /// brake drives until input takes over.
    /// </summary>
    float brake = 1f;       //тормоз
    float gas = 0f;         //газ
    /// <summary>
    /// isAcc is recomputed from gas only while controlling and forced false otherwise; UpdateRPM
    /// and UpdateSounds read it.
    /// </summary>
    bool isAcc = false;     //нажата кнопка газа(только) для управления звуком
    bool wasAcc = false;
    /// <summary>
    /// Set to 1 in Update on a Fire1 press and zeroed by UpdateControls in the next physics step,
    /// so a press made between physics steps still reaches the next one.
    /// </summary>
    float nitro = 0f;       //нитро
    [HideInInspector]
    public float lean = 0f;       //наклон
    /// <summary>
    /// Up to the last four trick keys as the characters 1, 2 and 3, newest last; cleared after 0.25
    /// s without a key unless a trick is running, and right after a combo trick starts.
    /// </summary>
    string inpCombo = "";   //строка последних 4-ех нажатий

    float smoothLeanSpeed = 0;  //скорость для сглаженого наклона
    /// <summary>
    /// smoothLean follows lean through SmoothDamp with a 0.15 s smoothing time and shifts
    /// bodyRoot's centre of mass in UpdateControls.
    /// </summary>
    [HideInInspector]
    public float smoothLean = 0; //сглаженый наклон

    /// <summary>
    /// lean plus the in-air contributions of gas, brake and the idle 0.25 that UpdateControls adds
    /// before computing the lean torque.
    /// </summary>
    float actualLean = 0;   //действительный наклон

    float prevGas = 0f;
    float prevBrake = 0f;
    /// <summary>
    /// Seconds since the last combo key; CheckTrick needs at least 0.15 s of quiet before firing a
    /// combo trick and UpdateInput wipes the string after 0.25 s, so outside a trick the match
    /// window lies between those two times.
    /// </summary>
    float comboCooldown = 0f;   //таймер сброса строки комбо

    /*-- параметры трасс --------------------------------------------------------
    --------------------------------------------------------------------------*/
    [HideInInspector]
    public Vector3 curGroundPoint = Vector3.zero;
    /// <summary>
    /// curGroundPoint, curGroundNormal and curHeight come from a downward ray in FixedUpdate; the
    /// normal has its Z removed and is renormalised, and curHeight is −1 when nothing is hit within
    /// 100 units.
    /// </summary>
    [HideInInspector]
    public Vector3 curGroundNormal = Vector3.zero;
    [HideInInspector]
    public float curHeight = 0;     //высота до трассы ниже байка
    /// <summary>
    /// curJumpHeight is the highest rise above the takeoff point and curFlyLength the current
    /// forward x distance from it; both are zero on the ground or while not controlling.
    /// </summary>
    [HideInInspector]
    public float curJumpHeight = 0; //текущая высота прыжка
    [HideInInspector]
    public float curFlyLength = 0;  //текущая длина прыжка
    Vector3 flyBeginPos = Vector3.zero;

    /// <summary>
    /// On landing each exceeded threshold pays round(value × 1.5) points, so a 10 m high jump gives
    /// 15 points, which AddScore turns into 150 score.
    /// </summary>
    float bonusJumpHeight = 8f;     //высота прыжка для бонуса
    float bonusJumpLength = 40f;    //длина прыжка для бонуса

    /*-- параметры трюков -------------------------------------------------------
    --------------------------------------------------------------------------*/
    [HideInInspector]
    public bool arenaMode = false;  //режим арены
    /// <summary>
    /// trickMode makes the timer a countdown and sends the finish down the trick-mode path;
    /// tutorialMode limits nitro and tricks to the current checkpoint's task.
    /// </summary>
    [HideInInspector]
    public bool trickMode = false;  //в режиме каскадерства
    [HideInInspector]
    public bool tutorialMode = false;   //режим туториала
    /// <summary>
    /// Runs only between UnlockControls and LockControls, Finish or the countdown reaching zero.
    /// </summary>
    bool trackTimerActive = false;
    /// <summary>
    /// trackTimer counts down from the level's timerLimit in trickMode (loaded in Start, so
    /// trickMode must already be set then) and counts up otherwise.
    /// </summary>
    [HideInInspector]
    public float trackTimer = 0;    //таймер на трассе
    /// <summary>
    /// lapTimer holds trackTimer at the last lap end, so OnLapFinish gets the lap time as the
    /// difference.
    /// </summary>
    [HideInInspector]
    public float lapTimer = 0;      //таймер на заезде

    [HideInInspector]
    public int score;
    [HideInInspector]
    public int place;
    [HideInInspector]
    public int maxPlace;
    /// <summary>
    /// leadLap is cleared by SetPlace as soon as place goes above 1 and reset per lap in
    /// OnLapFinish, which grants the lead-lap achievement while it holds.
    /// </summary>
    [HideInInspector]
    public bool leadLap = true;     //лидировал в заезде

    /// <summary>
    /// inTrick, curTrick and curTrickAnim describe the animated trick now playing; EndTrick clears
    /// all three together.
    /// </summary>
    [HideInInspector]
    public bool inTrick = false;    //в трюке
    [HideInInspector]
    public Trick curTrick;          //текущий трюк
    [HideInInspector]
    public string curTrickAnim = "";//текущий анимационный трюк
    [HideInInspector]
    public int totalLandedTricks = 0;          //всего приземленных трюков
    [HideInInspector]
    public int curTrickComboCount = 0; //количество во время комбо

    /// <summary>
    /// While true, ConstraintPhysics keeps only bodyRoot's Z position and velocity fixed and stops
    /// forcing its X and Y rotation, so tricks and crashes can spin the bike.
    /// </summary>
    bool isFreeRot = false;       //байк хочет свободно вращаться

    /// <summary>
    /// rotateToAngles lerps the bike to targetAngles on a timer, rotateToAnglesAnim copies angles
    /// from the rider's animated bone, and rotateToRest marks the phase that brings the bike back
    /// upright; UpdateRotation dispatches on them.
    /// </summary>
    bool rotateToAngles = false;  //управляемый наклон байка
    bool rotateToAnglesAnim = false;
    bool rotateToAnglesFreeZ = false;   //вращение против заданного Z (например после вращения на 180)
    bool rotateToRest = false;    //выравнивания на землю
    Vector3 targetAngles = Vector3.zero;    //куда следует вращатся
    Vector3 sourceAngles = Vector3.zero;    //из каких углов вращаемся
    /// <summary>
    /// Animated Z angle seen on the previous SetBikeAngles call when Z is free, so only its change
    /// is added to the bike.
    /// </summary>
    float lastBikeRotationZAngle;   //последний угол Z анимации вращения

    bool rotateFork = false;
    float forkTargetAngle = 0;

    /// <summary>
    /// RotateToAngles adds deltaTime × angleTime to angleTimer and finishes at 1, so angleTime
    /// works as a rate: 2 completes the turn in 0.5 s.
    /// </summary>
    float angleTimer = 0;   //таймер вращения
    float angleTime = 1;    //время вращения байка

    /// <summary>
    /// travelAngle sums signed Z changes while airborne and flipCount = round(travelAngle / 360),
    /// so a turn counts once it passes half a rotation: −190° gives −1, which back-flip tricks read
    /// as one flip.
    /// </summary>
    float travelAngle;      //накопленный угол в полете
    int flipCount;          //количество флипов

    /// <summary>
    /// timeScale is the desired Time.timeScale; Update applies it every frame unless the short
    /// trick slow-down in timeSlowTimer is running.
    /// </summary>
    [HideInInspector]
    public float timeScale = 1f;    //текущий масштаб времени
    /// <summary>
    /// −1 means no combo fade; otherwise 0..1 blends camera distance, camera height and time scale
    /// in UpdateNitroCombo.
    /// </summary>
    float nitroComboFadeTimer = -1f;

    public Vector3 crashPos = Vector3.zero; //позиция краша
    /// <summary>
    /// The timers below use −1 as off and fire their action when counted down past zero.
    /// </summary>
    [HideInInspector]
    public float respawnTimer = -1f;        //таймер респавна
    float kinematicTimer = -1f;             //время при котором кинематик выключается
    float timeSlowTimer = -1f;              //таймер таймслоу
    float freeRotTimer = -1f;               //таймер отключения свободного вращения

    /// <summary>
    /// Countdowns that space out dust and exhaust particles.
    /// </summary>
    float dustTimer = 0;    //таймер для эффекта пыли от колес
    float smokeTimer = 0;   //таймер для дыма
    /// <summary>
    /// 0..1 fade of the nitro flame HUD, stepped at 4 per second.
    /// </summary>
    float nitroFireTimer = 0; //плавное вкл/выкл огня

    //-- эффекты экрана
    float whiteTimer = -1f;
    /// <summary>
    /// whiteTimer and blackTimer drive screen flashes whose alpha is timer² × 0.5 while the timer
    /// falls at 3 per second.
    /// </summary>
    float blackTimer = -1f;

    //FPS для отладки
    TextWithShadow fpsLabel;
    float fpsAccum = 0;         //fps аккумулятор
    int fpsFrames = 0;          //количество фреймов
    float fpsTimeleft;          //временной счетчик
    float fpsUpdateInterval = 0.5f; //интервал обновления fps

    /// <summary>
    /// Pose of bodyRoot at the last physics step and a one-step extrapolation from its velocities;
    /// InterpolateModel lerps the visual root between them.
    /// </summary>
    Vector3 boneRootCurPos;
    Vector3 boneRootNextPos;
    Quaternion boneRootCurRot;
    Quaternion boneRootNextRot;
    /// <summary>
    /// Stays false until UpdateModel has filled the poses once, so LateUpdate never lerps from
    /// unset values.
    /// </summary>
    bool canInterpolate = false;

    /// <summary>
    /// Displayed nitro bar fill, chasing nitroAmount through SmoothDamp over 0.25 s.
    /// </summary>
    float curNitroBarValue = 0;     //плавное значение нитробара
    float nitroBarSpeed = 0;        //скорость изменения нитробара

    /// <summary>
    /// Displayed score rising toward score; only increases are animated.
    /// </summary>
    float curTxtScore;              //плавное значение очков
    float txtScoreSpeed = 0;        //скорость изменения очков
    /// <summary>
    /// addScore sums the points of recent awards for the "+ N" popup; when addScoreTimer runs out,
    /// 1 s after the last award, the popup fades and the sum resets.
    /// </summary>
    int addScore;                   //для анимации начислений очков
    float addScoreTimer = -1f;

    /// <summary>
    /// Shared by both opponent arrows: after either arrow opens or closes, neither can open again
    /// for 1 s.
    /// </summary>
    float oppArrowTimer = -1f;      //таймер мигания оппонентов
   
    /*-- Функции мотоцикла ------------------------------------------------------
    --------------------------------------------------------------------------*/
    void Awake()
    {
        // Requires Global.instance with a current level; the camera and HUD objects below are
        // found by exact tag or name.
        curScene = Global.instance.curLevel.scene;

        cameraControl = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraControl>();

        txtTimer = GameObject.Find("txtTimer").GetComponent<TextWithShadow>();
        txtLap = GameObject.Find("txtLap").GetComponent<TextWithShadow>();
        txtScore = GameObject .Find("txtScore").GetComponent<TextWithShadow>();
        txtAddScore = GameObject .Find("txtAddScore").GetComponent<TextWithShadow>();
        txtPlace = GameObject.Find("txtPlace").GetComponent<TextWithShadow>();
        nitroBar = GameObject.Find("nitroBar").transform;
        nitroFlare = GameObject.Find("nitroFlare").GetComponent<LensFlare>();
        nitroFire = GameObject.Find("nitroFire");
        // The nitro flame stays hidden until UpdateGUI fades it in.
        nitroFire.active = false;
        arrowOppRight = GameObject.Find("arrowOppRight").transform;
        txtOppRight = GameObject.Find("txtOppRight").GetComponent<TextWithShadow>();
        arrowOppRight.gameObject.SetActiveRecursively(false);
        arrowOppLeft = GameObject.Find("arrowOppLeft").transform;
        txtOppLeft = GameObject.Find("txtOppLeft").GetComponent<TextWithShadow>();
        arrowOppLeft.gameObject.SetActiveRecursively(false);
        whitening = GameObject.Find("whitening").GetComponent<GUITexture>();
        blackening = GameObject.Find("blackening").GetComponent<GUITexture>();

        //эффекты
        partsManager = GetComponent<ParticleManager>();

        //кэширование всех тел
        rigids = GetComponentsInChildren<Rigidbody>();
        locPos = new Vector3[rigids.Length];
        locRot = new Quaternion[rigids.Length];

        //физикс компоненты
        bodyRoot = transform.Find("bodyRoot").rigidbody;
        // Physics hierarchy expected: bodyRoot holding bodySuspBack and bodySuspFront, each
        // holding its wheel, plus bodyRider; the bone tree under root is separate and only mirrors
        // these bodies.
        bodyTransform = bodyRoot.transform;
        // zPos is the plane every body is pinned to by ConstraintPhysics.
        zPos = bodyRoot.position.z;     //зафиксировать z координату
        bodySuspB = transform.Find("bodyRoot/bodySuspBack").rigidbody;
        bodySuspF = transform.Find("bodyRoot/bodySuspFront").rigidbody;
        bodyWheelB = transform.Find("bodyRoot/bodySuspBack/bodyWheelBack").rigidbody;
        bodyWheelF = transform.Find("bodyRoot/bodySuspFront/bodyWheelFront").rigidbody;
        bodyRider = transform.Find("bodyRoot/bodyRider").rigidbody;
        bodyRiderStartPos = bodyRider.transform.localPosition;

        //визуальные компоненты
        boneRoot = transform.Find("root");

        // These bones are posed from the physics bodies in UpdateModel.
        boneFork = transform.Find("root/fork");
        boneWheelBack = transform.Find("root/suspBack/wheelBack");
        boneWheelFront = transform.Find("root/fork/suspFront/wheelFront");
        boneSuspBack = transform.Find("root/suspBack");
        boneSuspFront = transform.Find("root/fork/suspFront");

        wheelBRenderer1 = transform.Find("root/suspBack/wheelBack/wheelRear_left").renderer;
        wheelBRenderer2 = transform.Find("root/suspBack/wheelBack/wheelRear_right").renderer;
        wheelFRenderer1 = transform.Find("root/fork/suspFront/wheelFront/wheelFront_left").renderer;
        wheelFRenderer2 = transform.Find("root/fork/suspFront/wheelFront/wheelFront_right").renderer;

        // A second AudioSource with the same rolloff is added below so UpdateSounds can crossfade
        // between two sources.
        engineSound = bodyRoot.audio;
        engineSound .Stop();
        engineSound.rolloffMode = AudioRolloffMode.Logarithmic;
        engineSound.minDistance = 10;
        engineSound2 = bodyRoot.gameObject.AddComponent<AudioSource>();
        engineSound2.Stop();
        engineSound2.rolloffMode = engineSound.rolloffMode;
        engineSound2.minDistance = engineSound.minDistance;

        // wheelB and wheelF supply the inTouch flags and contact points read in FixedUpdate.
        wheelB = bodyWheelB.GetComponent<Wheel>();
        wheelF = bodyWheelF.GetComponent<Wheel>();
        jointWheelB = bodyWheelB.GetComponent<ConfigurableJoint>();
        jointWheelF = bodyWheelF.GetComponent<ConfigurableJoint>();
        jointRider = bodyRider.GetComponent<ConfigurableJoint>();
        jointSuspF = bodySuspF.GetComponent<ConfigurableJoint>();
        suspB = bodySuspB.GetComponent<Suspension>();
        suspF = bodySuspF.GetComponent<Suspension>();

        //сохранить оригинальный меш байка
        originalMesh = (boneRoot.renderer as SkinnedMeshRenderer).sharedMesh;

        //установить позиции рук и ног из байка
        transform.Find("root/fork/handR_place").position = transform.Find("bodyRoot/RiderPlace").TransformPoint(Global.instance.riderPrefab.transform.Find("handPlace_R").localPosition);
        transform.Find("root/fork/handL_place").position = transform.Find("bodyRoot/RiderPlace").TransformPoint(Global.instance.riderPrefab.transform.Find("handPlace_L").localPosition);

         transform.Find("root/footR_place").position = transform.Find("bodyRoot/RiderPlace").TransformPoint(Global.instance.riderPrefab.transform.Find("footPlace_R").localPosition);
         transform.Find("root/footL_place").position = transform.Find("bodyRoot/RiderPlace").TransformPoint(Global.instance.riderPrefab.transform.Find("footPlace_L").localPosition);

        //установить текущие параметры
        SetParams();

        //интерполяция включается после первого обновления модели
        canInterpolate = false;
    }

    // Use this for initialization
    void Start()
    {
       // Runs after every Awake; the rider must already be attached because LockControls below
       // writes its IK flags.
       InitFPS();

       // The camera follows the visual root bone rather than the physics body, so it sees the
       // interpolated pose.
       cameraControl.SetTarget(boneRoot, this);        //камера следит за рутом модели

        trackLength = GameObject.FindGameObjectWithTag("Checkpoint").transform.position.x - transform.position.x;
        startXPos = bodyTransform.position.x;  //начальная позиция
        startPos = GameObject.Find("StartPos").transform;

        // With numLaps 3 the lap text reads "1 of 3".
        numLaps = Global.instance.curLevel.numLaps;
        txtLap.SetText(curLap.ToString() + " of " + numLaps.ToString());    //обновление числа кругов на дисплее

        //поиск контрольных пунктов на трассе
        checkpoints = new ArrayList();
        GameObject[] list = GameObject.FindGameObjectsWithTag("Checkpoint");
        foreach (GameObject cp in list)
            checkpoints.Add(cp.GetComponent<Checkpoint>());

        //запустить jet
        GameObject newJet = Instantiate(Resources.Load("Jet"), bodyTransform.FindChild("jetPos").position, bodyTransform.FindChild("jetPos").rotation) as GameObject;
        // The jet is parented to the visual root so it moves with the interpolated model, while
        // its target is the physics body.
        newJet.transform.parent = boneRoot;
        jet = newJet.GetComponent<Jet>();
        jet.SetColor(jetColor);
        jet.target = bodyRoot;
        exhaust = bodyTransform.FindChild("jetPos");

        //обработать лайт
        GameObject bikeLight = GameObject.Find("bikeLight");
        // An optional scene light named bikeLight is snapped onto the bike's bikeLight_place.
        if (bikeLight)
        {
            bikeLight.transform.parent = GameObject.Find("bikeLight_place").transform;
            bikeLight.transform.localPosition = Vector3.zero;
            bikeLight.transform.localRotation = Quaternion.identity;
        }

        //эффекты экрана
       whitening.gameObject.active = false;
        blackening.gameObject.active = false;

        // The score popup starts fully transparent; AddScore fades it in.
        txtAddScore.SetColor(new Color(0f, 0f, 0f, 0f));

        // Wheels use continuous collision while riding; Crash switches them to discrete and
        // Respawn restores this.
        bodyWheelB.collisionDetectionMode = CollisionDetectionMode.Continuous;
        bodyWheelF.collisionDetectionMode = CollisionDetectionMode.Continuous;

        //запретить ввод для установки позы байкера
        LockControls();

        //установить текущий таймер с начала уровня
        if (trickMode)
            trackTimer = Global.instance.curLevel.timerLimit;

        //установить hud
        txtScore.SetText("0");
        // Shows place 1 against whatever maxPlace holds at this point.
        SetPlace(1);
    }

    /// <summary>
    /// Only "Start1" with sound enabled delays the engine: PlayStartSound is invoked 2.1 s later
    /// and turns it on; any other animation, or sound false, turns the engine on at once.
    /// </summary>
    public void SetStartAnim(string _anim, bool sound = true)
    {
        if (sound && _anim == "Start1")
            Invoke("PlayStartSound", 2.1f);//запуск двигателя

         else
            engineOn = true;

        rider.SetStartAnim(_anim);
    }

    /// <summary>
    /// Reached by name through Invoke, so the name must match; it kicks the rear down with an
    /// impulse at the rear suspension, plays the start clip and puffs five smoke particles before
    /// turning the engine on.
    /// </summary>
    public void PlayStartSound()
    {
        bodyRoot.AddForceAtPosition(-Vector3.up * 30f, bodySuspB.position, ForceMode.Impulse);
        Global.PlaySoundAtPoint(engineStart, bodyRoot.position, 1, bodyRoot.transform);

        for (int i = 0; i < 5; i++)
            partsManager.EmitSmoke(exhaust.position, exhaust.forward * Random.Range(1f, 5f));

        //включить двигатель
        engineOn = true;
    }

    /// <summary>
    /// Must run before Start, which writes the rider's IK flags in LockControls.
    /// </summary>
    public void AttachRider(Rider _rider)
    {
        rider = _rider;
        riderAnim = rider.anim;
        rider.Attach(this);
    }

    /// <summary>
    /// Scales motorPower, brakePower, nitroPower and leanPower in place, so each call multiplies
    /// them again; Awake is its only caller here.
    /// </summary>
    void SetParams()           //установить параметры байка
    {
        // Sets gravity for the whole physics scene, not just this bike.
        Physics.gravity = new Vector3(0f, -11f, 0f);
        //body rigidbody
        bodyRoot.drag = 0.0f;
        // The body's centre of mass sits at its Center child; each suspension body's centre of
        // mass is placed at its wheel's local position.
        bodyRoot.centerOfMass = bodyRoot.transform.FindChild("Center").localPosition;
        bodySuspB.centerOfMass = bodyWheelB.transform.localPosition;
        bodySuspF.centerOfMass = bodyWheelF.transform.localPosition;

        //massa
        bodyRoot.mass = mass * bodyMassRatio * physMassScale;
        bodySuspB.mass = mass * suspMassRatio * physMassScale;
        bodySuspF.mass = mass * suspMassRatio * physMassScale;
        bodyWheelB.mass = mass * wheelMassRatio * physMassScale;
        bodyWheelF.mass = mass * wheelMassRatio * physMassScale;
        bodyRider.mass = mass * riderMassRatio * physMassScale;

        //setup axis springs
        JointDrive drive = bodySuspB.GetComponent<ConfigurableJoint>().angularXDrive;
        drive.positionSpring = backSpring * physMassScale;
        drive.positionDamper = backDamper * physMassScale;

        bodySuspB.GetComponent<ConfigurableJoint>().angularXDrive = drive;
        drive = bodySuspB.GetComponent<ConfigurableJoint>().slerpDrive;
        // The rear suspension's slerp drive is switched off so only the angular X spring acts on
        // it.
        drive.mode = JointDriveMode.None;
        bodySuspB.GetComponent<ConfigurableJoint>().slerpDrive = drive;
        // Projection pulls the joint back in position and rotation when it drifts too far.
        bodySuspB.GetComponent<ConfigurableJoint>().projectionMode = JointProjectionMode.PositionAndRotation;

        drive = bodySuspF.GetComponent<ConfigurableJoint>().xDrive;
        drive.positionSpring = frontSpring * physMassScale;
        drive.positionDamper = frontDamper * physMassScale;

        bodySuspF.GetComponent<ConfigurableJoint>().xDrive = drive;
        bodySuspF.GetComponent<ConfigurableJoint>().projectionMode = JointProjectionMode.PositionAndRotation;

        //setup rider joint
        drive = jointRider.yDrive;
        drive.positionSpring = riderUpSpring * physMassScale;
        drive.positionDamper = riderUpDamper * physMassScale;

        jointRider.yDrive = drive;
        drive = jointRider.zDrive;
        drive.positionSpring = riderLeanSpring * physMassScale;
        drive.positionDamper = riderLeanDamper * physMassScale;

        jointRider.zDrive = drive;

        //params
        motorPower *= physMassScale;
        brakePower *= physMassScale;
        nitroPower *= physMassScale;
        leanPower *= physMassScale;
    }

    // Update is called once per frame
    void Update()
    {
        // Does nothing while the game is effectively paused (Time.timeScale below 0.01); the 0.1
        // slow-downs used for tricks and the cheat still run.
        if (Time.timeScale < 0.01f)
            return;

        //обработка нажатия чита таймслоу
        if (Global.instance.opCheats && Input.GetButtonDown("Timeslow"))
        {
            // Cheat toggle between full speed and 0.1; the value only becomes Time.timeScale
            // further down.
            if (timeScale > 0.9f)
                timeScale = 0.1f;
            else
                timeScale = 1.0f;
        }

        //обработка нажатия чита краша
        if (Global.instance.opCheats && Input.GetButtonDown("Crash"))
            Crash(true);

        //ограничить проценты нитро значением от нуля до единицы
        nitroAmount = Mathf.Clamp01(nitroAmount);

        //обновление внутриигрового таймера
        if (trackTimerActive)
        {
            // In trickMode the timer counts down; at zero, control and the timer stop, the run
            // counts as finished, the camera is detached and the time-up panel is shown.
            if (trickMode)
            {
                //таймер обратного отсчёта
                trackTimer -= Time.deltaTime;
                if (trackTimer <= 0f)
                {
                    trackTimer = 0;     //не меньше нуля
                    controlling = false;
                    trackTimerActive = false;
                    finished = true;

                    Global.gameCam.GetComponent<CameraControl>().SetTarget(null, null);
                    Global.menuControl.ShowTimeUpPanel();
                }
            }
            else
            {
                //таймер прямого отсчёта
                trackTimer += Time.deltaTime;
            }
        }

        //таймер обработки включения динамики моделей
        if (kinematicTimer >= 0)
        {
            // Set to 0.1 by Respawn; when it runs out the bike turns dynamic again through
            // ReleaseRespawn, unless the run has finished.
            kinematicTimer -= Time.deltaTime;
            if (kinematicTimer < 0 && !finished)
                ReleaseRespawn();
        }

        //таймер отключения свободного вращения
        if (freeRotTimer >= 0)
        {
            freeRotTimer -= Time.deltaTime;
            if (freeRotTimer < 0)
                DisableFreeRot();
        }

        //таймер таймслоу
        if (timeSlowTimer > 0)
        {
            // Counted in real seconds by dividing out Time.timeScale while holding it at 0.1, so
            // the 0.5 set in UpdateTricks lasts half a real second before the desired timeScale
            // returns.
            timeSlowTimer -= Time.deltaTime / Time.timeScale;
            Time.timeScale = 0.1f;
            if (timeSlowTimer < 0)
            {
                timeSlowTimer = -1;
                Time.timeScale = timeScale;
            }
        }
        else
        {
            // Otherwise the desired timeScale field is pushed to Time.timeScale whenever the two
            // differ.
            if (Time.timeScale != timeScale)
                Time.timeScale = timeScale;
        }

        // Called from Update, so the plane and rotation limits are reapplied once per rendered
        // frame.
        ConstraintPhysics();

        //таймер Respawn
        if (respawnTimer >= 0)
        {
            // respawnTimer is armed by StartRespawn, which the check below calls once a crashed
            // rider's body moves slower than 2 units/s; when the timer runs out DoRespawn moves
            // the bike, unless the run has finished.
            respawnTimer -= Time.deltaTime;
            if (respawnTimer < 0 && !finished)
                DoRespawn();
        }

        //запуск респавна
        if (crashed && respawnTimer < 0 && !finished)
            if (rider.body.velocity.magnitude < 2)
                StartRespawn();

        //белая вспышка
        if (whiteTimer >= 0f)
        {
            // ShowWhitening(0.5) starts at alpha 0.5, then t² × 0.5 drops it to about 0.1 at once
            // and to zero about 0.17 s later as the timer falls 3 per second.
            whiteTimer -= Time.deltaTime * 3;
            whitening.color = new Color(0f, 0f, 1f, whiteTimer * whiteTimer * 0.5f);
            if (whiteTimer < 0)
            {
                whitening.gameObject.active = false;
            }
        }

        //черная вспышка
        if (blackTimer >= 0f)
        {
            // Crash starts this at alpha 1 with timer 1, so the black screen drops to about half
            // opacity straight away and clears in about a third of a second.
            blackTimer -= Time.deltaTime * 3;
            blackening.color = new Color(0f, 0f, 0f, blackTimer * blackTimer * 0.5f);
            if (blackTimer < 0)
            {
                blackening.gameObject.active = false;
            }
        }

        //проверка выполнения ачивментов раз в 1/10 секунды
        achCheckTimer += Time.deltaTime;
        if (achCheckTimer > 1.0f / 10f)
        {
            Global.instance.CheckAchs();
            achCheckTimer = 0;
        }

        //проверка чекпоинтов
        if (!finished)
            CheckCheckPoints();

        //smoothing lean
        smoothLean = Mathf.SmoothDamp(smoothLean, lean, ref smoothLeanSpeed, 0.15f);

        //обработка входных данных
        UpdateInput();
        // Input was read just above, so the steps below see this frame's gas, brake and lean;
        // smoothLean, updated before it, feeds the centre-of-mass shift in the next physics step.
        UpdateRider();
        UpdateNitroCombo();
        UpdateEffects();    //эффекты колеса и нитро
        UpdateRPM();
        UpdateSounds();
        UpdateGUI();
        UpdateBonuses();    //обновление бонусов
        UpdateFPS();    //обновление информации о FPS
    }

    void LateUpdate()
    {
        // Runs after all Update work, placing the visual root between the last physics pose and
        // its extrapolation.
        InterpolateModel();
    }

    void FixedUpdate()
    {
        // Poses the bones from the previous step's physics results before this step's forces are
        // added.
        UpdateModel();  //обновление визуальной модели байка

        wasInNitro = inNitro;   //запомнить нитро

        // bodyAngles is read once per step and reused by MoveToAngle and the flip counter.
        bodyAngles = bodyTransform.eulerAngles;            //запомнить углы байка
        bodyAnglesSpeed = bodyAngles - bodyAnglesPrev;     //угловая cкорость байка
        wheelBTouch = wheelB.inTouch;       //касание колес
        wheelFTouch = wheelF.inTouch;
        flying = !wheelBTouch && !wheelFTouch;  //флаги касания колес

        //обновление параметров полета (длина, высота)
        if (!flyingPrev && flying)   //фиксируется начало прыжка
            flyBeginPos = bodyRoot.position;

        // Landing edge: jump records from the flight just ended pay points here without nitro;
        // height 10 and length 50 give 15 + 75 = 90 points, shown as +900.
        if (flyingPrev && !flying)       //"приземлился"
        {
            int newScore = 0;

            if (curJumpHeight > bonusJumpHeight)
                newScore += Mathf.RoundToInt(curJumpHeight * 1.5f);
            if (curFlyLength > bonusJumpLength)
                newScore += Mathf.RoundToInt(curFlyLength * 1.5f);

            if(newScore > 0) 
                AddScore(newScore, false);
        }

        //параметры полета
        if (flying)
        {
            flyingTime += Time.deltaTime;
            // Records only build up while controlling, so a flight after a crash never scores as a
            // jump.
            if (controlling)
            {
                // Length is measured along x only and never negative, so drifting backward in the
                // air records 0.
                curFlyLength = Mathf.Max(0, bodyRoot.position.x - flyBeginPos.x);
                //подсчитывается только если райдер управляем
                curJumpHeight = Mathf.Max(curJumpHeight, bodyRoot.position.y - flyBeginPos.y);
            }
            else
            {
                curFlyLength = 0f;
                curJumpHeight = 0f;
            }
            notFlyingTime = 0;
            wheelieTime = 0;
        }
        else
        {
            // On the ground the flight records are zeroed and the wheelie timer runs while only
            // the rear wheel touches.
            flyingTime = 0;
            notFlyingTime += Time.deltaTime;
            curFlyLength = 0f;
            curJumpHeight = 0f;

            //параметры вилли
            if (wheelBTouch && !wheelFTouch)
                wheelieTime += Time.deltaTime;
            else
                wheelieTime = 0;
        }

        rolling = wheelBTouch && wheelFTouch;
        // Negated so spin in the driven direction reads positive; UpdateControls only drives the
        // motor while this is below 1.
        wheelRpm = -(bodyWheelB.angularVelocity.z * Mathf.Rad2Deg) / targetSpeed;

        //рейкаст - определение высоты до ландшафта и трассы ниже
        RaycastHit hit;
        // Only colliders on layer 11 are hit by the ground rays here and in Respawn.
        int layerMask = 1 << 11; //only hit trace variable
        //после краша высота определяется по райдеру
        Vector3 rayPos = bodyRoot.position;
        // After a crash the height is measured under the rider's body instead of the bike.
        if (crashed) rayPos = rider.body.position;
        if (Physics.Raycast(rayPos, -Vector3.up, out hit, 100, layerMask))
        {
            curGroundPoint = hit.point;
            curGroundNormal = hit.normal;
            curGroundNormal.z = 0f; //только вертикальная плоскость движения
            curGroundNormal.Normalize();
            curHeight = hit.distance;
        }
        else
        {
            // No ground within 100 units: curHeight −1 flags it and curGroundNormal keeps its
            // previous value.
            curGroundPoint = Vector3.zero;
            curHeight = -1f;
        }

        if (!crashed)
        {
            leanDeadZone = false;
            // The upside-down check only runs with a wheel down; with a single wheel touching the
            // ray starts at that wheel and points at its contact point, otherwise it goes straight
            // down from the body, each 2 units long.
            if (!flying)
            {
                Vector3 rayDir = -bodyRoot.transform.up;
                Vector3 pos = bodyRoot.position;
                if (wheelBTouch && !wheelFTouch)
                {
                    pos = bodyWheelB.position;
                    rayDir = (wheelB.collPoint - bodyWheelB.position).normalized;
                }
                if (!wheelBTouch && wheelFTouch)
                {
                    pos = bodyWheelF.position;
                    rayDir = (wheelF.collPoint - bodyWheelF.position).normalized;
                }

                //orientation to floor
                if (Physics.Raycast(pos, rayDir, out hit, 2, layerMask))
                {
                    Vector3 dirToFloor = hit.normal;
                    dirToFloor.z = 0f;
                    dirToFloor.Normalize();
                    dotToFloor = Vector3.Dot(bodyTransform.up, dirToFloor);
                    // −0.25 is an angle of about 104° between the bike's up and the surface
                    // normal, so a bike rolled past vertical onto its back crashes.
                    if (!flying && dotToFloor < -0.25f)
                        Crash(false);

                    Debug.DrawLine(bodyRoot.position, bodyRoot.position + dirToFloor * 2, Color.blue);
                    Debug.DrawLine(bodyRoot.position, bodyRoot.position + bodyRoot.transform.up * 2, Color.white);
                }
            }

            //обработка входных параметров
            UpdateControls();   //принимает в себя газ, торможение, наклоны, и дальше физически правит байком
            // Controls, tricks and rotation only run while not crashed; after a crash the bike is
            // left to the physics engine.
            UpdateTricks();     //параметры трюков
            UpdateRotation();   //управляемый вращением
        }

        //--запомнить все переменные
        prevGas = gas;
        // The Prev copies must stay at the end so the edge tests in the next step compare against
        // this step.
        prevBrake = brake;

        wheelBTouchPrev = wheelBTouch;      //запомнить касания
        wheelFTouchPrev = wheelFTouch;
        flyingPrev = flying;
        rollingPrev = rolling;

        bodyAnglesPrev = bodyAngles;        //запомнить углы байка
    }

    /*-- функции отладки --------------------------------------------------
    --------------------------------------------------------------------------*/
    void InitFPS()  //найти лэйбл и обнулить счетчик
    {
        fpsLabel = GameObject.Find("txtFps").GetComponent<TextWithShadow>();
        fpsTimeleft = fpsUpdateInterval;
    }

    void UpdateFPS()   //обновить если завершен таймер
    {
        fpsTimeleft -= Time.deltaTime;
        // Time.deltaTime is scaled by Time.timeScale, so timeScale / deltaTime is real frames per
        // second: at 60 fps under a 0.1 slow-down, 0.1 / (0.1 / 60) = 60.
        fpsAccum += Time.timeScale / Time.deltaTime;
        ++fpsFrames;
        if (fpsTimeleft <= 0.0)
        {
            // Shows the average over about 0.5 s; adding the interval back instead of resetting
            // keeps the update cadence steady.
            float fps = fpsAccum / fpsFrames;
            fpsLabel.SetText(System.String.Format("{0:F2} FPS", fps));
            fpsTimeleft += fpsUpdateInterval;
            fpsAccum = 0f;
            fpsFrames = 0;
        }
    }

    void OnKeyCombo(string key)     //если добавлена клавиша комбо
    {
        comboCooldown = 0;           //обновить охлаждение
        // Keeps only the last four keys: "1231" plus "2" becomes "2312".
        if (inpCombo.Length == 4)
            inpCombo = inpCombo.Substring(1, 3) + key;   //добавить в кэш комбо новую клавишу
        else
            inpCombo = inpCombo + key;                   //добавить в кэш при условии пока длина кэша меньше 4
    }

    /// <summary>
    /// Replaces the whole combo string at once and restarts the cooldown.
    /// </summary>
    void OnSimpleCombo(string combo)
    {
        comboCooldown = 0;
        inpCombo = combo;
    }

    void UpdateInput()      //обновить входные параметры исходя из нажатых клавиш
    {
        // Restart is read even without control: Global clears its state and starts the track
        // again.
        if (Input.GetButtonDown("Restart"))
        {
            //сбросить все
            Global.instance.Clear();
            Global.instance.StartTrack();
        }

        wasAcc = isAcc;

        //пока есть управление
        if (controlling)
        {
            // One axis feeds both pedals: 0.6 gives gas 0.6 and brake 0, −0.6 gives gas 0 and
            // brake 0.6.
            float inpAxis = Input.GetAxis("Vertical");

            gas = Mathf.Clamp(inpAxis, 0, 1);            //аналоговый ввод, значения от -1 .. 1
            isAcc = gas > 0.01f;

            brake = -Mathf.Clamp(inpAxis, -1, 0);
            // With autoGas on, gas is forced to full while brake stays under 0.1; between 0.01 and
            // 0.1 both are set, and the brake block in UpdateControls then wins on the rear wheel.
            if (autoGas && brake < 0.1f)                 //если включен автогаз в настройках
                gas = 1f;

            lean = Input.GetAxis("Horizontal");     //ввод от -1 .. 1

            if (Input.GetButtonDown("Fire1"))
            {
                bool addNitro = true;
                // In the tutorial nitro is only granted at a checkpoint whose goal text is "Nitro
                // jump".
                if (tutorialMode)
                {
                    addNitro = false;
                    if (curCheckpoint && curCheckpoint.tutGoalText == "Nitro jump")
                        addNitro = true;
                    if (addNitro)
                        nitro = 1f;
                }
                else
                    nitro = 1f;             
            }

            comboCooldown += Time.deltaTime;
            // Silence longer than 0.25 s drops the combo string, but not during a trick, so keys
            // typed mid-trick can still chain.
            if (comboCooldown > 0.25f && !inTrick)
                inpCombo = ""; //очистить комбо при молчании

            if (Input.GetButtonDown("Trick1"))
                OnKeyCombo("1");

            if (Input.GetButtonDown("Trick2"))
                OnKeyCombo("2");

            if (Input.GetButtonDown("Trick3"))
                OnKeyCombo("3");
        }
        else
            isAcc = false;

        //readd nitro
        if (Global.instance.opCheats && Input.GetButtonDown("CheatBoost"))
            nitroAmount = 1;

        //cheat - толчок
        if (Global.instance.opCheats && Input.GetButtonDown("Down"))
            foreach (Rigidbody r in rigids)
                r.velocity = -bodyTransform.right * 50;

        //cheat - фиктивный финиш
        if (Global.instance.opCheats && Input.GetButtonDown("CheatFinish"))
        {
            //в режиме трюков
            if (trickMode)
            {
                // Cheat finish in trickMode forces lap 3 and a score of 100000 before finishing
                // the track; otherwise every finish checkpoint is triggered, and both paths then
                // call Finish.
                curLap = 3;
                score = 100000;
                Global.instance.FinishTrack();
            }

            else
                foreach (Checkpoint checkpoint in checkpoints)
                    if (checkpoint.isFinish)
                        checkpoint.Finish();

            Finish();
        }
    }

    void UpdateControls()       //обработка газа, тормоза, наклонов, корректировка поворотов байка
    {
        //smooth lean
        bodyRoot.centerOfMass = bodyRoot.transform.FindChild("Center").localPosition + Vector3.left * smoothLean * 0.5f;
        // The line above shifts the centre of mass by smoothLean × 0.5 along the body's local
        // left, 0.5 units at full lean; this debug line draws that shift.
        Debug.DrawLine(bodyRoot.transform.FindChild("Center").position, bodyTransform.TransformPoint(bodyRoot.centerOfMass));

        //brakes

        JointDrive frontDrive = jointWheelF.angularXDrive;

        // Front brake: a velocity drive with zero target whose strength is brake × brakePower;
        // with no brake, or once finished, the drive is off and the wheel spins freely.
        if (brake > 0.01f && !finished)
        {
            frontDrive.maximumForce = brake * brakePower;
            jointWheelF.targetAngularVelocity = Vector3.zero;
            frontDrive.mode = JointDriveMode.Velocity;
        }
        else
            frontDrive.mode = JointDriveMode.None;

        jointWheelF.angularXDrive = frontDrive;

        //engine
        JointDrive driveB = jointWheelB.angularXDrive;

        // The rear drive is both motor and brake; when gas and brake are both set the brake block
        // runs second and overrides the force and target.
        if ((gas > 0.01f || brake > 0.01f))
        {
            driveB.mode = JointDriveMode.Velocity;
            //acceleration
            if (gas > 0.01f && wheelRpm < 1)
            {
                // After 0.1 s of wheelie the target rises from 3000 to 3500 deg/s, about 52.4 to
                // 61.1 rad/s.
                float wheelieBonus = 0;
                if (wheelieTime > 0.1f)
                    wheelieBonus = 500;

                // Only updated while wheelRpm is below 1; at or past full speed the drive keeps
                // its previous force and target.
                driveB.maximumForce = gas * motorPower;
                jointWheelB.targetAngularVelocity = -Vector3.left * (targetSpeed + wheelieBonus) * Mathf.Deg2Rad;
            }

            ///brakes
            if (brake > 0.01f)
            {
                driveB.maximumForce = brake * brakePower;
                jointWheelF.targetAngularVelocity = Vector3.zero;
                jointWheelB.targetAngularVelocity = Vector3.zero;
            }
        }
        else
            driveB.mode = JointDriveMode.None;

        jointWheelB.angularXDrive = driveB;

        //anti-wheelie
        if (controlling)
        {
            // Nose-down torque applies only with the rear wheel down, gas over 0.1 and the bike
            // facing the surface (dotToFloor over 0.25); the more the bike tilts from the surface,
            // the larger koeff.
            if (wheelB.inTouch && gas > 0.1f && dotToFloor > 0.25f)       //вилли при поддержке угла к земле
            {
                float koeff = 1 + (Mathf.Clamp01(-(dotToFloor - 1) * 1.5f) * antiWheelieAdaptKoeff);
                // A negative lean weakens it in proportion to rear wheel speed: lean −1 at
                // wheelRpm 0.5 halves koeff.
                if (lean < 0f)
                    koeff = koeff * (1 - (-lean) * 1 * wheelRpm);
                Vector3 torque = new Vector3(0, 0, -gas * koeff * antiWheelieForce) * Time.deltaTime;
                bodyRoot.AddTorque(torque);
            }

            // Braking on the ground pushes the other way with half the force, 750 × deltaTime at
            // full brake.
            if (!flying && brake > 0.1f)
            {
                Vector3 torque = new Vector3(0, 0, brake * antiWheelieForce * 0.5f) * Time.deltaTime;
                bodyRoot.AddTorque(torque);
            }
        }

        //наклоны боди
        actualLean = lean;
        // In the air, gas tilts one way and brake the other unless lean already points that way,
        // and with no input at all 0.25 is added; flying with gas 1 and no lean gives actualLean
        // −1 and a target of 15 rad/s.
        if (flying && lean < 0.01f)
            actualLean -= gas;
        if (flying && lean > -0.01f)
            actualLean += brake;

        if (flying && brake < 0.01f && gas < 0.01f && Mathf.Abs(lean) < 0.01f && !inNitro)
            actualLean += 0.25f;

        // At actualLean 1 with no current spin the torque is −15 × 1500 × deltaTime about Z.
        float targetLeanSpeed = -actualLean * leanSpeed;
        float curLeanSpeed = bodyRoot.angularVelocity.z;
        float leanTorque = (targetLeanSpeed - curLeanSpeed) * leanPower;
        bodyRoot.AddTorque(new Vector3(0, 0, leanTorque) * Time.deltaTime);

        //читы
        if (Global.instance.opCheats && Input.GetButton("Jump"))
            foreach (Rigidbody body in rigids)
                body.velocity = Vector3.up * 10;

        //discret nitro
        if (inNitro)
        {
            // While active the tank drains; when it empties, nitro and full nitro both end.
            nitroAmount -= Time.deltaTime / nitroDuration;
            if (nitroAmount <= 0)
            {
                inNitro = false;
                inFullNitro = false;
            }
        }

        // A pending press starts nitro if the tank is not empty; above 0.99 it also counts as full
        // nitro.
        if (nitro > 0.5f && nitroAmount > 0)
        {
            inNitro = true;
            if (nitroAmount > 0.99f)
                inFullNitro = true;               
        }

        // The request is consumed every physics step whether or not it started nitro.
        nitro = 0;

        //apply nitro
        if (inNitro)
        {
            // Forward is −right for this body; body and rider each get nitroPower × deltaTime
            // along it.
            bodyRoot.AddForce(bodyTransform.right * -nitroPower * Time.deltaTime);
            bodyRider.AddForce(bodyTransform.right * -nitroPower * Time.deltaTime);
        }
    }            

    void StopAllMotors()
    {
        //остановка всех двигателей
        bodyRoot.centerOfMass = bodyRoot.transform.FindChild("Center").localPosition;
        // Clears the centre-of-mass lean offset, the rider joint target, both wheel drives and
        // nitro, without touching velocities.
        jointRider.targetPosition = Vector3.zero;
        JointDrive driveB = jointWheelB.angularXDrive;
        driveB.mode = JointDriveMode.None;
        jointWheelB.angularXDrive = driveB;

        JointDrive driveF = jointWheelF.angularXDrive;
        driveF.mode = JointDriveMode.None;
        jointWheelF.angularXDrive = driveF;

        inNitro = false;
        inFullNitro = false;
    }

    void ConstraintPhysics()        //уменьшение возможных степеней свободы
    {
        // Skipped while bodyRoot is kinematic, which is when Respawn is placing it.
        if (bodyRoot.isKinematic)
            return;
        // bodyRoot is always pinned to zPos with no Z velocity, even after a crash.
        bodyRoot.position = new Vector3(bodyRoot.position.x, bodyRoot.position.y, zPos);
        bodyRoot.velocity = new Vector3(bodyRoot.velocity.x, bodyRoot.velocity.y, 0f);

        // While riding normally, rotation is forced to (0, 180, z) and every other body is pinned
        // to the plane with only its local Z rotation kept; crashes and free rotation skip this so
        // the bike can tumble.
        if (!crashed && !isFreeRot)
        {
            //ограничение поворота по разным осям
            bodyRoot.transform.eulerAngles = new Vector3(0f, 180f, bodyRoot.transform.eulerAngles.z);

            //обнуление движения всех компонент
            bodyRider.velocity = new Vector3(bodyRider.velocity.x, bodyRider.velocity.y, 0f);
            bodySuspB.velocity = new Vector3(bodySuspB.velocity.x, bodySuspB.velocity.y, 0f);
            bodySuspF.velocity = new Vector3(bodySuspF.velocity.x, bodySuspF.velocity.y, 0f);
            bodyWheelB.velocity = new Vector3(bodyWheelB.velocity.x, bodyWheelB.velocity.y, 0f);
            bodyWheelF.velocity = new Vector3(bodyWheelF.velocity.x, bodyWheelF.velocity.y, 0f);

            bodyRider.position = new Vector3(bodyRider.position.x, bodyRider.position.y, zPos);
            bodySuspB.position = new Vector3(bodySuspB.position.x, bodySuspB.position.y, zPos);
            bodySuspF.position = new Vector3(bodySuspF.position.x, bodySuspF.position.y, zPos);
            bodyWheelB.position = new Vector3(bodyWheelB.position.x, bodyWheelB.position.y, zPos);
            bodyWheelF.position = new Vector3(bodyWheelF.position.x, bodyWheelF.position.y, zPos);

            bodySuspF.transform.localEulerAngles = new Vector3(0f, 0f, bodySuspF.transform.localEulerAngles.z);
            bodySuspB.transform.localEulerAngles = new Vector3(0f, 0f, bodySuspB.transform.localEulerAngles.z);
            bodyWheelB.transform.localEulerAngles = new Vector3(0f, 0f, bodyWheelB.transform.localEulerAngles.z);
            bodyWheelF.transform.localEulerAngles = new Vector3(0f, 0f, bodyWheelF.transform.localEulerAngles.z);
        }
    }

    void EnableFreeRot()            //разрешить байку свободное вращение
    {
        // Repeat calls do nothing.
        if (isFreeRot)
            return;

        Global.Log("Enable free rot");
        isFreeRot = true;
    }

    void DisableFreeRot()           //запретить свободное вращение
    {
        // Returns early when free rotation is already off, so a fork loosened only by
        // EnableFreeRotFork keeps its Limited motion.
        if (!isFreeRot)
            return;

        Global.Log("Disable free rot");
        isFreeRot = false;
        jointSuspF.angularXMotion = ConfigurableJointMotion.Locked; //запереть вращение вилки
    }

    void EnableFreeRotFork()        //даёт возможность ограниченного вращения вилки
    {
        Global.Log("Enable free rot fork");
        jointSuspF.angularXMotion = ConfigurableJointMotion.Limited;
    }

    void StopAllRigids()           //сброс всех движений компонент байка и райдера
    {
        foreach (Rigidbody rigid in rigids)
        {
            // Kinematic bodies are left as they are.
            if (!rigid.isKinematic)
            {
                rigid.velocity = Vector3.zero;
                rigid.angularVelocity = Vector3.zero;
            }
        }
    }

    /// <summary>
    /// Moves the camera and its smoothed position by the same offset as the bodies.
    /// </summary>
    void Translate(Vector3 offset)      //переместить весь байк на нужный вектор
    {
        foreach (Rigidbody rigid in rigids)
            rigid.position = rigid.position + offset;

        cameraControl.camPos = cameraControl.camPos + offset;
        cameraControl.camera.transform.position = cameraControl.camera.transform.position + offset;
    }

    public void InterpolateModel()
    {
        if (!canInterpolate)
            return;

        // Fraction of a fixed step elapsed since the last physics update, clamped to 0..1 by Lerp;
        // with fixedDeltaTime 0.02 and a frame 0.01 s after fixedTime the root sits halfway to the
        // extrapolated pose.
        float f = (Time.time - Time.fixedTime) / Time.fixedDeltaTime;

        boneRoot.position = Vector3.Lerp(boneRootCurPos, boneRootNextPos, f);
        boneRoot.rotation = Quaternion.Lerp(boneRootCurRot, boneRootNextRot, f);
    }

    //обновление визуальной модели по данным физики
    void UpdateModel()
    {
        // The root first snaps to the physics pose, then that pose and a one-step prediction from
        // linear and angular velocity are stored for InterpolateModel.
        boneRoot.localPosition = bodyTransform.localPosition;
        boneRoot.localRotation = bodyTransform.localRotation;

        boneRootCurPos = bodyTransform.position;
        boneRootNextPos = bodyTransform.position + bodyRoot.velocity * Time.fixedDeltaTime;

        boneRootCurRot = bodyTransform.rotation;
        boneRootNextRot = Quaternion.Euler(bodyRoot.angularVelocity * Mathf.Rad2Deg * Time.fixedDeltaTime) * bodyTransform.rotation;
        canInterpolate = true; //для интерполяции

        riderBodyOffset = bodyRider.transform.localPosition - bodyRiderStartPos;

        //задняя подвеска
        Vector3 dirToWheel = (bodyTransform.InverseTransformPoint(bodyWheelB.position) - boneSuspBack.localPosition).normalized;
        // The rear swing arm is turned toward the physics wheel: the pivot-to-wheel direction in
        // body space crossed with −forward gives the up vector for LookRotation.
        Vector3 rollVector = Vector3.Cross(dirToWheel, -Vector3.forward);
        boneSuspBack.localRotation = Quaternion.LookRotation(Vector3.forward, rollVector);

        // The fork copies the front suspension body's position and local rotation directly.
        boneSuspFront.position = bodySuspF.transform.position;
        boneFork.localRotation = bodySuspF.transform.localRotation;

        //колеса
        boneWheelBack.RotateAroundLocal(Vector3.forward, Mathf.Deg2Rad * fakeWheelSpeed * targetSpeed * Time.deltaTime);
        // The rear wheel bone above spins from the display speed (RotateAroundLocal takes
        // radians), while the front wheel copies its physics rotation.
        boneWheelFront.localRotation = bodyWheelF.transform.localRotation;

        wheelB.fakeSpeed = fakeWheelSpeed * targetSpeed;

        //материалы колес в зависимости от скорости вращения
        if (Mathf.Deg2Rad * fakeWheelSpeed * targetSpeed > wheelBlurSpeed)
        {
            // Rear blur compares the display speed in rad/s with wheelBlurSpeed: 10 rad/s is about
            // 573 deg/s, so fakeWheelSpeed must pass about 0.19 at targetSpeed 3000; the front
            // wheel uses its real angular speed.
            wheelBRenderer1.sharedMaterial = matWheelBlur;
            wheelBRenderer2.sharedMaterial = matWheelBlur;
        }
        else
        {
            wheelBRenderer1.sharedMaterial = matWheel;
            wheelBRenderer2.sharedMaterial = matWheel;
        }

        if (bodyWheelF.angularVelocity.magnitude > wheelBlurSpeed)
        {
            wheelFRenderer1.sharedMaterial = matWheelBlur;
            wheelFRenderer2.sharedMaterial = matWheelBlur;
        }
        else
        {
            wheelFRenderer1.sharedMaterial = matWheel;
            wheelFRenderer2.sharedMaterial = matWheel;
        }
    }

    void UpdateEffects()
    {
        // While nitro runs the jet is switched on, the camera micro-shakes unless a trick
        // slow-down is active, and a short white flash is restarted every frame.
        if (inNitro)
        {
            if (!jet.isActive) jet.Activate();
            inNitroTimer = 0.5f;
            if (timeSlowTimer < 0)
                cameraControl.MicroShake();
            ShowWhitening(0.1f);
        }
        else
        {
            if (jet.isActive) jet.Deactivate();
            inNitroTimer -= Time.deltaTime;
        }

        if (inNitroCombo)
        {
            ShowWhitening(0.1f);
        }

        // Dust and smoke only above detail level 1; dust comes every 0.1 s from the rear wheel
        // while it touches and the bike moves faster than 2.
        if (Global.instance.opDetail > 1)
        {
            dustTimer -= Time.deltaTime;
            if (dustTimer < 0 && wheelB.inTouch)
            {
                if (bodyRoot.velocity.magnitude > 2f)
                {
                    partsManager.EmitDust(boneWheelBack.position - Vector3.forward * 0.5f + Vector3.up * 0.25f);
                    dustTimer = 0.1f;
                }
            }
        }

        if (engineOn && Global.instance.opDetail > 1)
        {
            smokeTimer -= Time.deltaTime;
            if (smokeTimer < 0)
            {
                // Under gas smoke comes every 0.03 s with a faster puff, otherwise every 0.1 s.
                if (gas > 0.01f)
                {
                    smokeTimer = 0.03f;
                    partsManager.EmitSmoke(exhaust.position, bodyRoot.velocity * 0.5f + exhaust.forward * Random.Range(1f, 5f));
                }
                else
                {
                    smokeTimer = 0.1f;
                    partsManager.EmitSmoke(exhaust.position, bodyRoot.velocity * 0.5f + exhaust.forward * Random.Range(1f, 2f));
                }
            }
        }
    }

    //установить текущее место пилота в заезде
    public void SetPlace(int newPlace)
    {
        // Shows, for example, "2 of 4"; once place goes above 1 the current lap no longer counts
        // as led.
        place = newPlace;
        txtPlace.SetText(place.ToString() + " of " + maxPlace.ToString());
        if (place > 1)
            leadLap = false;
    }

    //обновление элементов GUI
    void UpdateGUI()
    {
        //Timer
        string txt = Global.TimeToString(trackTimer);
        // The timer text is only rewritten when the formatted value changes.
        if (txtTimer.text != txt)
            txtTimer.SetText(txt);


        //обновление вспышки нитроускорителя
        if (inNitro)
        {
            // The flare sits at the visible end of the bar: Vector3.left × (fill − 0.5) × 0.95
            // puts it at x −0.475 for a full bar and +0.475 for an empty one.
            nitroFlare.enabled = true;
            nitroFlare.transform.localPosition = Vector3.left * (curNitroBarValue - 0.5f) * 0.95f;
            nitroFlare.brightness = Mathf.Clamp(nitroAmount, 0.1f, 1f);
        }
        else
        {
            // While refilling, the flare marks the gap between tank and bar, with brightness twice
            // the gap clamped to 0.1..1.
            if (nitroAmount - curNitroBarValue > 0f)
            {
                nitroFlare.enabled = true;
                nitroFlare.transform.localPosition = Vector3.left * (curNitroBarValue - 0.5f) * 0.95f;
                nitroFlare.brightness = Mathf.Clamp((nitroAmount - curNitroBarValue) * 2f, 0.1f, 1f);
            }
            else
                nitroFlare.enabled = false;
        }

        curNitroBarValue = Mathf.SmoothDamp(curNitroBarValue, nitroAmount, ref nitroBarSpeed, 0.25f);
        // The bar is scaled to the fill on x and shifted by half the missing part (fill 0.5 gives
        // scale 0.5 and offset 0.25); the texture is tiled by the same fraction so it is cut off
        // rather than squeezed.
        nitroBar.localScale = new Vector3(curNitroBarValue, 1, 1);
        nitroBar.localPosition = new Vector3((1 - curNitroBarValue) / 2, 0, 0);
        nitroBar.renderer.material.SetTextureScale("_MainTex", new Vector2(curNitroBarValue, 1));


        //обновление очков (плавное)
        if (curTxtScore < score)
        {
            // Only climbs; once score is reached, or if it drops, the displayed value stays and
            // the damping speed resets.
            curTxtScore = Mathf.SmoothDamp(curTxtScore, score, ref txtScoreSpeed, 0.5f);
            txtScore.SetText(Mathf.RoundToInt(curTxtScore).ToString());
        }
        else
            txtScoreSpeed = 0;

        //скрытие начисления очков по таймауту
        if (addScoreTimer > 0)
        {
            // One second after the last AddScore the popup is faded to transparent and its running
            // sum cleared.
            addScoreTimer -= Time.deltaTime / 1f;
            if (addScoreTimer <= 0f)
            {
                //обнулить
                txtAddScore.AnimColor(new Color(1f, 1f, 1f, 0f), 1f/2f);
                addScore = 0;
            }
        }
        //таймер мигания стрелок оппонентов
        if (oppArrowTimer > 0)
        {
            oppArrowTimer -= Time.deltaTime;
        }

        //обновление оппонентов (правый)
        if (Global.instance.farestDistRight > 30)
        {
            // The right arrow opens once the farthest opponent ahead is more than 30 m away and no
            // arrow has opened or closed in the last second; its text shows the rounded distance.
            if (oppArrowTimer < 0.01f && !arrowOppRight.gameObject.active)
            {
                arrowOppRight.GetComponent<Tween>().Open();
                oppArrowTimer = 1;
            }
            if (arrowOppRight.gameObject.active)
                txtOppRight.SetText(Mathf.RoundToInt(Global.instance.farestDistRight).ToString() + "m");
        }
        else
        {
            // Closing also sets the tween's autoDisable flag and restarts the shared 1 s timer.
            if (arrowOppRight.gameObject.active)
            {
                arrowOppRight.GetComponent<Tween>().Close();
                arrowOppRight.GetComponent<Tween>().autoDisable = true;
                oppArrowTimer = 1;
            }
        }

        //обновление оппонентов (левый)
        if (place == 1 && Global.instance.closestDistLeft < -5)
        {
            // The left arrow only appears while leading and the nearest opponent behind is more
            // than 5 m back; closestDistLeft is negative there, so the text shows its negation.
            if (oppArrowTimer < 0.01f && !arrowOppLeft.gameObject.active)
            {
                arrowOppLeft.GetComponent<Tween>().Open();
                oppArrowTimer = 1;
            }
            if (arrowOppLeft.gameObject.active)
                txtOppLeft.SetText(Mathf.RoundToInt(-Global.instance.closestDistLeft).ToString() + "m");
        }
        else
        {
            if (arrowOppLeft.gameObject.active)
            {
                arrowOppLeft.GetComponent<Tween>().Close();
                arrowOppLeft.GetComponent<Tween>().autoDisable = true;
                oppArrowTimer = 1;
            }
        }

        //плавное включение огня нитро
        if ((nitroAmount > 0.99f || inFullNitro || (inNitroCombo && !tutorialMode)) && nitroFireTimer < 1 ||
           !((nitroAmount > 0.99f || inFullNitro || (inNitroCombo && !tutorialMode))) && nitroFireTimer > 0)
        {
            // The flame fades in while the tank is full, full nitro runs or a nitro combo is
            // active outside the tutorial, and fades out otherwise, at 4 per second and only while
            // not already at its end value; its tint is the base colour times the timer.
            if ((nitroAmount > 0.99f || inFullNitro || (inNitroCombo && !tutorialMode))) nitroFireTimer += Time.deltaTime * 4; else
                nitroFireTimer -= Time.deltaTime * 4;
            if (nitroFireTimer < 0 && nitroFire.active == true)
                nitroFire.active = false;
            else
                if (nitroFireTimer > 0 && nitroFire.active == false)
                    nitroFire.active = true;
            nitroFire.renderer.material.SetColor("_TintColor", new Color(0.5f, 0.5f, 0f, 1f) * nitroFireTimer);
        }
    }

    void UpdateRPM()
    {
        //rpm for sound
        if (isAcc)
        {
            // With gas, rpm climbs to 1 and the displayed wheel speed follows rpm; braking under
            // control lowers both, the display at 3 per second; otherwise the display tracks the
            // real wheelRpm.
            rpm = Mathf.MoveTowards(rpm, 1, Time.deltaTime * rpmAcc);
            fakeWheelSpeed = rpm;
        }
        else
        {
                if (controlling && brake > 0.01f)
            {
                rpm = Mathf.MoveTowards(rpm, 0, Time.deltaTime * rpmDecc);
                fakeWheelSpeed = Mathf.MoveTowards(fakeWheelSpeed, 0, Time.deltaTime * rpmAcc * 2f);
            }
            else
            {
                rpm = Mathf.MoveTowards(rpm, 0, Time.deltaTime * rpmDecc);
                fakeWheelSpeed = wheelRpm;
            }
        }
    }

    /// <summary>
    /// esActiveSource starts null, so the first switch in UpdateSounds picks engineSound and has
    /// nothing to fade.
    /// </summary>
    AudioSource esActiveSource;
    AudioSource esOldSource;
    /// <summary>
    /// esFadeTimer fades the previous source; esCurSoundTime is the time left before the current
    /// clip is replaced or its state may be left.
    /// </summary>
    float esFadeTimer = -1;
    float esCurSoundTime = -1;
    AudioClip esLastClip;
    engineStates engineState = engineStates.esIdle;

    void SetEngineSound(AudioClip clip, float pitch,bool isLoop, float crossTime = 0.2f)
    {
        esActiveSource.clip = clip;
        esActiveSource.Play();
        esActiveSource.volume = engineVolume;
        esActiveSource.pitch = pitch;
        esActiveSource.loop = isLoop;
        // One-shots are replaced crossTime before they end but never before 0.1 s: a 2 s clip at
        // pitch 1.25 with crossTime 0.1 lasts 1.5 s; loops get a huge time so they only change
        // with the state.
        if (!isLoop)
            esCurSoundTime = Mathf.Max(0.1f, clip.length / pitch - crossTime);
        else esCurSoundTime = 1000000000;
    }

    void UpdateSounds()
    {
        if (!engineOn)
            return;

        //таймеры и затухания
        esCurSoundTime -= Time.deltaTime;
        if (esFadeTimer > 0f)
        {
            // The old source starts at about a quarter of engineVolume and reaches silence in
            // about 0.08 s, then is stopped.
            esFadeTimer -= Time.deltaTime * 3;
            if (esOldSource)
            {
                if (esFadeTimer <= 0)
                    esOldSource.Stop();
                else
                    esOldSource.volume = engineVolume * esFadeTimer;
            }
        }

        //определение того, что должно звучать сейчас
        engineStates targetState = engineStates.esIdle;
        // Gas asks for esWork, or esCut when rpm is above 0.9 after 0.33 s in the air or rpm leads
        // wheelRpm by more than 0.75 (rpm 1 against wheelRpm 0.2 gives 0.8); no gas asks for
        // esIdle.
        if (isAcc)
        {
            targetState = engineStates.esWork;

            float dRpm = Mathf.Clamp01(rpm - wheelRpm);
            if (rpm > 0.9f && flyingTime > 0.33f) targetState = engineStates.esCut;
            if (dRpm > 0.75f) targetState = engineStates.esCut;
        }
        else
        {
            targetState = engineStates.esIdle;
        }

        //обновление автомата по времени и по статусу
        engineStates oldState = engineState;
        // From esGas, esPreCut, esAfterCut and a plain esRelease the state waits for its clip to
        // end (esPreCut may drop straight to esWork); esRelease jumps to esGas or esPreCut on new
        // gas; esCut goes to esAfterCut; from esIdle or esWork, esCut passes through esPreCut,
        // esWork through esGas and esIdle through esRelease. Idle then gas gives esGas, then
        // esWork when that clip ends.
        if (targetState != engineState)
        {
            //газ
            if (engineState == engineStates.esGas)
            {
                if (esCurSoundTime <= 0)
                {
                    if (targetState == engineStates.esIdle) engineState = engineStates.esRelease;
                    else engineState = targetState;
                }
            }
            //авторез
            else if (engineState == engineStates.esPreCut)
            {
                if (esCurSoundTime <= 0)
                {
                    if (targetState == engineStates.esIdle) engineState = engineStates.esAfterCut;
                    else engineState = targetState;
                }
                else if (targetState == engineStates.esWork)
                    engineState = engineStates.esWork;
            }
            //после автореза
            else if (engineState == engineStates.esAfterCut)
            {
                if (esCurSoundTime <= 0)
                    engineState = targetState;
            }
            else if (engineState == engineStates.esRelease && targetState == engineStates.esWork)
            {
                engineState = engineStates.esGas;
            }
            else if (engineState == engineStates.esRelease && targetState == engineStates.esCut)
            {
                engineState = engineStates.esPreCut;
            }
            else if (engineState == engineStates.esRelease)
            {
                if (esCurSoundTime <= 0)
                    engineState = targetState;
            }
            else if (engineState == engineStates.esCut)
            {
                engineState = engineStates.esAfterCut;
            }
            else if (targetState == engineStates.esCut)
            {
                engineState = engineStates.esPreCut;
            }
            else if (targetState == engineStates.esWork)
            {
                engineState = engineStates.esGas;
            }
            else if (targetState == engineStates.esIdle && engineState == engineStates.esPreCut)
            {
                engineState = engineStates.esAfterCut;
            }
            else if (targetState == engineStates.esIdle)
            {
                engineState = engineStates.esRelease;
            }
        }

        // A new clip starts on the other source when the state changed or the current one-shot ran
        // out, so a long esWork chains random engineHigh clips.
        if (esCurSoundTime <= 0 || engineState != oldState)
        {

            esOldSource = esActiveSource;
            if (esActiveSource == engineSound)
                esActiveSource = engineSound2;
            else
                esActiveSource = engineSound;

            esFadeTimer = 0.25f;

            switch (engineState)
            {
                case engineStates.esIdle:
                    {
                        SetEngineSound(engineIdle, engineIdlePitch, true, 0.2f);
                        break;
                    }
                case engineStates.esCut:
                    {
                        SetEngineSound(engineCutOff, engineCutOffPitch, true, 0.2f);
                        break;
                    }
                case engineStates.esWork:
                    {
                        AudioClip chosenClip = engineHigh[Random.Range(0, engineHigh.Length)];
                        // Avoids repeating the previous high clip when there is more than one to
                        // choose from.
                        while (esLastClip == chosenClip && engineHigh.Length > 1)
                            chosenClip = engineHigh[Random.Range(0, engineHigh.Length)];
                        esLastClip = chosenClip;

                        SetEngineSound(esLastClip, enginePitch, false, 0.1f);
                        break;
                    }
                case engineStates.esGas:
                    {
                        SetEngineSound(engineAcc[Random.Range(0, engineAcc.Length)], 1f, false, 0.5f);
                        break;
                    }
                case engineStates.esPreCut:
                    {
                        SetEngineSound(enginePreCutOff, 1f, false, 0.2f);
                        break;
                    }
                case engineStates.esAfterCut:
                    {
                        SetEngineSound(engineAfterCutOff, 1f, false, 0.2f);
                        break;
                    }
                case engineStates.esRelease:
                    {
                        SetEngineSound(engineRelease[Random.Range(0, engineRelease.Length)], 1f, false, 0.1f);
                        break;
                    }

            }
        }
    }

    //столкновение райдера
    public void OnRiderCollide(bool trickOnly)
    {
        // With trickOnly, the hit crashes the bike only mid-trick, more than 0.2 s into the
        // animation and with more than animTimeToEnd of it left; other hits always crash.
        if (!trickOnly || (inTrick && riderAnim[curTrickAnim].time > 0.2f && curTrick.animTime - riderAnim[curTrickAnim].time > curTrick.animTimeToEnd))
            Crash(true);
    }

    //сильный удар вилкой
    public void ForkHeavyHit(float speed)
    {
        // Only a controlled bike can crash from the fork.
        if (!controlling)
            return;

        float dotToGround = Vector3.Dot(bodyTransform.up, curGroundNormal);
        // Crashes only when the bike tilts between about 41° and 90° from the ground normal (dot
        // between 0.75 and 0).
        if (dotToGround < 0.75f && dotToGround > 0f)
        {
            suspF.audio.PlayOneShot(Global.instance.forkCrashSound, 0.33f);
            Crash(true);
        }
    }

    //краш
    public void Crash(bool isStrong)
    {
        // Ignored unless the bike is controlled or the run has finished, so while a crashed bike
        // has not finished, further calls do nothing.
        if (!controlling && !finished)
            return;

        //инкремент счетчика крашей
        crashCount++;

        //установить флаг упавшего байка
        crashed = true;

        //запретить управление
        controlling = false;

        //закончить трюк
        EndTrick();
        curTrickAnim = "";

        //провалить все активные трюки
        foreach (Trick trick in rider.tricks)
            if (trick.active)
                trick.Fail();

        // Combo keys, nitro and any nitro combo are cleared along with the tricks.
        inpCombo = "";

        inNitro = false;
        inFullNitro = false;

        if (inNitroCombo)
            EndNitroCombo();

        if (trickMode || arenaMode)
            Global.instance.CrowdOh();

        // crashPos is the start point for the crash-flight distance read by UpdateBonuses and
        // StartRespawn.
        crashPos = bodyRoot.position;

        //экран затемняется
        blackening.gameObject.active = true;
        blackening.color = new Color(0f, 0f, 0f, 1f);
        blackTimer = 1f;

        //камера отслеживает райдера
        if (!finished)
            cameraControl.SetTarget(rider.body.transform, this);
        // After finishing, the camera keeps its target but still shakes.
        cameraControl.BigShake();

        //отпустить райдера
        rider.Release();

        //слабая зависимость райдера
        bodyRider.mass = mass * 0.01f * physMassScale;
        // The line above drops the rider body to 1 % of the bike's mass (0.1 at mass 10) so it
        // barely drags on the bike; rotations are then cancelled and free rotation, fork included,
        // is turned on.
        EndRotation();
        //разрешить свободное вращение
        EnableFreeRot();
        EnableFreeRotFork();


        //центр масс байка
        bodyRoot.centerOfMass = bodyRoot.transform.FindChild("Center").localPosition;

        //раскрутка по всем осям
        bodyRoot.AddRelativeTorque(Random.onUnitSphere * 30, ForceMode.Impulse);

        //переключить слои колёс
        bodyWheelB.gameObject.layer = LayerMask.NameToLayer("NoCollide");
        // Layers are swapped here and back in Respawn: the wheel bodies move to NoCollide, their
        // child colliders and the windshield to Wheel.
        bodyWheelF.gameObject.layer = LayerMask.NameToLayer("NoCollide");
        for (int i = 0; i < bodyWheelB.transform.childCount; i++)
            bodyWheelB.transform.GetChild(i).gameObject.layer = LayerMask.NameToLayer("Wheel");
        for (int i = 0; i < bodyWheelF.transform.childCount; i++)
            bodyWheelF.transform.GetChild(i).gameObject.layer = LayerMask.NameToLayer("Wheel");

        // Collision detection drops to discrete while tumbling.
        bodyRoot.collisionDetectionMode = CollisionDetectionMode.Discrete;
        bodyWheelB.collisionDetectionMode = CollisionDetectionMode.Discrete;
        bodyWheelF.collisionDetectionMode = CollisionDetectionMode.Discrete;
        transform.Find("bodyRoot/WindShield").gameObject.layer = LayerMask.NameToLayer("Wheel");

        // Every hull and wheel collider is switched off and on right after the layer changes.
        DisableEnableColliders();

        //геймплейные флаги
        StopAllMotors();

        //сообщить туториалу о краше
        if (tutorialMode)
            GameObject.Find("Tutorial").GetComponent<Tutorial>().OnCrash();

        //включить эффекты столкновений
        bodyRoot.GetComponent<CollEffects>().enabled = true;
    }

    /// <summary>
    /// Toggles each hull and wheel-child collider off and back on; Crash and Respawn call it right
    /// after changing layers.
    /// </summary>
    void DisableEnableColliders()
    {
        //перезапуск коллайдеров корпуса
        bodyRoot.collider.enabled = false;
        bodyRoot.collider.enabled = true;
        transform.Find("bodyRoot/UpperChassis").collider.enabled = false;
        transform.Find("bodyRoot/UpperChassis").collider.enabled = true;
        transform.Find("bodyRoot/WindShield").collider.enabled = false;
        transform.Find("bodyRoot/WindShield").collider.enabled = true;

        for (int i = 0; i < bodyWheelB.transform.childCount; i++)
        {
            bodyWheelB.transform.GetChild(i).collider.enabled = false;
            bodyWheelB.transform.GetChild(i).collider.enabled = true;
        }

        for (int i = 0; i < bodyWheelF.transform.childCount; i++)
        {
            bodyWheelF.transform.GetChild(i).collider.enabled = false;
            bodyWheelF.transform.GetChild(i).collider.enabled = true;
        }
    }

    void StartRespawn()
    {
        // A crash flight longer than 10 m pays round(distance × 1.5) with nitro: 20 m gives 30
        // points, +300 score and +0.3 nitro.
        float distFly = Vector3.Distance(rider.body.position, crashPos);
        if (distFly > 10)
        {
            int newScore = Mathf.RoundToInt(distFly * 1.5f);
            AddScore(newScore, true);
        }

        // Setting respawnTimer stops Update from calling this again; the wait is 0.33 s with rider
        // armor option 1, else 1 s.
        if (Global.instance.opRiderArmor == 1)
            respawnTimer = 0.33f;
        else
            respawnTimer = 1f;
    }

    public void DoRespawn()
    {
        //respawn у райдера или у текущего чекпоинта
        if (curCheckpoint == null)
        {
            // Without a checkpoint the bike returns where the rider lies; at a checkpoint it is
            // placed 1 unit up and ahead, the tank is emptied and the checkpoint's own Respawn
            // runs.
            Respawn(rider.body.position + new Vector3(0, 0, 0));
        }
        else
        {
            Respawn(curCheckpoint.transform.position + new Vector3(1, 1, 0));

            //обновление состояния трассы, нитро и тд
            nitroAmount = 0;
            curCheckpoint.Respawn();
        }
    }

    public void ShowWhitening(float time)
    {
        whiteTimer = time;
        whitening.gameObject.active = true;
        // Whitening starts at alpha equal to time, while blackening always starts opaque.
        whitening.color = new Color(0f, 0f, 1f, time);
    }

    public void ShowBlackening(float time)
    {
        blackTimer = time;
        blackening.gameObject.active = true;
        blackening.color = new Color(0f, 0f, 0f, 1f);
    }

    //genericRespawn
    public void Respawn(Vector3 _pos)
    {
        // Tricks are reset and the bike made kinematic before it is moved, and every body's pose
        // is stored relative to bodyRoot before it is turned and restored afterwards.
        ResetTricks();

        crashed = false;
        respawnTimer = -1;

        //затемнение экрана
        Global.menuControl.Fade(0.25f);

        //присоединить камеру
        cameraControl.SetTarget(boneRoot, this);

        //сбросить любое движение компонент байка и райдера
        StopAllRigids();

        //позиция
        bodyRoot.mass = mass * bodyMassRatio * physMassScale;
        // Kinematic until kinematicTimer runs out, so gravity and ConstraintPhysics leave the
        // placement alone.
        bodyRoot.isKinematic = true;
        RaycastHit hit;
        int layerMask = 1 << 11; //only hit trace variable
        Vector3 pos = _pos;
        Vector3 normal = Vector3.up;
        // Ground is searched from half a unit above the requested point; without a hit the point
        // is used as is with an upright normal.
        if (Physics.Raycast(_pos + Vector3.up * 0.5f, -Vector3.up, out hit, 100, layerMask))
        {
            Global.Log("Respawn raycast found ground!");
            pos = hit.point;
            normal = hit.normal;
            normal.z = 0f;
            normal.Normalize();
        }

        //запомнить локальные pos колес
        Vector3 wheelPosF = bodyRoot.transform.InverseTransformPoint(bodyWheelF.position);
        Vector3 wheelPosB = bodyRoot.transform.InverseTransformPoint(bodyWheelB.position);

        StoreRigidLocPos();  //запомнить локальные pos

        bodyRoot.transform.rotation = Quaternion.LookRotation(-Vector3.forward, normal);
        // The body is turned to face −Z with its up along the ground normal, then moved so the
        // front wheel ends one wheel radius above the ground point.
        bodyRoot.transform.position = pos - bodyRoot.transform.TransformDirection(wheelPosF) + normal * bodyWheelF.GetComponent<SphereCollider>().radius;

        //поворачивать, пока между колесами есть препятствие
        bool plSet = false;
        int tries = 0;
        // While a layer-11 collider lies between front and rear wheel, the bike is turned 10°
        // about the front wheel and tested again; after nine turns (90°) it stops trying.
        while (!plSet)
        {
            //передняя
            Vector3 p1 = bodyRoot.transform.TransformPoint(wheelPosF);
            //задняя
            Vector3 p2 = bodyRoot.transform.TransformPoint(wheelPosB);

            Vector3 dir = p2 - p1;
            plSet = !Physics.Raycast(p1, dir.normalized, out hit, dir.magnitude, layerMask);
            if (!plSet) //повернуть
            {
                tries++;
                Global.Log("rotating, try " + tries);
                bodyRoot.transform.RotateAround(p1, -Vector3.forward, 10);
            }

            if (tries == 9)
                plSet = true; //не повернули
        }

        RestoreRigidLocPos();   //восстановить локальные pos    

        // ReleaseRespawn runs from Update 0.1 s later and hands control back.
        kinematicTimer = 0.1f;  //таймер отключения кинематики

        //присоединить райдера
        bodyRider.mass = mass * riderMassRatio * physMassScale;
        // Rider mass is restored and rotation locked again before the rider is reattached.
        DisableFreeRot();

        //после respawn обновить коллизии
        bodyWheelB.collisionDetectionMode = CollisionDetectionMode.Continuous;
        bodyWheelF.collisionDetectionMode = CollisionDetectionMode.Continuous;

        // Reverse of the swap in Crash: wheel bodies back on Wheel, their child colliders, the
        // upper chassis and the windshield on NoCollide.
        bodyWheelB.gameObject.layer = LayerMask.NameToLayer("Wheel");
        bodyWheelF.gameObject.layer = LayerMask.NameToLayer("Wheel");
        for (int i = 0; i < bodyWheelB.transform.childCount; i++)
            bodyWheelB.transform.GetChild(i).gameObject.layer = LayerMask.NameToLayer("NoCollide");
        for (int i = 0; i < bodyWheelF.transform.childCount; i++)
            bodyWheelF.transform.GetChild(i).gameObject.layer = LayerMask.NameToLayer("NoCollide");
        transform.Find("bodyRoot/UpperChassis").gameObject.layer = LayerMask.NameToLayer("NoCollide");
        transform.Find("bodyRoot/WindShield").gameObject.layer = LayerMask.NameToLayer("NoCollide");

        DisableEnableColliders();

        //выключить эффекты столкновений
        bodyRoot.GetComponent<CollEffects>().enabled = false;

        //райдер присоединяется к байку
        rider.Attach(this);
    }

    // Transfer - одинаково сместить байк и райдера
    public void TransferTo(Vector3 pos)
    {
        // Moves the whole rig to pos, upright at yaw 180, keeping every body's offset from
        // bodyRoot, and cancels nitro; velocities are left unchanged.
        StoreRigidLocPos();

        bodyRoot.transform.rotation = Quaternion.Euler(0, 180, 0);
        bodyRoot.transform.position = pos;

        inNitro = false;
        inFullNitro = false;
        RestoreRigidLocPos();
    }

    void ReleaseRespawn()
    {
        // Called by the kinematic timer: control returns and all non-kinematic bodies start from
        // rest.
        controlling = true;
        bodyRoot.isKinematic = false;
        StopAllRigids();
    }

    void OnLapFinish()
    {
        // Lap time is the track time since the previous lap end, e.g. 95.2 − 61.0 = 34.2 s, which
        // sends −34 to the achievement.
        float lapDelta = trackTimer - lapTimer;

        AddBonus("Lap time : " + Global.TimeToString(lapDelta), 0, false);
        Global.instance.DoneAch(AchKinds.akLapTime,-Mathf.FloorToInt(lapDelta), "");
        if (leadLap)
            Global.instance.DoneAch(AchKinds.akLeadLap, 0, "");
        lapTimer = trackTimer;
        // Whether the next lap starts as led depends on the place at this moment.
        if (place == 1)
            leadLap = true;
        else
            leadLap = false;
    }

    public void CheckCheckPoints()
    {
        float posX = 0;
        // After a crash progress follows the rider's chest.
        if (!crashed)
        {
            posX = bodyRoot.position.x;
        }
        else
        {
            posX = rider.chest.position.x;
        }

        //лап трэкинг
        bool afterStart; 
        if (numLaps > 1)
        {
            // A lap counts when the tracked point moves from before the start line to past it
            // (with 2 units of slack) while lapPassed is set; the lap text updates and the start
            // object's second sound plays.
            afterStart = posX + 2 > startPos.position.x;
            if (lapPassed && !wasAfterStart && afterStart)
            {
                curLap++;
                lapPassed = false;
                OnLapFinish();
                txtLap.SetText(curLap.ToString() + " of " + numLaps.ToString(), true);
                Global.PlaySoundAtPoint(startPos.GetComponent<StartPos>().sound2, startPos.position);
            }
            wasAfterStart = afterStart;
        }
        //трэкинг чекпоинтов
        foreach (Checkpoint checkpoint in checkpoints)
        {
            // An inactive checkpoint triggers once the tracked x is within 1 unit of it or past
            // it.
            if (!checkpoint.isActive)
                if (posX + 1 > checkpoint.transform.position.x)
                {
                    if (checkpoint.isFinish)
                    {
                        // In trickMode the finish ends the run at once, saves a replay after 3 s
                        // and moves the camera to a fixed finish framing; Update stops calling
                        // this method once finished, so it runs once.
                        if (trickMode)
                        {
                            Global.instance.CrowdWow();
                            Finish();
                            Global.instance.FinishTrack();
                            Global.instance.replayManager.Invoke("SaveReplay", 3);
                            Camera.main.GetComponent<CameraControl>().distShift = -7;
                            Camera.main.GetComponent<CameraControl>().horShift = -3.25f;
                            Camera.main.GetComponent<CameraControl>().vertShift = 1.5f;
                            Camera.main.GetComponent<CameraControl>().angles = new Vector3(13, 25, 0);
                            Camera.main.GetComponent<CameraControl>().smoothDist = 1f;
                            Camera.main.GetComponent<CameraControl>().smoothRot = 1f;
                        }
                        else if (numLaps == 1 || (curLap >= numLaps && !wasAfterStart))
                        {
                            // In a race the finish only counts on a single-lap track, or on the
                            // last lap while the tracked point is at least 2 units before the
                            // start line.
                            if (numLaps > 1) OnLapFinish();
                            //финишируем
                            checkpoint.Finish();
                            Finish();
                        }
                    }
                    else
                        if (controlling)
                            checkpoint.Activate();
                }
        }
    }

    /// <summary>
    /// Start pose: input is zeroed with the brake full on, tricks and motors stopped, velocities
    /// cleared and free rotation turned off; "Mid" only plays if the bike was under control.
    /// </summary>
    public void LockControls()                  //запретить управление (поза на старте)
    {
        //райдер расслаблен
        if (controlling)
            rider.anim.Play("Mid");
        
        controlling = false;
        trackTimerActive = false;
        
        rider.ikBody = false;
        rider.ikLegs = false;
        rider.ikHead = false;
        rider.ikArms = false;
       
        gas = 0;
        brake = 1;
        lean = 0;
        nitro = 0;
        inpCombo = "";

        //все движения отключить
        inNitro = false;
        inFullNitro = false;
        ResetTricks();
        StopAllMotors();
        StopAllRigids();
        DisableFreeRot();
    }

    public void UnlockControls()                //разрешить управление (старт)
    {
        // Starts the track timer and restores control and full IK.
        trackTimerActive = true;
        controlling = true;

        rider.ikBody = true;
        rider.ikLegs = true;
        rider.ikHead = true;
        rider.ikArms = true;
    }

    public void Finish()                        //окончен заезд
    {
        controlling = false;      
        trackTimerActive = false;             
        finished = true;

        // Achievement values use the negated whole seconds of trackTimer.
        if (place == 1 && crashCount == 0) Global.instance.DoneAch(AchKinds.akNoCrashWin, 0, "");
        Global.instance.DoneAch(AchKinds.akTrackTime, -Mathf.FloorToInt(trackTimer), "");

        gas = 0;
        brake = 1;
        lean = 0;
        nitro = 0;
        ResetTricks();

        //все движения отключить
        StopAllMotors();
    }

    public void ReleaseFinish()
    {

    }

    void UpdateRider()
    {
    }

    //добавить очки
    public void AddBonus(string bonusText, int points, bool giveNitro = false)     //добавить бонус в очки
    {
        // Shows a text from the bonus pool and then scores; unlike AddScore, nitro is off unless
        // asked for.
        BonusText bonus = Global.instance.FreeBonusText();
        bonus.Appear(bonusText);     //вывод нового бонуса
        AddScore(points, giveNitro);     //добавить очков
    }

    //обновить очки (для обработки долгих бонусов)
    void UpdateBonus(string kind, string bonusText)
    {
        // A bonus already on screen with the same kind is updated in place, so the live distance
        // texts sent every frame reuse one entry.
        foreach (BonusText b in Global.instance.bonusShelf)
            if (b.bonusKind == kind)
            {
                b.UpdateText(bonusText);
                return;
            }

        //если ранее не было - создать новый
        BonusText bonus = Global.instance.FreeBonusText();
        bonus.Appear(bonusText);     
        bonus.bonusKind = kind;
    }

    //долгие бонусы
    void UpdateBonuses()
    {
        //если на дистанции краша
        if (crashed)
        {
            // These texts only show the growing distance; the points are paid in StartRespawn for
            // crash flights and at landing in FixedUpdate for jumps.
            float distFly = Vector3.Distance(rider.body.position, crashPos);
            if (distFly > 10)
                UpdateBonus("crash", Mathf.FloorToInt(distFly).ToString() + "m Crash Flight!");
        }
        //если в прыжке
        if (flying)
        {
            if (curJumpHeight > bonusJumpHeight)
                UpdateBonus("highJump", Mathf.FloorToInt(curJumpHeight).ToString() + "m High jump");
            if (curFlyLength > bonusJumpLength)
                UpdateBonus("longJump", Mathf.FloorToInt(curFlyLength).ToString() + "m Long jump");
        }
    }

    /// <summary>
    /// Steers one Euler angle by torque: delta is the shortest signed difference (350° toward 10°
    /// is +20), the wanted spin is delta × speed, and the torque is the spin shortfall × force ×
    /// deltaTime about that local axis; returns true once within diff degrees.
    /// </summary>
    bool MoveToAngle(int axis, float angle, float speed, float force, float diff)
    {
        //axis - [x, y, z]
        //angle - заданный угол
        //speed - скорость поворота
        float delta = Mathf.DeltaAngle(bodyAngles[axis], angle);    //насколько надо вращаться
        float actSpeed = delta * speed;
        float dSpeed = actSpeed - bodyRoot.angularVelocity[axis];
        float torque = dSpeed * force;
        switch (axis)
        {
            case 0: bodyRoot.AddRelativeTorque(torque * Time.deltaTime, 0, 0, ForceMode.Force); break;
            case 1: bodyRoot.AddRelativeTorque(0, torque * Time.deltaTime, 0, ForceMode.Force); break;
            case 2: bodyRoot.AddRelativeTorque(0, 0, torque * Time.deltaTime, ForceMode.Force); break;
        }
        return Mathf.Abs(delta) < diff;
    }

    void StoreRigidLocPos()     //позиция и локальное вращение
    {
        for (int i = 0; i < rigids.Length; i++)
        {
            // Offsets are stored in bodyRoot's frame.
            locPos[i] = bodyRoot.transform.InverseTransformPoint(rigids[i].position);
            locRot[i] = Quaternion.Inverse(bodyRoot.transform.rotation) * rigids[i].rotation;
        }
    }

    void RestoreRigidLocPos()
    {
        // bodyRoot is skipped because it is the frame the others are placed in.
        for (int i = 0; i < rigids.Length; i++)
            if (rigids[i] != bodyRoot)
            {
                rigids[i].position = bodyRoot.transform.TransformPoint(locPos[i]);
                rigids[i].rotation = bodyRoot.transform.rotation * locRot[i];
            }
    }

    void SetBikeAngles(Vector3 angles)
    {
        float targetAngleZ = 0;

        // With Z fixed, the body's spin is cleared and Z is the start Z plus the given offset;
        // with Z free, only the change in animated Z since the last call is added to the current
        // Z.
        if (!rotateToAnglesFreeZ)
        {
            //зачистить отдельно
            bodyRoot.angularVelocity = new Vector3(0, 0, 0);
            targetAngleZ = sourceAngles.z + angles.z;
        }
        else
        {
            //прибавить разность между анимациями вращения
            targetAngleZ = bodyRoot.transform.eulerAngles.z + Mathf.DeltaAngle(lastBikeRotationZAngle, angles.z);
            lastBikeRotationZAngle = angles.z;
        }

        // Every body follows the new rotation through the store and restore pair; Y gets 180 added
        // because the bike rests yawed 180°.
        StoreRigidLocPos();
        Quaternion bikeRot = Quaternion.Euler(new Vector3(angles.x, 180 + angles.y, targetAngleZ));
        bodyRoot.transform.rotation = bikeRot;
        RestoreRigidLocPos();
    }

    void SetForkAngle(float angle)
    {
        // Fork yaw is set directly in local space, keeping its Z and zeroing X.
        bodySuspF.transform.localEulerAngles = new Vector3(0, angle, bodySuspF.transform.localEulerAngles.z);
    }
    
    bool RotateToAngles()           //вращает к заданным углам (управляемо)
    {
        angleTimer += Time.deltaTime * angleTime;

        float t = angleTimer;

        // X and Y start from sourceAngles, Z runs from 0 toward targetAngles.z as an offset that
        // SetBikeAngles adds to the starting Z, and Vector3.Lerp stops at t 1.
        SetBikeAngles(Vector3.Lerp(new Vector3(sourceAngles.x,sourceAngles.y, 0), targetAngles, t));
        return angleTimer >= 1;
    }

    void RotateToAnglesAnim()
    {
        // Copies bike and fork angles from the rider's animated helper bones each step.
        SetBikeAngles(rider.bikeRotation.localEulerAngles);
        SetForkAngle(rider.forkRotation.localEulerAngles.y);
    }

    void ActivateRotation(Vector3 toAngles, float forkAngle, float time, bool rotFreeZ)
    {
        Global.Log("Activate rotation");
        rotateToRest = false;
        rotateToAngles = true;
        targetAngles = toAngles;
        rotateToAnglesFreeZ = rotFreeZ;
        angleTimer = 0;
        angleTime = time;
        EnableFreeRot();
        // Only the current Z is kept as the start; X and Y begin at 0.
        sourceAngles = new Vector3(0, 0, bodyRoot.transform.eulerAngles.z);
    }

    void ActivateRotationAnim(bool rotFreeZ)
    {
        Global.Log("Activate rotation anim");
        rotateToRest = false;
        rotateToAngles = false;
        rotateToAnglesAnim = true;
        rotateToAnglesFreeZ = rotFreeZ;
        EnableFreeRot();
        EnableFreeRotFork();
        // Free rotation and a loose fork let the animation turn the whole bike.
        sourceAngles = bodyRoot.transform.eulerAngles;
    }

    void RotateToRest(float _angleTime, bool anim)
    {
        if (anim) Global.Log("Rotate to rest ANIM"); else Global.Log("Rotate to rest");
        rotateToRest = true;
        rotateToAngles = !anim;
        rotateToAnglesAnim = anim;
        angleTimer = 0;
        angleTime = _angleTime;
        // The return starts from the last target's X and Y and heads to 360, which equals 0, with
        // Z offset 0: a target Y of 180 lerps 180 to 360 and, with the +180 in SetBikeAngles, ends
        // facing the starting way.
        sourceAngles = new Vector3(targetAngles.x, targetAngles.y, sourceAngles.z);
        targetAngles = new Vector3(360, 360, 0);
    }

    void EndRotation()
    {
        Global.Log("End rotation");
        rotateToAngles = false;
        rotateToAnglesAnim = false;
        rotateToRest = false;
        // Also locks rotation and the fork again through DisableFreeRot.
        DisableFreeRot();
    }

    void CancelTrick(Trick trick)
    {
        // Only an inactive trick has its timer reset; an active one keeps counting until landing.
        if (!trick.active)
            trick.time = 0; //сброс таймера до следующей попытки         
    }

    void CheckTrick(Trick trick)
    {
        // Tricks not owned only run while a replay is playing (curReplayPos not −1).
        if (!trick.isOwned)
            if (Global.instance.curReplayPos == -1)
                return;

        //в туториале могут выполняться только определенные трюки
        if (tutorialMode)
        {
            // In the tutorial only the trick matching the current checkpoint's task may run;
            // Nohander and Nac Nac both belong to the Combo task.
            bool isValid = false;
            if (curCheckpoint)
                switch (trick.name)
                {
                   case "Can Can":
                        if (curCheckpoint.tutorialTask == "CanCan")
                                isValid = true;                    
                    break;
                   case "Backflip":
                        if (curCheckpoint.tutorialTask == "Backflip")
                            isValid = true;                    
                    break;
                   case "Nohander":
                        if (curCheckpoint.tutorialTask == "Combo")
                            isValid = true;
                    break;
                   case "Nac Nac":
                        if (curCheckpoint.tutorialTask == "Combo")
                            isValid = true;
                    break;
                }

            if (!isValid)
                return;
        }

        // A held trick stays here each step: its animation slows with the cube of what is left
        // (speed × (1 − t)³, 1/8 at half way), normal speed returns once Trick3 is released, and
        // timed holds keep adding time.
        if (trick.holding && trick.startedHolding)          //делать пока нажата кнопка
        {
            if (!trick.endedHolding)
                riderAnim[trick.anim].speed = trick.animSpeed * Mathf.Pow(1 - riderAnim[trick.anim].normalizedTime, 3);

            if (!trick.endedHolding && !Input.GetButton("Trick3")) //кнопка отпущена
            {
                trick.endedHolding = true;
                trick.startedHolding = false;
                riderAnim[trick.anim].speed = trick.animSpeed;
            }

            if (trick.timed)
            {
                trick.time += Time.deltaTime;
                trick.Activate();
            }

            return;
        }

        // Tricks without an animation are judged from wheel contact and flips.
        if (trick.anim == "")   //ДЛЯ СИМВОЛИЧЕСКИХ ТРЮКОВ (вилли)
        {
            //проверка поднятого и опущенного колеса
            int wheelBInTouch = 0;
            if (wheelBTouch) wheelBInTouch = 1; else wheelBInTouch = -1;
            // Conditions are +1 for touching, −1 for lifted and 0 for either; a mismatch cancels
            // the trick.
            if (trick.condWheelBInTouch != 0 && trick.condWheelBInTouch != wheelBInTouch)
            {
                CancelTrick(trick);
                return;
            }

            int wheelFInTouch = 0;
            if (wheelFTouch) wheelFInTouch = 1; else wheelFInTouch = -1;
            if (trick.condWheelFInTouch != 0 && trick.condWheelFInTouch != wheelFInTouch)
            {
                CancelTrick(trick);
                return;
            }

            //проверка флип
            if (trick.condBackFlip != 0 && trick.count >= -flipCount)
                return;
            // A flip trick only fires when completed flips exceed those already counted: back
            // flips with flipCount −1 and count 0 pass and raise count to 1, after which they wait
            // for −2; front flips do the same with positive counts.
            if (trick.condFrontFlip != 0 && trick.count >= flipCount)
                return;
        }
        else //ДЛЯ ТРЮКОВ НА АНИМАЦИЯХ
        {
            // Animated tricks need the bike airborne unless trick debugging is on.
            if (!flying && !Global.instance.dbgTricks)
                return;

            if (riderAnim.IsPlaying(trick.anim))
                return;

            //запрет на запуск трюков пока идет анимация предыдущего
            if (curTrickAnim != "" && (curTrick.animTime - riderAnim[curTrickAnim].time) > curTrick.animTimeToEnd)
                return;

            //проверка комбинации
            if (trick.condCombo != "")
            {
                // A combo trick needs 0.15 s since the last key and its key sequence at the end of
                // inpCombo: "2312" matches condCombo "12".
                if (comboCooldown < 0.15f)
                    return;

                if (inpCombo == "")
                    return;
                if (inpCombo.Length < trick.condCombo.Length)
                    return;
                if (trick.condCombo != inpCombo.Substring(inpCombo.Length - trick.condCombo.Length, trick.condCombo.Length))
                    return;
            }

            //проверка вращения (выполняется только после окончания предыдущего)
            if (trick.rotating)
            {
                // A rotating trick waits until any earlier rotation, including the return to rest,
                // has ended.
                if (rotateToAngles || rotateToRest)
                    return;
            }

            if (trick.holding)
            {
                // A holding trick is marked as held; if not yet active it starts now, timed holds
                // from 0.11 s.
                trick.endedHolding = false;
                trick.startedHolding = true;
                if (!trick.active)
                {
                    //в секундах таймер
                    if (trick.timed)
                        trick.time  = 0.11f;

                    rider.PlayTrickSound();
                    trick.Activate();
                }
            }
            //замедлительный эффект
            if (trickMode || tutorialMode || inFullNitro)
                if (!inNitroCombo)
                    BeginNitroCombo();

            //определить анимацию
            if (inNitroCombo)
                riderAnim[trick.anim].speed = trick.animSpeed / timeScale;
            else riderAnim[trick.anim].speed = trick.animSpeed;
            // In a nitro combo the animation speed is divided by the timeScale field as it stands
            // now; the clip restarts from 0 and crossfades in over 0.3 s.
            riderAnim[trick.anim].time = 0;
            riderAnim.CrossFade(trick.anim, 0.3f);
            rider.curBodyAnim = trick.anim;

            //определить состояние ikflags
            rider.ikBody = trick.ikBody;
            rider.ikHead = trick.ikHead;
            rider.ikLegs = trick.ikLegs;
            rider.ikArms = trick.ikArms;

            // Makes this the current trick for UpdateTricks, which counts it once its animation
            // passes 40 %.
            curTrickAnim = trick.anim;
            curTrick = trick;
            inTrick = true;

            // The combo string is cleared so the same keys cannot start it again.
            if (trick.condCombo != "") inpCombo = "";   //очистить комбо после запуска

            //запуск вращения
            if (trick.rotating)
            {
                // Rotating tricks either follow the rider's animated bone or lerp to fixed angles
                // at the trick's angleTime rate.
                if (trick.rotatingAnim)
                    ActivateRotationAnim(trick.rotatingFreeZ);
                else
                    ActivateRotation(trick.angles, trick.forkAngle, trick.angleTime, trick.rotatingFreeZ);
            }
        }


        //активация трюка
        if (trick.timed)
        {
            // Timed tricks activate only after minTime has built up; symbolic ones count and
            // activate at once; animated ones are flagged here and counted later.
            trick.time += Time.deltaTime;
            if (trick.time > trick.minTime)
                trick.Activate();
        }
        else
            if (trick.anim == "")
        {
            trick.count++;
            trick.Activate();
            rider.PlayTrickSound();
        }
        else
        {
            trick.animStarted = true;
        }

    }

    void UpdateNitroCombo()     //обновление состояния нитрокомбо, камеры и масштаба времени
    {
        // While a nitro combo trick plays, the fade rises from 0 to 1 over one real second;
        // otherwise it falls at 2 per real second and, on reaching 0, ends the combo and resets
        // camera and time scale.
        if (inNitroCombo && inTrick)
        {
            if (nitroComboFadeTimer <= 0f)
            {
                Global.Log("Starting NitroCombo!");
                nitroComboFadeTimer = 0f;
            }

            nitroComboFadeTimer += Time.deltaTime / Time.timeScale;
            nitroComboFadeTimer = Mathf.Min(1f, nitroComboFadeTimer);
        }
        else
            if (nitroComboFadeTimer >= 0f)
            {
                nitroComboFadeTimer -= Time.deltaTime / Time.timeScale * 2f;
                if (nitroComboFadeTimer <= 0f)
                {
                    Global.Log("Ending NitroCombo!");
                    EndNitroCombo();
                    nitroComboFadeTimer = -1f;
                    cameraControl.distShift = -8;
                    cameraControl.vertShift = 2;
                    timeScale = 1;
                }
            }

        if (inNitroCombo || nitroComboFadeTimer >= 0f)
        {
            // Fade 0.5 gives camera distance −7, height 1.5 and time scale 0.9; a timer of −1 is
            // clamped by Lerp to the normal values.
            cameraControl.distShift = Mathf.Lerp(-8, -6, nitroComboFadeTimer);
            cameraControl.vertShift = Mathf.Lerp(2, 1, nitroComboFadeTimer);
            timeScale = Mathf.Lerp(1f, 0.8f, nitroComboFadeTimer);
        }
    }

    void BeginNitroCombo()     //начать замедление (вход в комбо-нитро)
    {
        inNitroCombo = true;
        // The fade restarts from −1 so UpdateNitroCombo begins it at 0.
        nitroComboFadeTimer = -1f;
    }

    void EndNitroCombo()       //закончить замедление (выход из комбо-нитро)
    {
        inNitroCombo = false;
        timeScale = 1;
    }

    //начисление очков - очки, GUI, зарядка нитро
    public void AddScore(int points, bool giveNitro = true)
    {
        // Score is ten times the points and nitro gains points / 100, so 20 points add 200 score
        // and 0.2 nitro; the popup shows ten times the sum of recent awards.
        score += points * 10;               //очки за трюки и прыжки
        addScore += points;             //сумма очков за последнюю секунду
        addScoreTimer = 1;
        txtAddScore.SetText("+ " + (addScore * 10).ToString());
        txtAddScore.AnimColor(Color.white, 0.2f);

        if (giveNitro)
        {
            nitroAmount += points / 100f;       //зарядка нитро
            rider.PlayGotNitroSound();
            ShowWhitening(0.5f);
        }
    }

    //обработать все трюки при приземлении
    void LandTricks()
    {
        // A perfect landing means touching down in a trick with more than 0.25 s of its animation
        // still to play.
        bool pointsGained = false;

        //long landing
        bool perfLand = inTrick && curTrick.animTime - riderAnim[curTrickAnim].time > 0.25f;        

        int cmbo = 0;
        int cmboPoints = 0;

        //приземлили все
        foreach (Trick trick in rider.tricks)
        {
            // Each active trick is scored with nitro through AddScore; cmbo counts non-timed
            // tricks by their count and timed ones as 1, and cmboPoints sums their awards.
            if (trick.active)
            {
                cmboPoints += trick.Award();
                AddScore(trick.Award());  //произвести начисление очков

                pointsGained = true;
                if (!trick.timed)
                    cmbo += trick.count; //суммирование трюков для комбо
                else
                    cmbo++;
            }
            // Every trick goes through LandTrick, which ignores inactive ones.
            LandTrick(trick);
        }

        if (pointsGained)
        {
            if (perfLand)
                AddBonus("Perfect landing!", 20);

            // The Nitro Combo bonus, the only one here that refills nitro, needs two or more
            // tricks during a nitro combo outside trick mode and the tutorial.
            if (cmbo > 1 && inNitroCombo && !trickMode && !Global.instance.tutorialMode)
                AddBonus("Nitro Combo!", 20, true);


            if (cmbo > 1)
            {
                string cmboText = cmbo.ToString() + "X ";

                // Tiers by total trick points: above 200 pays 100, above 120 pays 50, above 80
                // pays 20, above 60 pays 10, else 5; two 50-point tricks give "2X PRO Combo!" for
                // 20.
                if (cmboPoints > 200)
                    AddBonus(cmboText + "EPIC Combo!", 100);
                else
                    if (cmboPoints > 120)
                        AddBonus(cmboText + "ELITE Combo!", 50);
                    else
                        if (cmboPoints > 80)
                            AddBonus(cmboText + "PRO Combo!", 20);
                        else
                            if (cmboPoints > 60)
                                AddBonus(cmboText + "Master Combo!", 10);
                            else
                                AddBonus(cmboText + " Combo", 5);

                Global.instance.DoneAch(AchKinds.akCombo, cmbo, "");
                if (inNitroCombo)
                    Global.instance.DoneAch(AchKinds.akNitroCombo, cmbo, "");
            }

            //записать ачивменты о трюках
            totalLandedTricks += cmbo;
            // Both achievements receive the same running total of landed tricks.
            Global.instance.DoneAch(AchKinds.akTotalTricks, totalLandedTricks, "");
            Global.instance.DoneAch(AchKinds.akTricksInRun, totalLandedTricks, "");

            //реакция зрителей
            if (trickMode || (arenaMode && cmboPoints > 80))
                Global.instance.CrowdWow();

            if (tutorialMode)
                GameObject.Find("Tutorial").GetComponent<Tutorial>().OnLandCombo(cmbo);
        }

        // The combo ends at every landing, scored or not.
        if (inNitroCombo)     //если было начало комбо, в конце не забыть закончить
            EndNitroCombo();

        curTrickComboCount = 0;
    }

    //приземлился трюк
    void LandTrick(Trick trick)
    {
        if (!trick.active)
            return;
        //записать ачивмент
        if (tutorialMode)
            GameObject.Find("Tutorial").GetComponent<Tutorial>().OnLandTrick(trick);

        // Counted tricks report their count and timed ones their whole seconds, before the trick's
        // own Land runs.
        if (!trick.timed)
            Global.instance.DoneAch(AchKinds.akTrick, trick.count, trick.name);
        else
            Global.instance.DoneAch(AchKinds.akTrick, Mathf.FloorToInt(trick.time), trick.name);

        trick.Land();
    }

    void ResetTricks()
    {
        curTrickComboCount = 0;

        rotateToAngles = false;
        rotateToAnglesAnim = false;
        rotateToRest = false;

        // Clears the rotation flags, not the timers, and resets every trick of the rider.
        foreach (Trick trick in rider.tricks)
            trick.Reset();
    }

    void EndTrick()
    {
        // Returns full IK control to the rider after a trick switched parts of it off.
        rider.ikBody = true;
        rider.ikHead = true;
        rider.ikLegs = true;
        rider.ikArms = true;

        inTrick = false;
        curTrickAnim = "";
        curTrick = null;
    }

    //обновление параметров вращения
    void UpdateRotation()
    {
        //поза выравнивания
        if (rotateToRest)
        {
            // A return to rest by animation ends when X and Y together are within 2° of upright
            // (0, 180); the timed return ends when its lerp completes.
            if (rotateToAnglesAnim)
            {
                RotateToAnglesAnim();

                //определить, что выровняли
                Vector3 angles = bodyRoot.transform.eulerAngles;
                float diffAngle = Mathf.Abs(Mathf.DeltaAngle(angles.x, 0)) + Mathf.Abs(Mathf.DeltaAngle(angles.y, 180));
                if (diffAngle < 2f)
                    EndRotation();
            }

            if (rotateToAngles)
                if (RotateToAngles())
                    EndRotation();
        }
        else                //поза анимационного поворота
        {
            // A timed trick rotation chains into a return to rest at the same rate once it
            // completes.
            if (rotateToAngles)
                if (RotateToAngles())       //при конце вращения выставить выравниватель
                {
                    RotateToRest(angleTime, false);
                }

            if (rotateToAnglesAnim)
                RotateToAnglesAnim();
        }
    }

    //обновление трюков
    void UpdateTricks()
    {
        //проверка анимации трюка
        if (inTrick)
        {
            // An animated trick is counted once its animation passes 40 %: count, activation and
            // combo count rise, and in a nitro combo the screen dims, half a second of 0.1 slow
            // motion starts and a photo-flash burst plays if that object exists.
            if (curTrick.animStarted && riderAnim[curTrickAnim].normalizedTime > 0.4f)
            {
                //достигнута нужная точка анимации для трюка
                curTrick.animStarted = false;
                curTrick.count++;
                curTrick.Activate();
                curTrickComboCount++;

                if (inNitroCombo)
                {
                    ShowBlackening(0.66f);
                    timeSlowTimer = 0.5f;

                    //эффект с фотовспышками
                    rider.PlayTrickNitroSound(curTrickComboCount - 1);
                    if (GameObject.Find("photoFlashes"))
                        GameObject.Find("photoFlashes").GetComponent<ParticleSystem>().Emit(10);
                }

                if (trickMode)
                    Global.instance.CrowdWow();

                rider.PlayTrickSound();
            }

            //проигрывание кончилось - отключить трюк.
            if (!riderAnim.IsPlaying(curTrickAnim))
            {
                // When the animation stops the trick ends, and an animation-driven rotation then
                // returns to rest by animation.
                curTrickAnim = "";
                EndTrick();
                if (rotateToAnglesAnim)
                {
                    RotateToRest(0f, true);
                }
            }
        }

        //счетчик флипов
        if (flying)
        {
            float dAngle = Mathf.DeltaAngle(bodyAnglesPrev.z, bodyAngles.z);
            travelAngle += dAngle;
            flipCount = Mathf.RoundToInt(travelAngle / 360f);
        }
        else
        {
            travelAngle = 0;
            flipCount = 0;
        }

        //приземление с незаконченным трюком
        if (!flying && inTrick && riderAnim[curTrickAnim].time > 0.2f && curTrick.animTime - riderAnim[curTrickAnim].time > curTrick.animTimeToEnd && !Global.instance.dbgTricks)
        {
            // Touching down more than 0.2 s into a trick with more than animTimeToEnd of it left
            // crashes the bike, unless trick debugging is on.
            Crash(false);
        }

        //подсчет трюков при приземлении
        if (!rollingPrev && rolling)
            LandTricks();

        //проверка всех трюков
        foreach (Trick trick in rider.tricks) 
            CheckTrick(trick);
    }
}
