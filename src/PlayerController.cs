/*
 * Steers the player by rotating it left or right from arrow keys or from which half of the screen
 * is touched, and sizes its weapon from a raycast along its facing. UnitController calls
 * InitializeUnit once, then UpdateUnit each game frame, which runs input, rotation and weapon in
 * that order. Input turns the rotate flags on or off, and rotation reads them each frame. Each
 * change of direction fires OnPlayerRotateEvent and cross-fades the head animation. A trigger
 * contact marks the player dead once and hands the death over to UnitManager.
 */
using UnityEngine;

public class PlayerController : UnitController
{
    /// <summary>
    /// Each value is a bit position in _flagPhysics, so Dead is mask 1, RotateLeft mask 2 and
    /// RotateRight mask 4.
    /// </summary>
    public enum PhysicsFlag {
        Dead = 0,
        RotateLeft,
        RotateRight,
    }

    public const float SPEED_ROT = 210f;
    public const float SPEED_ROT_ACCEL = 3f;
    public const float DIST_WEAPON = 7.5f;

    // Animator
    private const string ANIM_IDLE = "HeadTurn_Idle";
    private const string ANIM_LEFT = "HeadTurn_Left";
    private const string ANIM_RIGHT = "HeadTurn_Right";
    private const string ANIM_DEATH = "Death";
    private const string ANIM_EYES_IDLE = "Blink";
    private const string ANIM_EYES_OFF = "None";

    /// <summary>
    /// The arguments are (rotating left, rotating right); (false, false) means the player stopped
    /// turning.
    /// </summary>
    public static System.Action<bool, bool> OnPlayerRotateEvent;

    // Components
    public Animator anim;
    public PlayerWeapon weapon;

    // Privates
    private float inputPosX;
    private float inputPosMid;
    private float weaponDist;
    private Vector3 speedRot;
    private int _flagPhysics = 0;

    // Constant values
    private int weaponMask = 1 << 11;

    public bool IsPhysicsFlagSet(PhysicsFlag flag) {
        int iFlag = (int)flag;
        return ((_flagPhysics & (1 << iFlag)) != 0);
    }

    /// <summary>
    /// The '&amp; 31' keeps the shift inside the 32 bits of an int.
    /// </summary>
    protected void SetPhysicsFlag(PhysicsFlag flag, bool setIt) {
        int iFlag = (int)flag;
        // We set it:
        if (setIt) {
            _flagPhysics |= (1 << (iFlag & 31));
        }
        // We clear it:
        else {
            _flagPhysics &= ~(1 << (iFlag & 31));
        }
    }

    /// <summary>
    /// The screen midpoint is taken once here, so a width of 1080 splits touches at x = 540.
    /// </summary>
    public override void InitializeUnit() {
        // Positions
        inputPosMid = Screen.width / 2f;

        // Weapon
        weapon.InitializeWeapon();
        weapon.ResizeWeapon(DIST_WEAPON, false);

        // Delegates
        PanelSettings.OnPlayerHideEvent += OnPlayerHide;
    }

    /// <summary>
    /// Unsubscribing from the static event stops it from calling a destroyed player.
    /// </summary>
    private void OnDestroy() {
        PanelSettings.OnPlayerHideEvent -= OnPlayerHide;
    }

    /// <summary>
    /// Clearing _flagPhysics at once clears Dead and both rotate flags, which makes
    /// RemoteDestroyUnit able to fire again.
    /// </summary>
    public override void ResetUnit() {
        _transform.rotation = Quaternion.identity;
        _flagPhysics = 0;

        Health = healthMax;
        Active = true;
        weapon.ResizeWeapon(DIST_WEAPON, false);
        weapon.gameObject.SetActive(true);

        AudioManager.Instance.PlayAudio(AudioManager.SFXType.PLAYER_AMBIENT, "Idle", true);

        anim.Play(ANIM_IDLE, 0, 0f);
        anim.Play(ANIM_EYES_IDLE);
        if (OnPlayerRotateEvent != null)
            OnPlayerRotateEvent(false, false);
    }

