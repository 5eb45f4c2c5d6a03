/*
 * Moves the scope view in local x and y from two inputs: aim movement forwarded through AimMoved,
 * and CamSway noise. OnAimMove smooths the aim into virtualAimPos. Update runs only while the
 * scope is shown: it clamps the aim, picks damping from how far the aim leans, and smooth-damps
 * the local position toward the noise plus the scaled aim. The TimeManager Global timeline sets
 * globalTimeScale through the ITime methods.
 */
using UnityEngine;
using MIVEFEN.ProjectModificators;

public class Follow : MonoBehaviour, ITime
{
    private static System.Action<Vector2> onAimMove;
    Vector2 aimVelocity;
    public float aimDampTime;
    public bool allowAimFollow;

    private Transform tr;
    private bool haveLightRenderer;
    public Renderer scopeLightRenderer;

    public float maxXInclination;
    public float maxYInclination;

    public CamSway camSway;
    private float velocityX;
    private float velocityY;

    private Vector2 virtualAimPos = Vector2.zero;
    public float aimMultiplier;

    private float globalTimeScale;

    private float dampX;
    private float dampY;

    public float slowDampX;
    public float slowDampY;
    public float fastDampX;
    public float fastDampY;

    private Vector2 virtualPos = Vector2.zero;
    public float noiseMultiplier = 1;
    public float xMult = 5f;
    public float yMult = 5f;
    public float deviceMult = 10;

    public float rot;

    void Awake()
    {
        if (scopeLightRenderer != null) haveLightRenderer = true;
        tr = transform;
    }

    public static void AimMoved(Vector2 dir)
    {
        if (onAimMove != null)
        {
            onAimMove(dir);
        }
    }

    void OnAimMove(Vector2 dir)
    {
        if (!allowAimFollow)
        {
            return;
        }

        // x is mirrored and the input is scaled down by deviceMult, so (20, 10) with deviceMult 10
        // becomes (-2, 1).
        dir.x *= -1;
        dir /= deviceMult;
        virtualAimPos = Vector2.SmoothDamp(virtualAimPos, dir, ref aimVelocity, aimDampTime);
    }

    void Update()
    {
        if (GameGUI.instance == null || !GameGUI.instance.isScopeActive)
        {
            return;
        }

        Vector2 aimPos = virtualAimPos;
        Vector2 swayOffset = camSway.noise;

        // Damping moves from slow to fast as the aim leans further. Lerp clamps its input, so 1 of
        // a max of 2 gives the midpoint and anything past the max gives the fast value.
        dampX = Mathf.Lerp(slowDampX, fastDampX, Mathf.Abs(aimPos.x) / maxXInclination);
        dampY = Mathf.Lerp(slowDampY, fastDampY, Mathf.Abs(aimPos.y) / maxYInclination);

        if (aimPos.x > maxXInclination)
            aimPos.x = maxXInclination;
        if (aimPos.x < -maxXInclination)
            aimPos.x = -maxXInclination;
        if (aimPos.y > maxYInclination)
            aimPos.y = maxYInclination;
        if (aimPos.y < -maxYInclination)
            aimPos.y = -maxYInclination;

        // The last argument is SmoothDamp's deltaTime, so each frame advances by globalTimeScale.
        // It stays 0, freezing the view, until StartTime or SetTime gives it a value.
        virtualPos.x = Mathf.SmoothDamp(virtualPos.x, swayOffset.x * noiseMultiplier + aimPos.x * aimMultiplier / xMult, ref velocityX, dampX * 1, float.PositiveInfinity, globalTimeScale);
        virtualPos.y = Mathf.SmoothDamp(virtualPos.y, swayOffset.y * noiseMultiplier + aimPos.y * aimMultiplier / yMult, ref velocityY, dampY * 1, float.PositiveInfinity, globalTimeScale);
        tr.SetXLocal(virtualPos.x);
        tr.SetYLocal(virtualPos.y);

        if (haveLightRenderer)
        {
            // The scope light's pattern angle comes from the player's camera rotation, with x
            // scaled by 80 and y by 30.
            rot = FPSController.instance.GetRotationX() / 80f + FPSController.instance.GetRotationY() / 30f;
            scopeLightRenderer.material.SetFloat("_RotationDegrees", rot);
        }
    }

    void OnEnable()
    {
        PersistentSingleton<TimeManager>.Instance.RegisterItem(TimeManager.Timelines.Global, this, false);
    }

    void OnDisable()
    {
        if (AppStateEventDispatcher.isQuiting)
            return;

        PersistentSingleton<TimeManager>.Instance.UnregisterItem(TimeManager.Timelines.Global, this);
    }

    public void StopTime(TimeManager.Timelines from)
    {
        globalTimeScale = 0;
    }

    public void StartTime(TimeManager.Timelines from, float time)
    {
        globalTimeScale = time;
    }

    public void SetTime(TimeManager.Timelines from, float time)
    {
        globalTimeScale = time;
    }
}
