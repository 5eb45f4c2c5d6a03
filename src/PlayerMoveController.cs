/*
 * Moves the player sideways along its own right axis, keeping it inside local-x limits under its
 * parent and placing it on the terrain found by a downward raycast. Movement comes from the A and
 * D keys or from flags set by MoveLeft, MoveRight and MoveStop. Each step is scaled by a speed
 * read from the modificators, the frame delta and a timeline scale set through the time callbacks,
 * and a lock counter can block it. Init assigns tr and rigid, and SetMoveDistance computes the
 * limits and sets the move data without which MovePlayer does nothing. Footstep audio is unpaused
 * while moving and paused when stopped.
 */
using UnityEngine;
using System.Timers;
using UnityEngine.EventSystems;
using System;
using MIVEFEN.ProjectModificators;

public class PlayerMoveController : MonoBehaviour, IReset, ITime
{
    public static PlayerMoveController instance;

    private float speed = 4.0f;
    public Transform tr;
    public float maxPosInverter = 1.0f;
    public float maxLeftPos;
    public float maxRightPos;
    public float moveDir = 1.0f;

    public PlayerMove thisPlayerMoveData;

    public Transform rigid;

    public float _currentPosition;
    public float currentPosition
    {
        get { return _currentPosition; }
        // The range runs from minus the left distance to plus the right distance; with both at 3,
        // setting 4 stores 3. The setter reads thisPlayerMoveData, so that must be assigned first.
        set { _currentPosition = Mathf.Clamp(value, -thisPlayerMoveData.distanceLeft, thisPlayerMoveData.distanceRight); }
    }
    private int layer_mask;

    private Vector3 trParent;

    private bool moveLeft;
    private bool moveRight;
    /// <summary>
    /// Counts nested locks: each DisableMove needs a matching EnableMove, and movement is blocked
    /// only while the count is above zero, so extra EnableMove calls leave it negative but still
    /// unlocked.
    /// </summary>
    public short moveLockCounter;
    public AudioSource stepsAudioSource;

    public Action<float> onPlayerMove;

    public bool IsMoving()
    {
        return moveLeft || moveRight;
    }

    public void DisableMove()
    {
        moveLockCounter++;
    }

    public void EnableMove()
    {
        moveLockCounter--;
    }


    private bool isQuiting;
    private float timeScale = 1f;

    private void OnApplicationQuit()
    {
        isQuiting = true;
    }

    public void StopTime(TimeManager.Timelines from)
    {
        if (stepsAudioSource.isPlaying)
        {
            stepsAudioSource.Pause();
        }
        // Stopping clears the move flags and re-enables the GUI before the scale is zeroed;
        // MovePlayer(0) moves nothing either way.
        MoveStop();
        timeScale = 0f;
    }

    public void StartTime(TimeManager.Timelines from, float time)
    {
        timeScale = time;
        // Footsteps resume only when time is running again and a move flag is still set.
        if (!stepsAudioSource.isPlaying && time > 0f)
        {
            if (moveLeft || moveRight)
            {
                stepsAudioSource.Play();
            }
        }
    }

    public void SetTime(TimeManager.Timelines from, float time)
    {
        timeScale = time;
        if (!stepsAudioSource.isPlaying && time > 0f)
        {
            if (moveLeft || moveRight)
            {
                stepsAudioSource.Play();
            }
        }
    }

    public void Init()
    {
        moveLeft = moveRight = false;
        rigid = tr = transform;
        instance = this;
        // Replaces the serialized default speed with the modificator value.
        speed = ModificatorsManager.Instance.GetFloat("PlayerMoveSpeed");
    }

    private void MoveEnded()
    {
        stepsAudioSource.Pause();
    }

    public void MoveLeft()
    {
        moveLeft = true;
        moveRight = false;
        // Hides GUI elements while moving; MoveStop re-enables them.
        GameGUI.DisableGUIElements(0, 1, 2, 3, GUIManager.ElementType.life, GUIManager.ElementType.energy);
    }

    public void MoveRight()
    {
        moveLeft = false;
        moveRight = true;
        GameGUI.DisableGUIElements(0, 1, 2, 4, GUIManager.ElementType.life, GUIManager.ElementType.energy);
    }

    public void MoveStop()
    {
        moveLeft = false;
        moveRight = false;
        // A zero step re-snaps the height, fires onPlayerMove with 0 and pauses footsteps.
        MovePlayer(0f);
        GameGUI.EnableGUIElements();
    }

    public void OnEnable()
    {
        PersistentSingleton<TimeManager>.Instance.RegisterItem(TimeManager.Timelines.Global, this, false);
        layer_mask = LayerMask.GetMask("Terrain");
    }
    public void OnDisable()
    {
        if (!isQuiting)
        {
            PersistentSingleton<TimeManager>.Instance.UnregisterItem(TimeManager.Timelines.Global, this);
        }
    }