    private void OnPlayerHide(bool hide) {
        anim.Play(ANIM_IDLE, 0, 0f);
        anim.Play(ANIM_EYES_IDLE);
        _transform.rotation = Quaternion.identity;
        // When hidden, the player moves 100 units along x instead of being deactivated.
        _transform.localPosition = new Vector3((hide) ? 100f : 0f, 0f, 0f);
    }

    /// <summary>
    /// Rotation reads the flags that input has just set, and the weapon raycasts along the rotation
    /// from this same frame.
    /// </summary>
    public override void UpdateUnit() {
        UpdateInput();
        UpdateRotation();
        UpdateWeapon();
    }

    /// <summary>
    /// Each branch acts only when the direction changes, guarded by the flags, so the event and the
    /// cross-fade fire once per change and not every frame. When both arrows are held, left wins.
    /// </summary>
    private void UpdateInput() {
        switch (Application.platform) {
        case RuntimePlatform.IPhonePlayer:
        case RuntimePlatform.Android:
            // Touch control
            if (Input.touchCount > 0) {
                inputPosX = Input.GetTouch(0).position.x;
                UpdateInputPos();
            } else if (IsPhysicsFlagSet(PhysicsFlag.RotateLeft) || IsPhysicsFlagSet(PhysicsFlag.RotateRight)) {
                // Lifting the last finger resets the speed and returns the head to idle over a
                // longer 1.25 s fade.
                speedRot = Vector3.zero;
                SetPhysicsFlag(PhysicsFlag.RotateRight, false);
                SetPhysicsFlag(PhysicsFlag.RotateLeft, false);
                if (OnPlayerRotateEvent != null)
                    OnPlayerRotateEvent(false, false);
                anim.CrossFade(ANIM_IDLE, 1.25f, 0, 0f);
            }
            break;
        default:
            // Keyboard control
            if (Input.GetKey(KeyCode.LeftArrow)) {
                if (!IsPhysicsFlagSet(PhysicsFlag.RotateLeft)) {
                    // The speed restarts from zero on every change of direction, so the turn ramps
                    // up again.
                    speedRot = Vector3.zero;
                    SetPhysicsFlag(PhysicsFlag.RotateLeft, true);
                    SetPhysicsFlag(PhysicsFlag.RotateRight, false);
                    if (OnPlayerRotateEvent != null)
                        OnPlayerRotateEvent(true, false);
                    anim.CrossFade(ANIM_LEFT, 0.5f, 0, 0f);
                }
            } else if (Input.GetKey(KeyCode.RightArrow)) {
                if (!IsPhysicsFlagSet(PhysicsFlag.RotateRight)) {
                    speedRot = Vector3.zero;
                    SetPhysicsFlag(PhysicsFlag.RotateRight, true);
                    SetPhysicsFlag(PhysicsFlag.RotateLeft, false);
                    if (OnPlayerRotateEvent != null)
                        OnPlayerRotateEvent(false, true);
                    anim.CrossFade(ANIM_RIGHT, 0.5f, 0, 0f);
                }
            } else if (IsPhysicsFlagSet(PhysicsFlag.RotateLeft) || IsPhysicsFlagSet(PhysicsFlag.RotateRight)) {
                speedRot = Vector3.zero;
                SetPhysicsFlag(PhysicsFlag.RotateRight, false);
                SetPhysicsFlag(PhysicsFlag.RotateLeft, false);
                if (OnPlayerRotateEvent != null)
                    OnPlayerRotateEvent(false, false);
                anim.CrossFade(ANIM_IDLE, 1f, 0, 0f);
            }
            break;
        }
    }

