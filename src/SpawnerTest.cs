/*
 * Orbit camera around camTarget: while camTarget is set, LateUpdate places cam on a sphere around
 * it. Holding the right mouse button rotates the view and the scroll wheel changes the radius.
 * Static fields hold actualDino and the active instance. Restart destroys actualDino and spawns
 * the player again through the instance's PlayerSpawnHelper.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SpawnerTest : MonoBehaviour {
    static int enemyNR = 2;
    private static int spawnGNr = 0;

    private static int sNr = 0;
    private static int pNr = 0;

    static int width;
    static int height;


    public static GameObject actualDino;

    public static Transform camTarget;

    public Camera cam;

    public SpawnController spawnController;
    public PlayerSpawnHelper playerSpawner;

    public static SpawnerTest instance;

    /// <summary>
    /// Each Awake overwrites instance, so the last SpawnerTest to wake is the one Restart uses.
    /// </summary>
    void Awake ()
    {
        instance = this;
        width = Screen.width;
        height = Screen.height;
    }

    public Transform target;
    
    public float distance = 10.0f;
    public float xSpeed = 250.0f;
    public float ySpeed = 250.0f;
    
    public float yMinLimit = -20f;
    public float yMaxLimit = 80f;
    
    public float zoomSpeed = 120.0f;
    
    private float x ;
    private float y  = 10;

    /// <summary>
    /// Yaw and pitch are seeded from the current rotation so orbiting starts from it, and any
    /// Rigidbody has its rotation frozen.
    /// </summary>
    void Start ()
    {
        Vector3 angles = transform.eulerAngles;
        x = angles.y;
        y = angles.x;
    
        if (GetComponent<Rigidbody>())
            GetComponent<Rigidbody>().freezeRotation = true;
    }

    void LateUpdate ()
    {
        if (camTarget)
        {
            // Distance is not clamped, so enough scrolling takes it to zero or below, which places
            // the camera on or beyond the target.
            distance += Input.GetAxis("Mouse ScrollWheel");

            if (Input.GetMouseButton(1))
            {
                // Each unit of mouse axis turns xSpeed × 0.02 degrees, which is 5 degrees at the
                // default 250.
                x += (float)(Input.GetAxis("Mouse X") * xSpeed * 0.02f);
                y += (float)(Input.GetAxis("Mouse Y") * ySpeed * 0.02f);
            }
		
            // Pitch is held within yMinLimit..yMaxLimit (−20 to 80 by default), while yaw is
            // unbounded.
            y = Mathf.Clamp(y, yMinLimit, yMaxLimit);
            Quaternion rotation = Quaternion.Euler(y, x, 0);
            // The camera sits distance units back along the rotated −z from the target. For
            // example, with identity rotation and distance 10 it is at target − (0,0,10).
            Vector3 position = rotation * new Vector3(0.0f, 0.0f, -distance) + camTarget.position;
		
            cam.transform.rotation = rotation;
            cam.transform.position = position;
        }
	}
	
	/// <summary>
	/// Wraps the angle once by 360 and truncates it and both limits to int before clamping. For
	/// example, 370 becomes 10 and is then clamped.
	/// </summary>
	int ClampAngle (float angle, float min, float max) {
		if (angle < -360)
			angle += 360;
		if (angle > 360)
			angle -= 360;
		return Mathf.Clamp ((int)angle, (int)min, (int)max);
	}

    /// <summary>
    /// Needs instance to have been set by Awake, and spawns using the stored pNr index.
    /// </summary>
    public static void Restart()
    {
        if (actualDino != null)
            Destroy(actualDino);

        instance.playerSpawner.SpawnPlayer(pNr);
   }
}