    void Awake()
    {
        ResetHandler.Register(this);
    }

    void OnDestroy()
    {
        ResetHandler.Unregister(this);
    }

    public void ResetToDefault()
    {
        moveLockCounter = 0;
        moveLeft = false;
        moveRight = false;
        MovePlayer(0f);
    }

    private void Update()
    {
        // The two checks are independent, so holding both keys applies a left and a right step in
        // the same frame, which cancel out unless the limits clamp one of them.
        if (Input.GetKey(KeyCode.A) || moveLeft)
        {
            MovePlayer(-1);
        }
        if (Input.GetKey(KeyCode.D) || moveRight)
        {
            MovePlayer(1);
        }
    }

    public float getPointTerrainHeight()
    {
        if (MissionInitializer.isUnderwater)
        {
            // Under water the height of the last computed position is kept instead of raycasting.
            return trParent.y;
        }
        RaycastHit hit;
        // Casts from 50 units above over 300 units on the Terrain layer; on a miss the hit is left
        // at its default, so the returned height is 0.
        var dist = Physics.Raycast(transform.position + Vector3.up * 50.0f, -Vector3.up, out hit, 300, layer_mask) ? hit.distance : 0;
        return hit.point.y;
    }

    private void OnDrawGizmos()
    {
        if (Application.isPlaying)
        {
            Gizmos.color = Color.green;
            Gizmos.DrawSphere(gameObject.transform.position, 0.1f);
        }
    }

    void MovePlayer(float delta)
    {
        // Locked movement returns before the callback, tutorial check and audio update.
        if (moveLockCounter > 0)
        {
            return;
        }
        if (thisPlayerMoveData == null)
        {
            return;
        }
        if (onPlayerMove != null)
        {
            // Listeners receive the raw input direction before any clamping, including 0 from stop
            // and reset calls.
            onPlayerMove(delta);
        }
        if (TutorialManager.CurrentStep(TutorialStep.TouchMoveButtons) && delta != 0)
        {
            TutorialManager.ChangeStep(TutorialStep.UseMoveButtons);
        }
        // Step length is direction times speed times frame time times timeline scale; with delta
        // 1, speed 4, 0.02 s and scale 1 it is 0.08 units.
        var xPos = delta * speed * Time.deltaTime * timeScale;
        var clampedDistance = tr.position + tr.right * xPos * moveDir;
        
        // Clamping happens in the parent's local space, where the limits from SetMoveDistance are
        // defined; the height is then replaced by the terrain height.
        var pos = tr.parent.InverseTransformPoint(clampedDistance);

        if (pos.x < maxLeftPos)
        {
            pos.x = maxLeftPos;
        }
        if (pos.x > maxRightPos)
        {
            pos.x = maxRightPos;
        }

        trParent = tr.parent.TransformPoint(pos);
        rigid.position = new Vector3(trParent.x, getPointTerrainHeight(), trParent.z);
        
        if (Mathf.Abs(delta) > 0.01f)
        {
            if (!stepsAudioSource.isPlaying)
            {
                stepsAudioSource.UnPause();
            }
            // Pitch grows with input strength: |delta| + 0.3 clamped to 0.6..1, so a full step of
            // 1 plays at pitch 1.
            stepsAudioSource.pitch = Mathf.Clamp(Mathf.Abs(delta) + 0.3f, 0.6f, 1f);
        }
        else
        {
            if (stepsAudioSource.isPlaying)
            {
                stepsAudioSource.Pause();
            }
        }

        // Accumulates the requested step rather than the clamped one; the property keeps it within
        // the move distances.
        currentPosition += xPos;
    }

    public void SetMoveDistance(PlayerMove p)
    {
        // Limits are tr's local x plus or minus the x component of its right axis in parent space
        // times distance and inverter; with right aligned to the parent x, local x 0 and distances
        // 3 they are -3 and 3.
        maxRightPos = tr.localPosition.x + (tr.parent.InverseTransformDirection(tr.right) * p.distanceRight * maxPosInverter).x;
        maxLeftPos = tr.localPosition.x - (tr.parent.InverseTransformDirection(tr.right) * p.distanceLeft * maxPosInverter).x;
        // Assigned before resetting currentPosition because the property setter clamps against
        // this data.
        thisPlayerMoveData = p;
        currentPosition = 0f;

        if (!MissionInitializer.isUnderwater)
        {
            transform.position = new Vector3(transform.position.x, getPointTerrainHeight(), transform.position.z);
        }
    }
}