    /// <summary>
    /// Only the first touch's x is used. With width 1080, a touch at x = 300 turns left, and one at
    /// x = 540 or more turns right.
    /// </summary>
    private void UpdateInputPos() {
        // Left rotation
        if (inputPosX < inputPosMid) {
            if (!IsPhysicsFlagSet(PhysicsFlag.RotateLeft)) {
                speedRot = Vector3.zero;
                SetPhysicsFlag(PhysicsFlag.RotateLeft, true);
                SetPhysicsFlag(PhysicsFlag.RotateRight, false);
                if (OnPlayerRotateEvent != null)
                    OnPlayerRotateEvent(true, false);
                anim.CrossFade(ANIM_LEFT, 0.5f, 0, 0f);
            }
        } // Right rotation
        else if (inputPosX >= inputPosMid) {
            if (!IsPhysicsFlagSet(PhysicsFlag.RotateRight)) {
                speedRot = Vector3.zero;
                SetPhysicsFlag(PhysicsFlag.RotateRight, true);
                SetPhysicsFlag(PhysicsFlag.RotateLeft, false);
                if (OnPlayerRotateEvent != null)
                    OnPlayerRotateEvent(false, true);
                anim.CrossFade(ANIM_RIGHT, 0.5f, 0, 0f);
            }
        }
    }

    /// <summary>
    /// Speed eases toward ±210 degrees per second around z, and positive z turns left. At 60 fps
    /// the lerp factor is 3 × 1/60 = 0.05, so the first frame reaches 10.5 deg/s.
    /// </summary>
    private void UpdateRotation() {
        if (IsPhysicsFlagSet(PhysicsFlag.RotateLeft)) {
            speedRot = Vector3.Lerp(speedRot, new Vector3(0f, 0f, +SPEED_ROT), SPEED_ROT_ACCEL * _deltaTime);
            _transform.Rotate(speedRot * _deltaTime);
        } else if (IsPhysicsFlagSet(PhysicsFlag.RotateRight)) {
            speedRot = Vector3.Lerp(speedRot, new Vector3(0f, 0f, -SPEED_ROT), SPEED_ROT_ACCEL * _deltaTime);
            _transform.Rotate(speedRot * _deltaTime);
        }
    }

    /// <summary>
    /// The ray looks along the player's up vector, no further than DIST_WEAPON, and only on layer
    /// 11.
    /// </summary>
    private void UpdateWeapon() {
        RaycastHit2D hit = Physics2D.Raycast(_transform.position, _transform.up, DIST_WEAPON, weaponMask);

        if (hit.collider != null) {
            // Get dist
            weaponDist = ((_transform.position - new Vector3(hit.point.x, hit.point.y)).magnitude) + 0.5f;
            weapon.ResizeWeapon(weaponDist, true);
        } else {
            weaponDist = DIST_WEAPON;
            weapon.ResizeWeapon(weaponDist, false);
        }
    }

    /// <summary>
    /// Any trigger collider kills the player, whatever it is.
    /// </summary>
    void OnTriggerEnter2D(Collider2D other) {
        RemoteDestroyUnit();
    }

    public void RemoteDestroyUnit() {
        // The Dead flag makes this run only once until ResetUnit clears the flags.
        if (!IsPhysicsFlagSet(PhysicsFlag.Dead)) {
            SetPhysicsFlag(PhysicsFlag.Dead, true);
            SetPhysicsFlag(PhysicsFlag.RotateLeft, false);
            SetPhysicsFlag(PhysicsFlag.RotateRight, false);
            if (OnPlayerRotateEvent != null)
                OnPlayerRotateEvent(false, false);
            UnitManager.Instance.ActivatePlayerDeath();
        }
    }

    public void EndUnit() {
        weapon.gameObject.SetActive(false);
    }

    /// <summary>
    /// Runs from the Health setter at zero. It does not call the base version, so the object stays
    /// active while the Death animation plays.
    /// </summary>
    public override void DestroyUnit() {
        AudioManager.Instance.StopAudio(AudioManager.SFXType.PLAYER_ACTION);
        AudioManager.Instance.StopAudio(AudioManager.SFXType.PLAYER_AMBIENT);
        anim.StopPlayback();
        anim.Play(ANIM_DEATH, 0, 0f);
        anim.Play(ANIM_EYES_OFF);
    }
}
