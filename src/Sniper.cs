/*
 * Drives a first-person weapon from mouse and keyboard input. Update reads the buttons each frame,
 * gates shots by animation progress or by a timer, and calls Fire. Fire either casts DRCS rays
 * from the camera (a single hit, all hits, or a spread of pellet rays) or spawns a Projectile.
 * Hits are routed by object type to damage messages, particles, debug spheres, recoloring and
 * stickers, then reported to the UIManager found in Awake. Other keys cycle the fire mode, toggle
 * wall passing and multi-threading, and change the ray distance, each refreshing a text label
 * found by name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Must sit on the object that carries the Animator with a "Fire" state and must have a Camera
/// among its children, because Awake takes both from there and Update and Fire use them without
/// null checks.
/// </summary>
public class Sniper : MonoBehaviour {

    [Header("--> Debug Variables. Enable in order to see where is the hit point and the nromal <--")]
    public bool createDebugSphere;
    public bool drawHitNormal;
    public bool createStickObject;
    public bool spawnBloodParticles;
    /// <summary>
    /// When true, every ray cast in Fire passes groupsIDs to DRCS as an extra argument; when false,
    /// the overload without it is called instead.
    /// </summary>
    public bool useGroupsIDs;
    /// <summary>
    /// Applied in Update on every frame while true; turning it off later does not restore the
    /// cursor, because nothing in this class unlocks it.
    /// </summary>
    public bool lockCursor;

    [Header("---------------------------------------------------------------------------------")]
    [Tooltip("To understand how to use groupIDs, select some of the DRCM objects and move mouse over the DRCGroupID to read about it. \nNOTE: This list with IDs is used only if the \"useGroupsIDs\" option above is enabled!")]
    public string[] groupsIDs;
    /// <summary>
    /// Selects the branch taken in Fire; SwitchFireType cycles it at runtime when F is pressed.
    /// </summary>
    public FireType fireType = FireType.RayCast;
    public bool changeObjectsColor = true;
    /// <summary>
    /// Forwarded unchanged to every DRCS ray cast; the C key flips it and refreshes its label.
    /// </summary>
    public bool passTroughWalls = false;
    /// <summary>
    /// Maximum ray length handed to DRCS; ChangeShootingDistane keeps it at 10 or more once it
    /// starts at 10 or more.
    /// </summary>
    public float shootDistance = 100f;
    /// <summary>
    /// Number of pellet rays per shotgun shot; zero or less makes a shotgun shot cast nothing and
    /// only clear the UI.
    /// </summary>
    public int shotgunBulletsCount = 5;
    /// <summary>
    /// Largest sideways offset of a pellet direction on X and on Y, set against a forward component
    /// of 1 in ShotGunRay; at 0.025 the widest deviation per axis is about 1.4 degrees.
    /// </summary>
    [Range(0, 0.05f)]
    public float coneAngle = 0.025f;

    // Fire Rates for: [0] = Autogun; [1] = Shootun; [2] = Grenade Launcher
    [Range(0f, 1f)]
    public float[] fireRates;
    private Camera cam;
    private Animator anim;
    /// <summary>
    /// Tells ZOOM which direction to move the field of view; it flips only when a zoom run has
    /// finished.
    /// </summary>
    private bool zoomed;

    // Gentility Objects
    private AnimatorStateInfo animStateInfo;
    /// <summary>
    /// Time.time of the last grenade launch or projectile shot. Both write it and only the grenade
    /// cooldown reads it, so a projectile shot also postpones the next grenade.
    /// </summary>
    private float shootTime;

    [Header("--> Shooting Stuff <--")]
    public Transform bulletPos;
    public Projectile bulletProjectile;
    public float bulletRadius;
    public float bulletSpeed;

    public Transform grenadePos;
    public Projectile grenadeProjectile;
    public float grenadeRadius;
    public float grenadeSpeed;

    // Objects to activate after the Hit
    public AudioSource autogunSource;
    public AudioSource shotgunSource;
    public GameObject hitPS;

    public GameObject bloodPS;
    /// <summary>
    /// Prefabs picked at random for stickers. The list must not be empty while createStickObject is
    /// on, because Random.Range(0, 0) returns 0 and indexing an empty list throws.
    /// </summary>
    public List<DRCSticker> stickObjects = new List<DRCSticker>();

    // Debug Variables
    private GameObject settingMenu;
    private GameObject dbgTime;
    private GameObject crosshair;

    /// <summary>
    /// Optional; every use below is guarded, so shooting works even when no UIManager exists in the
    /// scene.
    /// </summary>
    private UIManager uiManager;


	// Use this for initialization
    void Awake()
    {
        // GameObject.Find returns only active objects with the exact name. A missing panel,
        // crosshair or timing label leaves its field null, and each later use checks for that
        // before touching it.
        cam = GetComponentInChildren<Camera>();
        anim = GetComponent<Animator>();
        settingMenu = GameObject.Find("PanelSideMenu");
        crosshair = GameObject.Find("Crosshair");

        // Its Text receives the real seconds that each ray-based Fire branch takes, measured with
        // realtimeSinceStartup around the cast and the hit handling.
        dbgTime = GameObject.Find("DebugTimeConsole");
        uiManager = FindObjectOfType<UIManager>();
    }

    void Start()
    {

    }

	// Update is called once per frame
	void Update () {
        // Set again on every frame, so other code that unlocks the cursor is overridden on the
        // next frame while lockCursor stays on.
        if (lockCursor)
        {
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }
			
        // Read before any CrossFade in this frame, so the fire-rate checks below see the animation
        // progress as it stood when the frame began.
        animStateInfo = anim.GetCurrentAnimatorStateInfo(0);
        // The "speed" parameter is only fed while a CharacterController exists and is enabled;
        // otherwise it keeps whatever value it had last.
        if (GetComponent<CharacterController>() && GetComponent<CharacterController>().enabled)
        {
            anim.SetFloat("speed", GetComponent<CharacterController>().velocity.magnitude);
        }
			
        // Left, right and middle buttons form one if/else-if chain, so while the left button is
        // held, right-clicks (zoom) and middle-clicks (grenade) in the same frame are ignored.
        if (Input.GetMouseButton(0))
        {
            // Shoot
            if ((fireType != FireType.Shotgun)&&(fireType!=FireType.ShotgunAll))
            {
                // CrossFade with zero duration and zero offset restarts "Fire" from its beginning,
                // so normalizedTime falls back near 0. The next shot then waits until the clip
                // reaches this fraction again; with fireRates[0] = 0.3, shots come once every 30%
                // of the clip length.
                if (animStateInfo.normalizedTime >= fireRates[0])
                {
                    anim.CrossFade("Fire", 0f, 0, 0f);
                    // The automatic-fire sound is started only when silent and is stopped on
                    // button release, so holding the button keeps one playback going instead of
                    // restarting it for every shot.
                    if (!autogunSource.isPlaying)
                    {
                        autogunSource.Play();
                    }
                    Fire();
                }
            }
            else
            {
                // Both shotgun modes share fireRates[1]; their sound is restarted on each shot
                // rather than kept running.
                if (animStateInfo.normalizedTime >= fireRates[1])
                {
                    anim.CrossFade("Fire", 0f, 0, 0f);
                    shotgunSource.Play();
                    Fire();
                }	
            }
        }
        else if (Input.GetMouseButtonDown(1))
        {
            // Zoom
            StartCoroutine("ZOOM");
        }
        else if (Input.GetMouseButtonDown(2))
        {
            // Shoot by launching a grenade
            if (Time.time > shootTime + fireRates[2])
            {
                // The grenade cooldown is in seconds: with fireRates[2] = 0.5 and a launch at
                // Time.time 10.0, the next launch is allowed only after 10.5.
                anim.CrossFade("Fire", 0f, 0, 0f);
                shootTime = Time.time;
                // Spawned at grenadePos with its rotation, then configured through Init with the
                // grenade radius and speed.
                var grenade = Instantiate (grenadeProjectile, grenadePos.position, grenadePos.rotation) as Projectile;
                grenade.Init (grenadeRadius, grenadeSpeed, true, true, ProjectileType.grenade);
            }
        }

        // Pairs with the isPlaying check above, so the looping-style autogun sound ends the moment
        // the button is released.
        if (Input.GetMouseButtonUp(0))
        {
            if (autogunSource.isPlaying)
            {
                autogunSource.Stop();
            }
        }

        // Key-press events to change the fire mode, pass through walls etc.
        if (Input.GetKeyDown(KeyCode.F))
        {
            SwitchFireType();
        }

        if (Input.GetKeyDown(KeyCode.C))
        {
            TogglePassTroughWalls();
        }

        if (Input.GetKeyDown(KeyCode.R))
        {
            // R lengthens and T shortens the ray by 10 units per press, subject to the floor kept
            // in ChangeShootingDistane.
            ChangeShootingDistane(10);
        }
        else if (Input.GetKeyDown(KeyCode.T))
        {
            ChangeShootingDistane(-10);
        }
        // End Fire mode button-press events


        // Setting menu show (otherwise not that interesting)
        if (Input.GetKeyDown(KeyCode.M) && settingMenu)
        {
            // Flips the panel Animator's "visible" bool, so the panel object must carry an
            // Animator with that parameter.
            settingMenu.GetComponent<Animator>().SetBool("visible", !settingMenu.GetComponent<Animator>().GetBool("visible"));
        }

        // Multi-Threading Option
        if (Input.GetKeyDown(KeyCode.P))
        {
            // UseMT is a static flag on DRCS, shared rather than held per weapon; the label is
            // refreshed right after so it matches the new state.
            DRCS.UseMT = !DRCS.UseMT;
            if (this.uiManager)
            {
                this.uiManager.PrintMT();
            }
        }

        // Quits the game
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Application.Quit has no effect when running inside the editor.
            Application.Quit();
        }
	}

    /// <summary>
    /// Picks independent random X and Y offsets in [-coneAngle, coneAngle], builds a local
    /// direction with Z = 1 and rotates it into world space with the camera, so pellets scatter
    /// over a square pattern around the view axis. For example, vX = 0.02 and vY = -0.01 aim about
    /// 1.1 degrees right and 0.6 degrees down. The vector is not normalized, and its length is
    /// slightly above 1.
    /// </summary>
    private DRCRay ShotGunRay()
    {
        float vY = Random.Range(-coneAngle, coneAngle);
        float vX = Random.Range(-coneAngle, coneAngle);
        return new DRCRay(cam.transform.position, cam.transform.TransformDirection(new Vector3(vX, vY, 1)));
    }

    /// <summary>
    /// Performs one shot in the current fireType after Update has applied the fire-rate gate. Ray
    /// modes cast from DRCRay.RayCastMainCam() or from ShotGunRay and hand each result to effects
    /// and to uiManager; Projectile mode spawns a bullet instead.
    /// </summary>
    void Fire()
    {
        // Activates the muzzle spark animation for a while
        BroadcastMessage("MuzzleShow", SendMessageOptions.DontRequireReceiver);
        switch (fireType)
        {
            // * * * CASE #1 * * *

            case FireType.RayCast:
                // Start of the real-time measurement that ends with the dbgTime label below.
                float dbgTimeD = Time.realtimeSinceStartup;
                // A fresh DRCHitInfo is filled by reference; a hitObject still null after the call
                // is how a miss is detected below.
                DRCHitInfo hit = new DRCHitInfo();
                if (this.useGroupsIDs)
                {
                    DRCS.RayCast(DRCRay.RayCastMainCam(), shootDistance, ref hit, passTroughWalls, this.groupsIDs);
                }
                else
                {
                    DRCS.RayCast(DRCRay.RayCastMainCam(), shootDistance, ref hit, passTroughWalls);
                }
                if (hit.hitObject != null)
                {
                    // Collider hits get only the impact particle. Skinned and rigid meshes get
                    // damage and visual feedback, and any other object type gets only the UI
                    // print.
                    if (hit.hitObjectType != ObjectType.Collider)
                    {
                        if (hit.hitObjectType == ObjectType.SkinnedMesh)
                        {
                            if (hit.hitObject)
                            {
                                hit.hitObject.SendMessage("ApplyDamage", hit, SendMessageOptions.DontRequireReceiver);
                            }

                            // A hit tagged "head" also receives Kill after ApplyDamage; both use
                            // DontRequireReceiver, so targets without these handlers are skipped
                            // without an error.
                            if (hit.drcTag == "head")
                            {
                                hit.hitObject.SendMessage("Kill", SendMessageOptions.DontRequireReceiver);
                            }

                            // Spawns a blood like particle system
                            if (spawnBloodParticles && bloodPS)
                            {
                                // Blood uses the prefab's own rotation, not the surface normal,
                                // and is placed at the exact hit point.
                                Instantiate(bloodPS, hit.hitPoint, bloodPS.transform.rotation);
                            }
                           
                            // Create a debug drawing
                            if (createDebugSphere)
                            {
                                DRCD.CreateSphere(hit.hitPoint, 0.05f, "HitPoint");
                            }
                                              
                            // Recolor the model to a random color
                            if (this.changeObjectsColor && hit.hitObjectRenderer)
                            {
                                // Reading Renderer.material gives that renderer its own material
                                // instance, so only the struck object changes color, not others
                                // sharing the material.
                                hit.hitObjectRenderer.material.color = new Color(Random.value, Random.value, Random.value);
                            }

                            // Stick the object to the point of hit
                            if (this.createStickObject &&
                                (hit.drcmObject as DRCMesh).CanStickObjectToMesh())
                            {
                                // The condition above casts drcmObject to DRCMesh and calls it
                                // directly, so with stickers on, skinned hits must come from a
                                // DRCMesh. Load binds the sticker to the hit triangle and
                                // barycentric position and passes the camera's forward vector.
                                DRCSticker sticker = Instantiate(stickObjects[Random.Range(0, stickObjects.Count)], hit.hitPoint, Quaternion.Euler(hit.hitNormal)) as DRCSticker;
                                sticker.Load(hit.drcmObject as DRCMesh, hit.triangleIndex, hit.barycentricCoordinate, cam.transform.forward);
                            }

                            // Update UI
                            this.GetClosestBone(hit.hitObject.GetComponent<DRCMesh>(), hit.triangleIndex, hit.barycentricCoordinate);
                        }
                        else if (hit.hitObjectType == ObjectType.RigidMesh)
                        {
                            // Rigid meshes take ApplyDamage and get the debug sphere and recolor,
                            // but no head check, blood or sticker.
                            if (hit.hitObject)
                            {
                                hit.hitObject.SendMessage("ApplyDamage", hit, SendMessageOptions.DontRequireReceiver);
                            }

                            // Create a debug drawing
                            if (createDebugSphere)
                            {
                                DRCD.CreateSphere(hit.hitPoint, 0.05f, "HitPoint");
                            }

                            // Recolor the model to a random color
                            if (this.changeObjectsColor && hit.hitObjectRenderer)
                            {
                                hit.hitObjectRenderer.material.color = new Color(Random.value, Random.value, Random.value);
                            }
                        }
                    }
                    else
                    {
                        // Collider-only hits spawn hitPS at the point and damage nothing.
                        if (hitPS)
                        {
                            Instantiate(hitPS, hit.hitPoint, hitPS.transform.rotation);
                        }
                    }
                    // For skinned hits, the bone name printed just before stays visible, because
                    // PrintHitsInformation resets the bone text only for other object types.
                    if (this.uiManager)
                    {
                        this.uiManager.PrintHitsInformation(hit);
                    }
                }
                else
                {
                    if (this.uiManager)
                    {
                        // A miss blanks the detail labels and the bone text.
                        this.uiManager.ResetConsole();
                    }
                }
                if (dbgTime)
                {
                    // Elapsed real seconds for the cast plus all hit handling above.
                    dbgTime.GetComponent<Text>().text = "No hit:" + (Time.realtimeSinceStartup - dbgTimeD).ToString();
                }
                break;

            // * * * CASE #2 * * *   !!!  RayCastAll method  !!!

            case FireType.RayCastAll:
                // Reuses dbgTimeD declared in the RayCast section, because all switch sections
                // share one scope in C#.
                dbgTimeD = Time.realtimeSinceStartup;
                // Starts empty and is replaced through ref by RayCastAll; a length of 0 after the
                // call means a miss.
                DRCHitInfo[] hits = new DRCHitInfo[0];

                if (this.useGroupsIDs)
                {
                    DRCS.RayCastAll(DRCRay.RayCastMainCam(), shootDistance, ref hits, passTroughWalls, this.groupsIDs);
                }
                else
                {
                    DRCS.RayCastAll(DRCRay.RayCastMainCam(), shootDistance, ref hits, passTroughWalls);
                }
                
                if (hits.Length > 0)
                {
                    // Each object along the ray is handled exactly as in the single-hit case, so
                    // one shot can damage, recolor and stick to several targets.
                    foreach (DRCHitInfo hitt in hits)
                    {
                        if (hitt.hitObjectType != ObjectType.Collider)
                        {
                            if (hitt.hitObjectType == ObjectType.SkinnedMesh)
                            {
                                if (hitt.hitObject)
                                {                                    
                                    hitt.hitObject.SendMessage("ApplyDamage", hitt, SendMessageOptions.DontRequireReceiver);
                                }

                                if (hitt.drcTag == "head")
                                {
                                    hitt.hitObject.SendMessage("Kill", SendMessageOptions.DontRequireReceiver);
                                }

                                // Spawns a blood like particle system
                                if (spawnBloodParticles && bloodPS)
                                {
                                    Instantiate(bloodPS, hitt.hitPoint, bloodPS.transform.rotation);
                                }

                                // Create a debug drawing
                                if (createDebugSphere)
                                {
                                    DRCD.CreateSphere(hitt.hitPoint, 0.05f, "HitPoint");
                                }

                                // Recolor the model to a random color
                                if (this.changeObjectsColor && hitt.hitObjectRenderer)
                                {
                                    hitt.hitObjectRenderer.material.color = new Color(Random.value, Random.value, Random.value);
                                }

                                // Stick the object to the point of hit
                                if (this.createStickObject && 
                                    (hitt.drcmObject as DRCMesh).CanStickObjectToMesh())
                                {
                                    DRCSticker sticker = Instantiate(stickObjects[Random.Range(0,stickObjects.Count)], hitt.hitPoint, Quaternion.Euler(hitt.hitNormal)) as DRCSticker;
                                    sticker.Load(hitt.drcmObject as DRCMesh, hitt.triangleIndex, hitt.barycentricCoordinate, cam.transform.forward);
                                }

                                // Update UI
                                this.GetClosestBone(hitt.hitObject.GetComponent<DRCMesh>(), hitt.triangleIndex, hitt.barycentricCoordinate);
                            }
                            else if (hitt.hitObjectType == ObjectType.RigidMesh)
                            {
                                if (hitt.hitObject)
                                {
                                    hitt.hitObject.SendMessage("ApplyDamage", hitt, SendMessageOptions.DontRequireReceiver);
                                }
                               
                                // Create a debug drawing
                                if (createDebugSphere)
                                {
                                    DRCD.CreateSphere(hitt.hitPoint, 0.05f, "HitPoint");
                                }

                                // Recolor the model to a random color
                                if (this.changeObjectsColor && hitt.hitObjectRenderer)
                                {
                                    hitt.hitObjectRenderer.material.color = new Color(Random.value, Random.value, Random.value);
                                }
                            }
                        }
                        else
                        {
                            if (hitPS)
                            {
                                Instantiate(hitPS, hitt.hitPoint, hitPS.transform.rotation);
                            }
                        }
                    }

                    if (this.uiManager)
                    {
                        // The array overload shows the first hit's details plus up to ten object
                        // names.
                        this.uiManager.PrintHitsInformation(hits);
                    }
                }
                else {

                    if (this.uiManager)
                    {
                        this.uiManager.ResetConsole();
                    }
                }
                if (dbgTime)
                {
                    // Elapsed real seconds for the multi-hit cast and the handling of every hit.
                    dbgTime.GetComponent<Text>().text = (Time.realtimeSinceStartup - dbgTimeD).ToString();
                }
                break;

            // * * * CASE #3 * * *

            case FireType.Shotgun:
                // Elapsed time here covers all pellets together, not a single ray.
                dbgTimeD = Time.realtimeSinceStartup;
                if (this.uiManager)
                {
                    // Cleared once before the pellets so that each hitting pellet can append its
                    // own line.
                    this.uiManager.ResetHitsList();
                }

                // Multi Shoot Cycle
                DRCHitInfo hitMS = new DRCHitInfo();
				
                // One hit object is reused for every pellet; Clear runs before each cast so a
                // pellet does not carry the previous pellet's result, and each pellet gets its own
                // random direction from ShotGunRay.
                for (int i = 0; i < shotgunBulletsCount; i++)
                {
                    hitMS.Clear();
                    if (this.useGroupsIDs)
                    {
                        DRCS.RayCast(ShotGunRay(), shootDistance, ref hitMS, passTroughWalls, groupsIDs);
                    }
                    else
                    {
                        DRCS.RayCast(ShotGunRay(), shootDistance, ref hitMS, passTroughWalls);
                    }
                    
                    // A pellet counts as a hit only when hitDistance is below float.MaxValue,
                    // unlike the hitObject null check used by the single-ray mode.
                    if (hitMS.hitDistance < float.MaxValue)
                    {
                        if (hitMS.hitObjectType != ObjectType.Collider)
                        {
                            if (hitMS.hitObjectType == ObjectType.SkinnedMesh)
                            {
                                // Create a debug drawing
                                if (createDebugSphere)
                                {
                                    DRCD.CreateSphere(hitMS.hitPoint, 0.05f, "HitPoint");
                                }

                                // Recolor the model to a random color
                                if (this.changeObjectsColor && hitMS.hitObjectRenderer)
                                {
                                    hitMS.hitObjectRenderer.material.color = new Color(Random.value, Random.value, Random.value);
                                }

                                // Stick the object to the point of hit
                                if (this.createStickObject &&
                                    (hitMS.drcmObject as DRCMesh).CanStickObjectToMesh())
                                {
                                    DRCSticker sticker = Instantiate(stickObjects[Random.Range(0,stickObjects.Count)], hitMS.hitPoint, Quaternion.Euler(hitMS.hitNormal)) as DRCSticker;
                                    sticker.Load(hitMS.drcmObject as DRCMesh, hitMS.triangleIndex, hitMS.barycentricCoordinate, cam.transform.forward);
                                }

                                // Update UI
                                this.GetClosestBone(hitMS.hitObject.GetComponent<DRCMesh>(), hitMS.triangleIndex, hitMS.barycentricCoordinate);
                            }
                            else if (hitMS.hitObjectType == ObjectType.RigidMesh)
                            {
                                // Rigid-mesh pellets each send ApplyDamage with that pellet's own
                                // hit data, so three pellets on one object send three messages.
                                if (hitMS.hitObject)
                                {
                                    hitMS.hitObject.SendMessage("ApplyDamage", hitMS, SendMessageOptions.DontRequireReceiver);
                                }
                                // Create a debug drawing
                                if (createDebugSphere)
                                {
                                    DRCD.CreateSphere(hitMS.hitPoint, 0.05f, "HitPoint");
                                }

                                // Recolor the model to a random color
                                if (this.changeObjectsColor && hitMS.hitObjectRenderer)
                                {
                                    hitMS.hitObjectRenderer.material.color = new Color(Random.value, Random.value, Random.value);
                                }
                            }
                        }
                        else
                        {
                            if (hitPS)
                            {
                                Instantiate(hitPS, hitMS.hitPoint, hitPS.transform.rotation);
                            }
                        }
                        if (this.uiManager)
                        {
                            // Each hitting pellet appends one "You hit" line, so a target struck
                            // by three pellets is listed three times.
                            this.uiManager.UpdateHitList(hitMS);
                        }
                    }
                }
                if (this.uiManager)
                {
                    // ResetConsole blanks the detail labels and the bone text but leaves the
                    // pellet list built above intact.
                    this.uiManager.ResetConsole();
                }
                if (dbgTime)
                {
                    dbgTime.GetComponent<Text>().text = (Time.realtimeSinceStartup - dbgTimeD).ToString();
                }
                break;
                
            // * * * CASE #4 * * *

            case FireType.ShotgunAll:
                dbgTimeD = Time.realtimeSinceStartup;
                if (this.uiManager)
                {
                    this.uiManager.ResetHitsList();
                }

                // Each pellet uses RayCastAll, so a single pellet can report several objects along
                // its path.
                for (int i = 0; i < shotgunBulletsCount; i++)
                {
                    // A new empty array per pellet, so hits from the previous pellet are never
                    // processed twice.
                    DRCHitInfo[] hitsMSA = new DRCHitInfo[0];
                    if (this.useGroupsIDs)
                    {
                        DRCS.RayCastAll(ShotGunRay(), shootDistance, ref hitsMSA, passTroughWalls, groupsIDs);
                    }
                    else
                    {
                        DRCS.RayCastAll(ShotGunRay(), shootDistance, ref hitsMSA, passTroughWalls);
                    }
                	if (hitsMSA.Length > 0)
                	{
                    	foreach (DRCHitInfo hitt in hitsMSA)
                    	{
                        	// Every reported hit is filtered again by hitDistance before it is
                        	// handled or listed.
                        	if (hitt.hitDistance < float.MaxValue) {
                                if (hitt.hitObjectType != ObjectType.Collider)
                                {
                                    if (hitt.hitObjectType == ObjectType.SkinnedMesh)
                                    {
                                        // Create a debug drawing
                                        if (createDebugSphere)
                                        {
                                            DRCD.CreateSphere(hitt.hitPoint, 0.05f, "HitPoint");
                                        }

                                        // Recolor the model to a random color
                                        if (this.changeObjectsColor && hitt.hitObjectRenderer)
                                        {
                                            hitt.hitObjectRenderer.material.color = new Color(Random.value, Random.value, Random.value);
                                        }

                                        // Stick the object to the point of hit
                                        if (this.createStickObject &&
                                            (hitt.drcmObject as DRCMesh).CanStickObjectToMesh())
                                        {
                                            DRCSticker sticker = Instantiate(stickObjects[Random.Range(0,stickObjects.Count)], hitt.hitPoint, Quaternion.Euler(hitt.hitNormal)) as DRCSticker;
                                            sticker.Load(hitt.drcmObject as DRCMesh, hitt.triangleIndex, hitt.barycentricCoordinate, cam.transform.forward);
                                        }

                                        // Update UI
                                        this.GetClosestBone(hitt.hitObject.GetComponent<DRCMesh>(), hitt.triangleIndex, hitt.barycentricCoordinate);
                                    } else if (hitt.hitObjectType == ObjectType.RigidMesh)
                                    {
                                        if (hitt.hitObject)
                                        {
                                            hitt.hitObject.SendMessage("ApplyDamage", hitt, SendMessageOptions.DontRequireReceiver);
                                        }
                                        // Create a debug drawing
                                        if (createDebugSphere)
                                        {
                                            DRCD.CreateSphere(hitt.hitPoint, 0.05f, "HitPoint");
                                        }

                                        // Recolor the model to a random color
                                        if (this.changeObjectsColor && hitt.hitObjectRenderer)
                                        {
                                            hitt.hitObjectRenderer.material.color = new Color(Random.value, Random.value, Random.value);
                                        }
                                    }
                                    
                                }
                                else
                                {
                                    if (hitPS)
                                    {
                                        Instantiate(hitPS, hitt.hitPoint, hitPS.transform.rotation);
                                    }
                                }
                                if (this.uiManager)
                                {
                                    // Appends one line per hit of every pellet, after the shared
                                    // ResetHitsList at the start of this case.
                                    this.uiManager.UpdateHitList(hitt);
                                }
                        	}
                    	}
                	}
                }
                if (this.uiManager)
                {
                    this.uiManager.ResetConsole();
                }
                if (dbgTime)
                {
                    dbgTime.GetComponent<Text>().text = (Time.realtimeSinceStartup - dbgTimeD).ToString();
                }
                break;

            // * * * CASE #5 * * *

            case FireType.Projectile:
                // Writing shootTime here delays the next grenade by fireRates[2] seconds as well.
                shootTime = Time.time;
                // Spawned at bulletPos with its rotation; Init receives the bullet radius and
                // speed.
                var bullet = Instantiate (bulletProjectile, bulletPos.position, bulletPos.rotation) as Projectile;
                bullet.Init(bulletRadius, bulletSpeed, true, false, ProjectileType.bullet);
                break;
                
            default:
                break;
        }
    }

    /// <summary>
    /// Started by its name string from Update, so the method name must stay "ZOOM". It yields once
    /// per frame and moves the field of view by 100 degrees per second: down until it is 30 or less
    /// (about 0.3 s from 60), or up until it is 60 or more. The step is not clamped, so with 16 ms
    /// frames (a step of 1.6) the end value can land slightly past the limit.
    /// </summary>
    IEnumerator ZOOM()
    {
        if (zoomed == false)
        {
            while (cam.fieldOfView > 30)
            {
                cam.fieldOfView -= 100 * Time.deltaTime;
                yield return true;
            }
            zoomed = true;
        }
        else
        {
            while (cam.fieldOfView < 60)
            {
                cam.fieldOfView += 100 * Time.deltaTime;
                yield return true;
            }
            zoomed = false;
        }
    }

    /// <summary>
    /// Cycles RayCast, RayCastAll, Shotgun, ShotgunAll, Projectile, then back to RayCast, hiding
    /// the crosshair only in Projectile mode. A fireType outside these five is left unchanged.
    /// </summary>
    void SwitchFireType()
    {
        if (fireType == FireType.RayCast)
        {
            fireType = FireType.RayCastAll;
            if (crosshair)
            {
                crosshair.SetActive(true);
            }
        }
        else if (fireType == FireType.RayCastAll)
        {
            fireType = FireType.Shotgun;
            if (crosshair)
            {
                crosshair.SetActive(true);
            }
        }
        else if (fireType == FireType.Shotgun)
        {
            fireType = FireType.ShotgunAll;
            if (crosshair)
            {
                crosshair.SetActive(true);
            }
        }
        else if (fireType == FireType.ShotgunAll)
        {
            fireType = FireType.Projectile;
            if (crosshair)
            {
                crosshair.SetActive(false);
            }
        }
        else if (fireType == FireType.Projectile)
        {
            fireType = FireType.RayCast;
            if (crosshair)
            {
                crosshair.SetActive(true);
            }
        }
        // Looked up by name on every switch; when present, it must carry a Text component, which
        // then shows the enum name of the new mode.
        GameObject fireTypeObj = GameObject.Find("FireType");
        if (fireTypeObj)
        {
            fireTypeObj.GetComponent<Text>().text = fireType.ToString();
        }
    }
		

    /// <summary>
    /// Flips the wall-passing flag and shows "Yes" or "No" in the "PassingWalls" label when that
    /// object exists.
    /// </summary>
    void TogglePassTroughWalls()
    {
        passTroughWalls = !passTroughWalls;
        GameObject passingWalls = GameObject.Find("PassingWalls");
        if (passingWalls)
        {
            passingWalls.GetComponent<Text>().text = passTroughWalls ? "Yes" : "No";
        }
    }

    /// <summary>
    /// Adds t only while shootDistance is at least 10, then raises any result below 10 back to 10.
    /// For example, 15 with t = -10 gives 5, which becomes 10, and 10 with t = +10 gives 20. A
    /// value below 10 set elsewhere is never changed here, although the label is still refreshed.
    /// </summary>
    void ChangeShootingDistane(int t)
    {        
        if (shootDistance >= 10)
        {
            shootDistance += t;
            if (shootDistance < 10)
            {
                shootDistance = 10;
            }
        }
            
        GameObject raycastDist = GameObject.Find("RaycastDistance");
        if (raycastDist)
        {
            raycastDist.GetComponent<Text>().text = shootDistance.ToString();
        }
    }

    /// <summary>
    /// Asks the DRCMesh for the bone nearest to the hit triangle and barycentric point. The name is
    /// shown only when the mesh is present and the lookup reports success; otherwise the bone label
    /// keeps its previous text.
    /// </summary>
    public void GetClosestBone(DRCMesh skinnedObject, int triangleIndex, Vector3 barycentricCoordinate)
    {
        Transform closestBone;
        if (skinnedObject && skinnedObject.GetClosestBone(triangleIndex, barycentricCoordinate, out closestBone))
        {
            if (this.uiManager)
            {
                this.uiManager.PrintClosestBoneName(closestBone.name);
            }
        }
    }
}
