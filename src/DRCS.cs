/*
 * Keeps a static registry of DRCM objects and answers scene-wide ray, sphere-sweep, box and sphere
 * overlap queries by testing each registered object and merging the results. Ray queries first run
 * Physics.Raycast against the configured mask. That collider hit limits which object hits are
 * kept, and it is added to the result as its own entry. With multithreading on, objects are
 * pre-processed on the calling thread, cast on the thread pool in batches of up to 32 that are
 * waited on, then read back in list order. A DRCS must have run Awake before objects register or
 * any query runs, since settings are read through its static instance.
 */
using UnityEngine;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using DorviRo.RayCasting;
using System.Linq;

/// <summary>
/// Behaviour controlling all the settings and raying process in the scene.
/// </summary>
[System.Serializable]
public class DRCS : MonoBehaviour 
{
    #region Private variables
    /// <summary>
    /// Helps us to know for sure if there is a DRCS behaviour in the scene.
    /// </summary>
    static bool addedInTheScene = false;
    /// <summary>
    /// Should use multithread rays casting
    /// </summary>
    [SerializeField]
    bool useMT;
    /// <summary>
    /// Read through instance at Start to decide whether the clearing coroutine runs, and by both
    /// RayCastAll methods to look up and store entries. Switching it on after Start lets entries
    /// pile up, because ClearCache is the only thing that empties the list.
    /// </summary>
    [Tooltip("If enabled, all the rays casted at runtime will be cached for the current frame. This is useful is you have more that one system which is casting absolutely the same ray in the scene. This prevents the system from testing all potential objects for intersection more than once. \nNOTE: DON'T CHANGE AT RUNTIME")]
    /// <summary>
    /// Do we cache the rays
    /// </summary>
    public bool cachingRays;
    /// <summary>
    /// Reference to this component.
    /// </summary>
    static DRCS instance;
    #endregion
    /// <summary>
    /// Only the instance's mask matters: every Physics.Raycast in the ray queries reads
    /// instance.mask, and the static LayerMask property reads and writes this same field.
    /// </summary>
    [Tooltip("We need to check if there is some collider e.g. wall in front of the objects which we need to check for intersection. That's why the system does a Physics Raycast internaly. If you plan the objects(Enemies etc.) to have a single capsule collider to prevent penetration with the player's collider, the Physics Raycast will detect them. We don't want this to happen. Best practice is to create a custom layer for the objects (e.g. Enemies) and uncheck this layer in the mask. This way enemies colliders will be ignored by the Physics.Raycast-ing.")]
    /// <summary>
    /// The layer mask that will be used when we want to find the nearest collider in the scene
    /// </summary>
    public LayerMask mask = new LayerMask();
    /// <summary>
    /// Objects in the scene
    /// </summary>
    public static List<DRCM> DRCSObjects = new List<DRCM>();
    /// <summary>
    /// A list of DRC GO tags
    /// </summary>
    static List<string> tags = new List<string>();
    /// <summary>
    /// Separators for the tag file. Splitting on "\r\n" as well as "\n" consumes a Windows line
    /// break whole, so no '\r' is left on the end of a tag; a lone "\r" is not a separator.
    /// </summary>
    private readonly static string[] newlineChars = new[] { "\r\n", "\n" };

    /// <summary>
    /// One shared yield instruction that ClearCache returns on every loop, so no new instruction
    /// object is created each frame.
    /// </summary>
    static WaitForEndOfFrame waitForEndOfFrame = new WaitForEndOfFrame();

    /// <summary>
    /// Frame cache of grouped ray results, searched front to back by both RayCastAll methods. An
    /// entry whose hitInfos is null records a query that hit nothing. It is emptied by ClearCache
    /// after each rendered frame when caching was on at Start.
    /// </summary>
    static List<CachedObjects> cachedRaysSD = new List<CachedObjects>();
    /// <summary>
    /// Tag of body per DRC GO
    /// </summary>
    internal static int BODY_TAG = 2;
    /// <summary>
    /// Tag of head per DRC GO
    /// </summary>
    internal static int HEAD_TAG = 3;

    #region Monobehaviour callbacks

    /// <summary>
    /// Unity callback
    /// </summary>
    void Awake()
    {
        // Only the first DRCS to wake becomes instance. Unity's bool conversion also treats a
        // destroyed instance as missing, so a later DRCS can take over in that case. Every static
        // query and property reads its settings from this instance, so calling them before any
        // Awake throws NullReferenceException.
        if (!instance)
            instance = this;
        // Runs on every DRCS Awake, not only on the one that became instance, and appends to the
        // shared static tag list.
        InitTags();
        // Add drops registrations until this flag is set, so a DRCM that calls Add before the
        // first DRCS Awake is never registered. Nothing in this class sets the flag back to false.
        if (!addedInTheScene)
            addedInTheScene = true;
    }

    /// <summary>
    /// Unity callback
    /// </summary>
    void Start()
    {
        // Reads the instance's setting rather than this component's own, so on a second DRCS this
        // follows the first one's choice. A coroutine stops when its GameObject is deactivated or
        // destroyed, and after that nothing empties the cache.
        if (instance.cachingRays)
            StartCoroutine("ClearCache");
    }

    /// <summary>
    /// Init the list of tags
    /// </summary>
    void InitTags()
    {
        // Loads a TextAsset named DRCSTagsTXT from a Resources folder. The as-cast gives null both
        // for a missing asset and for an asset of another type.
        var text = Resources.Load("DRCSTagsTXT") as TextAsset;
        // With no asset the tag list stays empty, TagsCount is 0, and any GetTag call throws.
        if (!text) return;
        // StringSplitOptions.None keeps empty entries, so blank lines and a trailing line break
        // still take slots. For example, the text "a\nb\n" gives ["a", "b", ""], and each tag's id
        // equals its line index.
        var lines = text.text.Split(newlineChars, System.StringSplitOptions.None);
        // Appends rather than replaces, so ids match line indexes only when the list was empty
        // before this load.
        tags.AddRange(lines);
    }
    #endregion
    #region Static methodes

    /// <summary>
    /// Add a new object to the collection.
    /// </summary>
    /// <param name="_object">Behaviour DRCM</param>
    public static void Add(DRCM _object)
    {
        // Registration is dropped without notice until some DRCS has run Awake. Duplicates are not
        // checked, so an object added twice is tested twice by every query.
        if (addedInTheScene)
            DRCSObjects.Add(_object);
    }

    /// <summary>
    /// Remove an object from the collection.
    /// </summary>
    /// <param name="_object">Behaviour DRCM</param>
    public static void Remove(DRCM _object)
    {
        // Linear search from the front using ==. Only the first match is removed, so an object
        // added twice stays registered once after one Remove.
        for (int i = 0; i < DRCSObjects.Count; i++)
        {
            if (DRCSObjects[i] == _object)
            {
                DRCSObjects.RemoveAt(i);
                break;
            }
        }
    }

    /// <summary>
    /// Gets the current LayerMask for the Physics.Raycast
    /// </summary>
    public static LayerMask LayerMask
    {
        // Reads instance.mask and throws NullReferenceException when no DRCS has woken yet.
        get { return instance.mask; }
        // Writes the instance's serialized field, and the next Physics.Raycast in any ray query
        // uses the new mask.
        set { instance.mask = value; }
    }

    /// <summary>
    /// Clears the cache at the end of the camera rendering.
    /// </summary>
    /// <returns>The cache.</returns>
    IEnumerator ClearCache()
    {
        // Endless loop that ends only when Unity stops the coroutine.
        while (true)
        {
            // Resumes after the frame has been rendered. Entries added during one frame's updates
            // are therefore seen by every later query in that frame and are gone in the next
            // frame.
            yield return waitForEndOfFrame;
            if (cachedRaysSD.Count > 0)
                cachedRaysSD.Clear();
        }
    }


    /// <summary>
    /// Calculates intersection between an object in the scene and a ray.
    /// </summary>
    /// <param name="ray">The custom DRC ray</param>
    /// <param name="distance">Ray length</param>
    /// <param name="hitInfo">The hit info</param>
    /// <param name="ignoreColliders">We should ignore the fact that there is an collider closer to the ray source. If false the system will use Physics.Raycast to see if there is something closer and will test objects up to the hit of the solid collider. If true, the Physics.Raycast part will be ignored. </param>
    /// <returns>bool</returns>
    public static bool RayCast(DRCRay ray, float distance, ref DRCHitInfo hitInfo, bool ignoreColliders)
    {
        // A zero length returns false before anything is tested, and hitInfo keeps whatever the
        // caller passed. Other lengths, negative ones included, go on to RayCastAll.
        if (distance == 0) return false;
        // Starts empty so Length stays 0 when RayCastAll returns false without assigning the
        // array.
        DRCHitInfo[] infos = new DRCHitInfo[0];
        // The return value is not used here; whether infos has any entries decides the result.
        RayCastAll(ray, distance, ref infos, ignoreColliders);
        if (infos.Length > 0)
        {
            // infos[0] is the nearest object hit whenever an object hit passed the filters,
            // because RayCastAll sorts those and puts the collider entry after them. When only a
            // collider was hit, infos[0] is that collider's entry. Example: object hits at 2 and 5
            // with a wall at 4 and ignoreColliders false give infos [2, wall 4], and hitInfo gets
            // the hit at 2.
            hitInfo = infos[0].CopyTo();
            return true;
        }
        else return false;
    }

    /// <summary>
    /// Same steps as the ungrouped RayCast: runs the ungrouped RayCastAll and takes the first
    /// entry, or returns false when nothing was returned.
    /// </summary>
    public static bool RayCastOpti(DRCRay ray, float distance, ref DRCHitInfo hitInfo, bool ignoreColliders)
    {
        if (distance == 0) return false;
        DRCHitInfo[] infos = new DRCHitInfo[0];
        RayCastAll(ray, distance, ref infos, ignoreColliders);
        if (infos.Length > 0)
        {
            hitInfo = infos[0].CopyTo();
            return true;
        }
        else return false;
    }

    /// <summary>
    /// Calculates intersection between an object in the scene and a ray.
    /// </summary>
    /// <param name="ray">The custom DRC ray</param>
    /// <param name="distance">Ray length</param>
    /// <param name="hitInfo">The hit info</param>
    /// <param name="ignoreColliders">We should ignore the fact that there is an collider closer to the ray source. If false the system will use Physics.Raycast to see if there is something closer and will test objects up to the hit of the solid collider. If true, the Physics.Raycast part will be ignored. </param>
    /// <param name="groups">Tested only against objects from this group.</param>
    /// <returns>bool</returns>
    public static bool RayCast(DRCRay ray, float distance, ref DRCHitInfo hitInfo, bool ignoreColliders, string[] groups)
    {
        // Same as the ungrouped RayCast, but it goes through the grouped RayCastAll, which is the
        // only method that stores results in the frame cache.
        if (distance == 0) return false;
        DRCHitInfo[] infos = new DRCHitInfo[0];
        // groups arrives in RayCastAll as groupsIDs; objects whose DRCGroupID is not in it are not
        // tested.
        RayCastAll(ray, distance, ref infos, ignoreColliders, groups);
        if (infos.Length > 0)
        {
            hitInfo = infos[0].CopyTo();
            return true;
        }
        else return false;
    }

    /// <summary>
    /// Tests only hitboxes supplied by enemy controllers from SpawnController.instance, not the
    /// registry, and neither reads nor writes the frame cache. Results keep the order in which the
    /// hitboxes were gathered: they are not sorted and carry no collider entry.
    /// </summary>
    public static bool RayCastAllOptimized(DRCRay ray, float distance, ref DRCHitInfo[] hitInfos, bool ignoreColliders)
    {
        if (distance == 0) return false;
        RaycastHit unityHit = new RaycastHit();
        float maxdist = distance;
        // ray.P1 goes into Physics.Raycast's direction argument. When a collider on the mask is
        // hit within distance, maxdist shrinks to that hit's distance; otherwise it stays at
        // distance. Example: distance 50 with a wall at 12 gives maxdist 12.
        if (Physics.Raycast(ray.P0, ray.P1, out unityHit, distance, instance.mask))
        {
            maxdist = unityHit.distance;
        }
        // maxdist is passed to OrderEnemies, and the list it returns decides which controllers are
        // tested and in what order.
        List<NavPointEnemyController> npTesting = SpawnController.instance.OrderEnemies(maxdist);

        DRCHitInfo hitInfo = null;
        List<DRCHitInfo> infos = new List<DRCHitInfo>();
        List<DRCM> drcObjects = new List<DRCM>();
        // Each controller's ordered hitboxes are appended in turn, so hitboxes of earlier
        // controllers are tested first.
        for (int i = 0; i < npTesting.Count; i++)
            drcObjects.AddRange(npTesting[i].GetOrderedHitboxes());
        for (int i = 0; i < drcObjects.Count; i++)
        {
            // Skips a hitbox when its own GameObject or its root's GameObject is inactive in the
            // hierarchy.
            if (!drcObjects[i].gameObject.activeInHierarchy || !drcObjects[i].rootTransform.gameObject.activeInHierarchy)
                continue;
            // Each hitbox tests only up to maxdist, so with a wall in the way the test itself
            // stops at the wall.
            if (drcObjects[i].RayCast(ray, maxdist, ref hitInfo))
            {
                if (!ignoreColliders)
                {
                    // maxdist stays positive unless distance is negative or the collider hit lies
                    // at 0. In that usual case a hit must be within both the wall and the ray
                    // length. Example: distance 50 and a wall at 12 keep a hit at 10 and drop one
                    // at 15.
                    if (maxdist > 0)
                    {
                        if (hitInfo.hitDistance <= maxdist && hitInfo.hitDistance <= distance)
                            infos.Add(hitInfo);
                    }
                    else
                    {
                        if (hitInfo.hitDistance <= distance)
                            infos.Add(hitInfo);
                    }
                }
                else
                {
                    // With ignoreColliders true only the ray length filters here, although the
                    // hitbox test above was still bounded by maxdist.
                    if (hitInfo.hitDistance <= distance)
                        infos.Add(hitInfo);
                }
            }
        }
        // Assigned even when nothing was hit, so the caller then gets a zero-length array together
        // with false.
        hitInfos = infos.ToArray();
        return infos.Count > 0;
    }

    /// <summary>
    /// Tests one body hitbox per enemy in OrderEnemies order and returns true at the first accepted
    /// hit, which is left in hitInfo. Enemies after that one are not tested. No sorting, cache or
    /// collider entry is involved.
    /// </summary>
    public static bool RayCastAllBody(DRCRay ray, float distance, ref DRCHitInfo hitInfo, bool ignoreColliders)
    {
        if (distance == 0) return false;
        // Starts as a default RaycastHit, so its distance reads 0 when Physics.Raycast misses. The
        // checks below treat that 0 as no collider.
        RaycastHit unityHit = new RaycastHit();
        float maxdist = distance;

        if (Physics.Raycast(ray.P0, ray.P1, out unityHit, distance, instance.mask))
            maxdist = unityHit.distance;

        List<NavPointEnemyController> npTesting = SpawnController.instance.OrderEnemies(maxdist);

        for (int i = 0; i < npTesting.Count; i++)
        {
            DRCM drcObject = npTesting[i].GetBodyHitBox();
            // Skips the body hitbox when its GameObject or its root's GameObject is inactive in
            // the hierarchy.
            if (!drcObject.gameObject.activeInHierarchy || !drcObject.rootTransform.gameObject.activeInHierarchy)
                continue;
            if (drcObject.RayCast(ray, maxdist, ref hitInfo))
            {
                if (!ignoreColliders)
                {
                    // A collider counts only when its hit distance is above 0. A body hit must
                    // then be no farther than the collider: a wall at 8 rejects a body hit at 9
                    // and accepts one at 8.
                    if (unityHit.distance > 0)
                    {
                        if (hitInfo.hitDistance <= maxdist && hitInfo.hitDistance <= distance)
                            return true; ;
                    }
                    else
                    {
                        if (hitInfo.hitDistance <= distance)
                            return true; ;
                    }
                }
                else
                {
                    if (hitInfo.hitDistance <= distance)
                        return true; ;
                }
            }
        }
        // Reached when no enemy gave an accepted body hit.
        return false;
    }

    /// <summary>
    /// Calculates all the intersection between the objects in the scene and a ray.
    /// </summary>
    /// <param name="ray">The custom DRC ray</param>
    /// <param name="distance">Ray length</param>
    /// <param name="hitInfos">The hit infos</param>
    /// <param name="ignoreColliders">We should ignore the fact that there is an collider closer to the ray source.</param>
    /// /// <returns>bool</returns>
    public static bool RayCastAll(DRCRay ray, float distance, ref DRCHitInfo[] hitInfos, bool ignoreColliders)
    {
        // A zero length returns false before the cache is read, and hitInfos is left as passed.
        if (distance == 0) return false;

        // Returns a result stored earlier in this frame for the same ray, distance and
        // ignoreColliders. A stored null means "no hit" and returns false without testing again.
        // This overload only reads the cache; only the grouped overload adds entries, and an
        // entry filtered by groups is not the answer for every object.
        if (instance.cachingRays && cachedRaysSD.Count > 0)
        {
            foreach (CachedObjects cachedObject in cachedRaysSD)
            {
                if (cachedObject.ray.Equals(ray) && distance == cachedObject.distance && ignoreColliders == cachedObject.ignoreColliders && cachedObject.groupdIDs == null)
                {
                    if (cachedObject.hitInfos == null) return false;
                    hitInfos = cachedObject.hitInfos;
                    return true;
                }
            }
        }

        // No initial value is needed because Physics.Raycast assigns it as an out argument. On a
        // miss it holds the default hit whose distance is 0, and every later check uses that 0 to
        // mean no collider.
        RaycastHit unityHit;

        // Runs even when ignoreColliders is true. In that case the collider hit does not filter
        // object hits but is still added to the result. ray.P1 is the direction argument, and
        // distance bounds the cast.
        Physics.Raycast(ray.P0, ray.P1, out unityHit, distance, instance.mask);
        // Snapshot of the registry size, used by the batch loops and the result loop.
        int count = DRCSObjects.Count;
        // One variable receives each object's hit in turn; only the references added to allHits
        // are kept.
        DRCHitInfo hitInfo = null;
        List<DRCHitInfo> allHits = new List<DRCHitInfo>();
        // SupportsMT always returns true, so the threaded path is taken exactly when the
        // instance's useMT is set.
        if (UseMT && SupportsMT)
        {
            // Pre-processing runs on the calling thread before any pool work starts. An object
            // that throws here, or in its pool task, is flagged ToProcess = false so the batch
            // loops below give it a signalled event and the results skip it.
            for (int i = 0; i < DRCSObjects.Count; i++)
            {
                try
                {
                    DRCSObjects[i].PreProcessRCMT(ray, distance);
                }
                catch (System.Exception)
                {
                    if (DRCSObjects[i] != null) DRCSObjects[i].ToProcess = false;
                }
            }
            // Batch size. Each WaitAll call gets at most 32 handles, which stays within the
            // 64-handle limit of WaitHandle.WaitAll.
            const int maxLengthPerMT = 32;
            // With 32 or fewer objects there is a single batch, and each event's index equals its
            // object's index.
            if (count <= maxLengthPerMT)
            {
                ManualResetEvent[] resetEvents = new ManualResetEvent[count];
                for (int obj = 0; obj < count; obj++)
                {
                    try
                    {
                        if (DRCSObjects[obj].ToProcess)
                        {
                            resetEvents[obj] = new ManualResetEvent(false);
                            // The loop variable is copied because an anonymous method captures the
                            // variable, not its value. Without the copy, a task that ran after obj
                            // had moved on would cast and signal the wrong object.
                            int temp = obj;
                            // The pool task runs RayCastRCMT on a worker thread and captures ray
                            // and distance from this method's parameters.
                            ThreadPool.QueueUserWorkItem(delegate (object obje) {
                                try { DRCSObjects[temp].RayCastRCMT(ray, distance); }
                                catch (System.Exception) { DRCSObjects[temp].ToProcess = false; }
                                resetEvents[temp].Set();
                            });
                        }
                        else resetEvents[obj] = new ManualResetEvent(true);
                    }
                    catch (System.Exception)
                    {
                        resetEvents[obj] = new ManualResetEvent(true);
                        if (DRCSObjects[obj] != null) DRCSObjects[obj].ToProcess = false;
                    }
                }

                // Blocks the calling thread until every queued pool task has set its event. Every
                // slot must already hold an event here, which is why skipped and failed objects
                // get one created in the signalled state, and a task sets its event also when its
                // cast throws. WaitAll refuses an empty array, so with no objects nothing waits.
                if (count > 0) WaitHandle.WaitAll(resetEvents);
            }
            else
            {
                // Number of full 32-object batches. count / maxLengthPerMT is already integer
                // division, so the value is whole before RoundToInt: 70 gives 2, 64 gives 2, 33
                // gives 1.
                int fullRun = Mathf.RoundToInt(count / maxLengthPerMT);
                // True when a partial batch is left over. For 70 objects, 70/32f = 2.1875 and
                // 2.1875 % 2 = 0.1875, so one more run covers indexes 64 to 69. For 64 objects,
                // 2.0 % 2 = 0, so there is no extra run.
                bool oneMoreRun = (count / (float)maxLengthPerMT) % fullRun == 0 ? false : true;

                // offsetMT is the 1-based number of the current batch; batch k covers indexes
                // (k-1)*32 through k*32-1.
                int offsetMT = 1;
                for (int i = 0; i < fullRun; i++)
                {
                    // A new event array for each batch, filled through newIndex (0 to 31) while
                    // obj walks the global indexes.
                    ManualResetEvent[] resetEvents = new ManualResetEvent[maxLengthPerMT];
                    int newIndex = 0;
                    for (int obj = (offsetMT - 1) * maxLengthPerMT; obj < maxLengthPerMT * offsetMT; obj++)
                    {
                        try
                        {

                            if (DRCSObjects[obj].ToProcess)
                            {
                                resetEvents[newIndex] = new ManualResetEvent(false);
                                int temp = obj;
                                // The batch-local slot is copied for the same capture reason as
                                // temp, since newIndex keeps rising after the task has been
                                // queued.
                                int tempnewIndex = newIndex;
                                ThreadPool.QueueUserWorkItem(delegate (object obje) {
                                    try { DRCSObjects[temp].RayCastRCMT(ray, distance); }
                                    catch (System.Exception) { DRCSObjects[temp].ToProcess = false; }
                                    resetEvents[tempnewIndex].Set();
                                });
                            }
                            else resetEvents[newIndex] = new ManualResetEvent(true);
                        }
                        catch (System.Exception)
                        {

                            resetEvents[newIndex] = new ManualResetEvent(true);
                            if (DRCSObjects[obj] != null) DRCSObjects[obj].ToProcess = false;
                        }

                        newIndex++;
                    }
                    // Each batch must finish before the next one is queued, so this call never has
                    // more than 32 of its tasks outstanding at once.
                    WaitHandle.WaitAll(resetEvents);
                    offsetMT++;
                }

                if (oneMoreRun)
                {
                    // Sized to the remainder. With 70 objects, offsetMT is 3 after the two full
                    // runs, so the array holds 70 - 2*32 = 6 events.
                    ManualResetEvent[] resetEvents = new ManualResetEvent[count - (offsetMT - 1) * maxLengthPerMT];
                    int newIndex = 0;
                    for (int obj = (offsetMT - 1) * maxLengthPerMT; obj < count; obj++)
                    {
                        try
                        {
                            if (DRCSObjects[obj].ToProcess)
                            {
                                resetEvents[newIndex] = new ManualResetEvent(false);
                                int temp = obj;
                                int tempnewIndex = newIndex;
                                ThreadPool.QueueUserWorkItem(delegate (object obje) {
                                    try { DRCSObjects[temp].RayCastRCMT(ray, distance); }
                                    catch (System.Exception) { DRCSObjects[temp].ToProcess = false; }
                                    resetEvents[tempnewIndex].Set();
                                });
                            }
                            else resetEvents[newIndex] = new ManualResetEvent(true);
                        }
                        catch (System.Exception)
                        {
                            resetEvents[newIndex] = new ManualResetEvent(true);
                            if (DRCSObjects[obj] != null) DRCSObjects[obj].ToProcess = false;
                        }
                        newIndex++;
                    }
                    WaitHandle.WaitAll(resetEvents);
                }
            }
            // Results are read back on the calling thread, in registry order, only after every
            // batch has been waited on.
            for (int i = 0; i < count; i++)
            {
                // An exception from one object's read-back drops that object's hit, and the loop
                // goes on with the next object.
                try
                {
                    // Objects flagged off during pre-processing or casting contribute nothing.
                    if (!DRCSObjects[i].ToProcess) continue;
                    // PostProcessRCMT fills hitInfo from the work done on the pool thread and
                    // reports whether that object was hit.
                    if (DRCSObjects[i].PostProcessRCMT(ref hitInfo))
                    {
                        // With ignoreColliders false, a collider hit at a positive distance caps
                        // accepted hits at that distance, inclusive: a wall at 10 keeps an object
                        // hit at 10 and drops one at 10.5.
                        if (!ignoreColliders)
                        {
                            if (unityHit.distance > 0)
                            {
                                //only hits closer than the collider will be taken into consideration
                                if (hitInfo.hitDistance <= unityHit.distance && hitInfo.hitDistance <= distance)
                                {
                                    allHits.Add(hitInfo);
                                }
                            }
                            else
                            {
                                // No collider on the mask was hit, so only the ray length limits
                                // the hit.
                                if (hitInfo.hitDistance <= distance)
                                    allHits.Add(hitInfo);
                            }
                        }
                        else
                        {
                            if (hitInfo.hitDistance <= distance)
                            {
                                allHits.Add(hitInfo);
                            }
                        }
                    }
                }
                catch (System.Exception)
                {
                }

            }
        }
        else
        {
            // Single-threaded path. Each object is tested directly, skipping null entries and
            // objects whose own or root GameObject is inactive in the hierarchy. There is no try
            // here, so an exception from an object ends the whole query.
            for (int i = 0; i < count; i++)
            {
                if (DRCSObjects[i] != null)
                {
                    if (!DRCSObjects[i].gameObject.activeInHierarchy || !DRCSObjects[i].rootTransform.gameObject.activeInHierarchy)
                        continue;
                    // Each object tests the full ray length; the collider filtering happens
                    // afterwards.
                    if (DRCSObjects[i].RayCast(ray, distance, ref hitInfo))
                    {
                        if (!ignoreColliders)
                        {
                            if (unityHit.distance > 0)
                            {
                                //only hits closer than the collider will be taken into consideration
                                if (hitInfo.hitDistance <= unityHit.distance && hitInfo.hitDistance <= distance)
                                {
                                    allHits.Add(hitInfo);
                                }
                            }
                            else
                            {
                                if (hitInfo.hitDistance <= distance)
                                    allHits.Add(hitInfo);
                            }
                        }
                        else
                        {
                            if (hitInfo.hitDistance <= distance)
                            {
                                allHits.Add(hitInfo);
                            }
                        }
                    }
                }
            }
        }
        // OrderBy sorts ascending by hitDistance and is stable. The collider entry is added after
        // the sort, so in this branch it is always the last element. Example with ignoreColliders
        // true: object hits at 5 and 2 and a wall at 4 give [2, 5, wall 4].
        if (allHits.Count > 0)
        {
            allHits = allHits.OrderBy(x => x.hitDistance).ToList();
            if (unityHit.distance > 0)
            {
                // The collider hit becomes a DRCHitInfo of type Collider. It carries the hit
                // transform, point, normal and distance, and uses the collider's Unity tag as
                // drcTag.
                DRCHitInfo drch = new DRCHitInfo();
                drch.hitObject = unityHit.transform.gameObject;
                drch.shapeTransform = unityHit.transform ? unityHit.transform : null;
                drch.hitPoint = unityHit.point;
                drch.hitNormal = unityHit.normal;
                drch.hitDistance = unityHit.distance;
                drch.drcTag = unityHit.transform.tag;
                drch.hitObjectType = ObjectType.Collider;

                hitInfos = new DRCHitInfo[1] { drch };
                allHits.Add(drch);
            }

            // The returned array comes from the sorted list with the collider entry included. This
            // method stores nothing in the frame cache.
            hitInfos = allHits.ToArray();


            return true;
        }
        else
        {
            // No object hit passed the filters. A collider hit alone still makes the query succeed
            // with a single Collider entry, which is how RayCast can return a wall as its hit.
            if (unityHit.distance > 0)
            {
                DRCHitInfo drch = new DRCHitInfo();
                drch.hitObject = unityHit.transform.gameObject;
                drch.shapeTransform = unityHit.transform;
                drch.hitPoint = unityHit.point;
                drch.hitNormal = unityHit.normal;
                drch.hitDistance = unityHit.distance;
                drch.drcTag = unityHit.transform.tag;
                drch.hitObjectType = ObjectType.Collider;

                hitInfos = new DRCHitInfo[1] { drch };
                return true;
            }
            else return false;
        }
    }

    /// <summary>
    /// Calculates all the intersection between the objects in the scene and a ray.
    /// </summary>
    /// <param name="ray">The custom DRC ray</param>
    /// <param name="distance">Ray length</param>
    /// <param name="hitInfos">The hit infos</param>
    /// <param name="ignoreColliders">We should ignore the fact that there is an collider closer to the ray source.</param>
    /// <param name="groupsIDs">Tested only against objects from this groups.</param>
    /// <returns>bool</returns>
    public static bool RayCastAll(DRCRay ray, float distance, ref DRCHitInfo[] hitInfos, bool ignoreColliders, string[] groupsIDs)
    {
        // A zero length returns false before the cache is read. After casting, this method also
        // stores every outcome (hits, collider only, or a miss) when caching is on.
        if (distance == 0) return false;
        if (instance.cachingRays && cachedRaysSD.Count > 0)
        {
            foreach (CachedObjects cachedObject in cachedRaysSD)
            {
                // A match needs the same ray, length and ignoreColliders, and a group list equal
                // element by element in the same order, so {A, B} and {B, A} are separate entries.
                // The first matching entry ends the search.
                if (cachedObject.ray.Equals(ray) && cachedObject.distance == distance && cachedObject.ignoreColliders == ignoreColliders && cachedObject.groupdIDs.SequenceEqual(groupsIDs))
                {
                    // A stored null records a miss, so false comes back without any casting and
                    // hitInfos is left untouched.
                    if (cachedObject.hitInfos == null)
                        return false;
                    // The caller receives the cached array itself, so changing its elements
                    // changes what later matching queries in the same frame receive.
                    hitInfos = cachedObject.hitInfos;
                    return true;
                }
            }
        }

        RaycastHit unityHit;

        Physics.Raycast(ray.P0, ray.P1, out unityHit, distance, instance.mask);
        int count = DRCSObjects.Count;
        DRCHitInfo hitInfo = null;
        List<DRCHitInfo> allHits = new List<DRCHitInfo>();
        if (UseMT && SupportsMT)
        {
            for (int i = 0; i < DRCSObjects.Count; i++)
            {
                try
                {
                    // Objects outside groupsIDs are flagged off and not pre-processed, which keeps
                    // them out of the batch and result loops. A null groupsIDs makes Contains
                    // throw for every object; the catch flags each one, so nothing is tested.
                    if (!groupsIDs.Contains(DRCSObjects[i].DRCGroupID))
                    {
                        DRCSObjects[i].ToProcess = false;
                        continue;
                    }
                    else DRCSObjects[i].PreProcessRCMT(ray, distance);
                }
                catch (System.Exception)
                {
                    if (DRCSObjects[i] != null) DRCSObjects[i].ToProcess = false;
                }
            }
            const int maxLengthPerMT = 32;
            // Same batching as the ungrouped RayCastAll: one batch indexed by object when there
            // are 32 objects or fewer.
            if (count <= maxLengthPerMT)
            {
                ManualResetEvent[] resetEvents = new ManualResetEvent[count];
                for (int obj = 0; obj < count; obj++)
                {
                    try
                    {
                        if (DRCSObjects[obj].ToProcess)
                        {
                            resetEvents[obj] = new ManualResetEvent(false);
                            int temp = obj;
                            ThreadPool.QueueUserWorkItem(delegate (object obje) {
                                try { DRCSObjects[temp].RayCastRCMT(ray, distance); }
                                catch (System.Exception) { DRCSObjects[temp].ToProcess = false; }
                                resetEvents[temp].Set();
                            });
                        }
                        else resetEvents[obj] = new ManualResetEvent(true);
                    }
                    catch (System.Exception)
                    {

                        resetEvents[obj] = new ManualResetEvent(true);
                        if (DRCSObjects[obj] != null) DRCSObjects[obj].ToProcess = false;
                    }
                }

                if (count > 0) WaitHandle.WaitAll(resetEvents);
            }
            else
            {
                // Same arithmetic as the ungrouped RayCastAll: 100 objects give 3 full runs and,
                // since 3.125 % 3 = 0.125, a tail of 4 events for indexes 96 to 99.
                int fullRun = Mathf.RoundToInt(count / maxLengthPerMT);
                bool oneMoreRun = (count / (float)maxLengthPerMT) % fullRun == 0 ? false : true;

                int offsetMT = 1;
                for (int i = 0; i < fullRun; i++)
                {
                    ManualResetEvent[] resetEvents = new ManualResetEvent[maxLengthPerMT];
                    int newIndex = 0;
                    for (int obj = (offsetMT - 1) * maxLengthPerMT; obj < maxLengthPerMT * offsetMT; obj++)
                    {
                        try
                        {
                            if (DRCSObjects[obj].ToProcess)
                            {
                                resetEvents[newIndex] = new ManualResetEvent(false);
                                int temp = obj;
                                int tempnewIndex = newIndex;
                                ThreadPool.QueueUserWorkItem(delegate (object obje) {
                                    try { DRCSObjects[temp].RayCastRCMT(ray, distance); }
                                    catch (System.Exception) { DRCSObjects[temp].ToProcess = false; }
                                    resetEvents[tempnewIndex].Set();
                                });
                            }
                            else resetEvents[newIndex] = new ManualResetEvent(true);
                        }
                        catch (System.Exception)
                        {
                            resetEvents[newIndex] = new ManualResetEvent(true);
                            if (DRCSObjects[obj] != null) DRCSObjects[obj].ToProcess = false;
                        }

                        newIndex++;
                    }
                    WaitHandle.WaitAll(resetEvents);
                    offsetMT++;
                }

                if (oneMoreRun)
                {
                    ManualResetEvent[] resetEvents = new ManualResetEvent[count - (offsetMT - 1) * maxLengthPerMT];
                    int newIndex = 0;
                    for (int obj = (offsetMT - 1) * maxLengthPerMT; obj < count; obj++)
                    {
                        try
                        {
                            if (DRCSObjects[obj].ToProcess)
                            {
                                resetEvents[newIndex] = new ManualResetEvent(false);
                                int temp = obj;
                                int tempnewIndex = newIndex;
                                ThreadPool.QueueUserWorkItem(delegate (object obje) {
                                    try { DRCSObjects[temp].RayCastRCMT(ray, distance); }
                                    catch (System.Exception) { DRCSObjects[temp].ToProcess = false; }
                                    resetEvents[tempnewIndex].Set();
                                });
                            }
                            else resetEvents[newIndex] = new ManualResetEvent(true);
                        }
                        catch (System.Exception)
                        {
                            resetEvents[newIndex] = new ManualResetEvent(true);
                            if (DRCSObjects[obj] != null) DRCSObjects[obj].ToProcess = false;
                        }
                        newIndex++;
                    }
                    WaitHandle.WaitAll(resetEvents);
                }
            }
            // Hits come back in registry order, and only from objects still flagged for
            // processing.
            for (int i = 0; i < count; i++)
            {
                try
                {
                    if (!DRCSObjects[i].ToProcess) continue;
                    if (DRCSObjects[i].PostProcessRCMT(ref hitInfo))
                    {
                        if (!ignoreColliders)
                        {
                            if (unityHit.distance > 0)
                            {
                                //only hits closer than the collider will be taken into consideration
                                if (hitInfo.hitDistance <= unityHit.distance && hitInfo.hitDistance <= distance)
                                {
                                    allHits.Add(hitInfo);
                                }
                            }
                            else
                            {
                                if (hitInfo.hitDistance <= distance)
                                    allHits.Add(hitInfo);
                            }
                        }
                        else
                        {
                            if (hitInfo.hitDistance <= distance)
                            {
                                allHits.Add(hitInfo);
                            }
                        }
                    }
                }
                catch (System.Exception)
                {

                }
            }
        }
        else
        {
            // Single-threaded path that filters by group only. The try around each object turns
            // any exception, a null entry included, into skipping that object.
            for (int i = 0; i < count; i++)
            {
                try
                {
                    if (!groupsIDs.Contains(DRCSObjects[i].DRCGroupID))
                    {
                        DRCSObjects[i].ToProcess = false;
                        continue;
                    }
                    else
                    {
                        if (DRCSObjects[i].RayCast(ray, distance, ref hitInfo))
                        {
                            if (!ignoreColliders)
                            {
                                if (unityHit.distance > 0)
                                {
                                    //only hits closer than the collider will be taken into consideration
                                    if (hitInfo.hitDistance <= unityHit.distance && hitInfo.hitDistance <= distance)
                                    {
                                        allHits.Add(hitInfo);
                                    }
                                }
                                else
                                {
                                    if (hitInfo.hitDistance <= distance)
                                        allHits.Add(hitInfo);
                                }
                            }
                            else
                            {
                                if (hitInfo.hitDistance <= distance)
                                {
                                    allHits.Add(hitInfo);
                                }
                            }
                        }
                    }
                }
                catch (System.Exception)
                {

                }
            }
        }
        if (allHits.Count > 0)
        {
            // Same ordering as the ungrouped RayCastAll: sorted object hits first, then the
            // collider entry last when there is one.
            allHits = allHits.OrderBy(x => x.hitDistance).ToList();
            if (unityHit.distance > 0)
            {
                DRCHitInfo drch = new DRCHitInfo();
                drch.hitObject = unityHit.transform.gameObject;
                drch.shapeTransform = unityHit.transform ? unityHit.transform : null;
                drch.hitPoint = unityHit.point;
                drch.hitNormal = unityHit.normal;
                drch.hitDistance = unityHit.distance;
                drch.drcTag = unityHit.transform.tag;
                drch.hitObjectType = ObjectType.Collider;

                hitInfos = new DRCHitInfo[1] { drch };
                allHits.Add(drch);
            }

            hitInfos = allHits.ToArray();
            // Cached only when caching is on. The stored array is separate from the returned one
            // but filled from the same list, so both hold the same DRCHitInfo objects.
            if (instance.cachingRays)
            {
                DRCHitInfo[] cachedHitInfos = new DRCHitInfo[hitInfos.Length];
                allHits.CopyTo(cachedHitInfos);
                // The key is ray.CopyTo(), the length, ignoreColliders and groupsIDs, which are
                // the values the lookup at the top of this method compares.
                cachedRaysSD.Add(new CachedObjects(ray.CopyTo(), distance, ignoreColliders, cachedHitInfos, groupsIDs));
            }

            return true;
        }
        else
        {
            if (unityHit.distance > 0)
            {
                DRCHitInfo drch = new DRCHitInfo();
                drch.hitObject = unityHit.transform.gameObject;
                drch.shapeTransform = unityHit.transform;
                drch.hitPoint = unityHit.point;
                drch.hitNormal = unityHit.normal;
                drch.hitDistance = unityHit.distance;
                drch.drcTag = unityHit.transform.tag;
                drch.hitObjectType = ObjectType.Collider;

                hitInfos = new DRCHitInfo[1] { drch };
                // A collider-only result is cached as a one-entry array of its own.
                if (instance.cachingRays)
                {
                    DRCHitInfo[] cachedHitInfos = new DRCHitInfo[1] { drch };
                    cachedRaysSD.Add(new CachedObjects(ray.CopyTo(), distance, ignoreColliders, cachedHitInfos, groupsIDs));
                }
                return true;
            }
            else
            {
                // A complete miss is cached with null hitInfos, which the lookup turns straight
                // into false for the rest of the frame.
                if (instance.cachingRays)
                {
                    cachedRaysSD.Add(new CachedObjects(ray.CopyTo(), distance, ignoreColliders, null, groupsIDs));
                }
                return false;
            }
        }
    }


    /// <summary>
    /// Calculates all the intersection between the objects in the scene and a sphere moved from Point P0 to Point P1.
    /// </summary>
    /// <param name="radius">Sphere's radius</param>
    /// <param name="oldPosition">P0</param>
    /// <param name="currentPosition">P1</param>
    /// <param name="hitInfo">All the sphere casts hits.</param>
    /// <returns>bool</returns>
    public static bool SphereCast(float radius, Vector3 oldPosition, Vector3 currentPosition, ref DRCHitInfo[] hitInfo)
    {
        // Sweeps a sphere from oldPosition to currentPosition against every registered object and
        // returns the hits sorted by distance. No Physics.Raycast, collider entry, length guard or
        // cache is involved, and hitInfo is assigned only when something was hit.
        List<DRCHitInfo> hits = new List<DRCHitInfo>();

        int count = DRCSObjects.Count;
        // Same threaded scheme as the ray queries, with PreProcessSCMT, SphereCastMT and
        // PostProcessSCMT as the three stages.
        if (UseMT && SupportsMT)
        {
            for (int i = 0; i < DRCSObjects.Count; i++)
            {
                try
                {
                    DRCSObjects[i].PreProcessSCMT(radius, oldPosition, currentPosition);
                }
                catch (System.Exception)
                {
                    if (DRCSObjects[i] != null) DRCSObjects[i].ToProcess = false;
                }
            }
            const int maxLengthPerMT = 32;
            if (count <= maxLengthPerMT)
            {
                ManualResetEvent[] resetEvents = new ManualResetEvent[count];
                for (int i = 0; i < count; i++)
                {
                    try
                    {
                        if (DRCSObjects[i].ToProcess)
                        {
                            resetEvents[i] = new ManualResetEvent(false);
                            int temp = i;
                            ThreadPool.QueueUserWorkItem(delegate (object obje) {
                                try { DRCSObjects[temp].SphereCastMT(radius, oldPosition, currentPosition); }
                                catch (System.Exception) { DRCSObjects[temp].ToProcess = false; }
                                resetEvents[temp].Set();
                            });
                        }
                        else resetEvents[i] = new ManualResetEvent(true);
                    }
                    catch (System.Exception)
                    {
                        resetEvents[i] = new ManualResetEvent(true);
                        if (DRCSObjects[i] != null) DRCSObjects[i].ToProcess = false;
                    }
                }

                if (count > 0) WaitHandle.WaitAll(resetEvents);
            }
            else
            {
                // Batching example: 40 objects give fullRun 1 (indexes 0 to 31) and, since 1.25 %
                // 1 = 0.25, a tail of 8 events for indexes 32 to 39.
                int fullRun = Mathf.RoundToInt(count / maxLengthPerMT);
                bool oneMoreRun = (count / (float)maxLengthPerMT) % fullRun == 0 ? false : true;

                // runIndex is the 0-based batch number, so batch r covers r*32 up to but not
                // including (r+1)*32.
                int runIndex = 0;
                for (int i = 0; i < fullRun; i++)
                {
                    ManualResetEvent[] resetEvents = new ManualResetEvent[maxLengthPerMT];
                    int newIndex = 0;
                    for (int obj = runIndex * maxLengthPerMT, maxL = (runIndex + 1) * maxLengthPerMT; obj < maxL; obj++)
                    {
                        try
                        {
                            if (DRCSObjects[obj].ToProcess)
                            {
                                resetEvents[newIndex] = new ManualResetEvent(false);
                                int temp = obj;
                                int tempnewIndex = newIndex;
                                ThreadPool.QueueUserWorkItem(delegate (object obje) {
                                    try { DRCSObjects[temp].SphereCastMT(radius, oldPosition, currentPosition); }
                                    catch (System.Exception) { DRCSObjects[temp].ToProcess = false; }
                                    resetEvents[tempnewIndex].Set();
                                });
                            }
                            else resetEvents[newIndex] = new ManualResetEvent(true);
                        }
                        catch (System.Exception)
                        {
                            resetEvents[newIndex] = new ManualResetEvent(true);
                            if (DRCSObjects[obj] != null) DRCSObjects[obj].ToProcess = false;
                        }
                        newIndex++;
                    }
                    WaitHandle.WaitAll(resetEvents);
                    runIndex++;
                }

                if (oneMoreRun)
                {
                    int newIndex = 0;
                    // After the full runs, runIndex equals fullRun, so the tail starts right after
                    // the last full batch.
                    int startIndex = runIndex * maxLengthPerMT;
                    int endIndex = count;
                    ManualResetEvent[] resetEvents = new ManualResetEvent[endIndex - startIndex];
                    for (int obj = startIndex; obj < endIndex; obj++)
                    {
                        try
                        {
                            if (DRCSObjects[obj].ToProcess)
                            {
                                resetEvents[newIndex] = new ManualResetEvent(false);
                                int temp = obj;
                                int tempnewIndex = newIndex;
                                ThreadPool.QueueUserWorkItem(delegate (object obje) {
                                    try { DRCSObjects[temp].SphereCastMT(radius, oldPosition, currentPosition); }
                                    catch (System.Exception) { DRCSObjects[temp].ToProcess = false; }
                                    resetEvents[tempnewIndex].Set();
                                });
                            }
                            else resetEvents[newIndex] = new ManualResetEvent(true);
                        }
                        catch (System.Exception)
                        {
                            resetEvents[newIndex] = new ManualResetEvent(true);
                            if (DRCSObjects[obj] != null) DRCSObjects[obj].ToProcess = false;
                        }
                        newIndex++;
                    }
                    WaitHandle.WaitAll(resetEvents);
                }
            }
            // Uses DRCSObjects.Count rather than the snapshot. A fresh DRCHitInfo for each object
            // keeps every hit a separate instance in hits.
            for (int i = 0; i < DRCSObjects.Count; i++)
            {
                try
                {
                    if (!DRCSObjects[i].ToProcess) continue;
                    DRCHitInfo sphereDRCHit = new DRCHitInfo();
                    if (DRCSObjects[i].PostProcessSCMT(ref sphereDRCHit))
                    {
                        hits.Add(sphereDRCHit);
                    }
                }
                catch (System.Exception)
                {

                }
            }
        }
        else
        {
            // Single-threaded path. Skips null entries and objects whose own or root GameObject is
            // inactive; exceptions from an object are not caught here.
            for (int j = 0; j < DRCSObjects.Count; j++)
            {
                if (DRCSObjects[j] != null)
                {
                    if (!DRCSObjects[j].gameObject.activeInHierarchy || !DRCSObjects[j].rootTransform.gameObject.activeInHierarchy)
                        continue;
                    DRCHitInfo sphereDRCHit = new DRCHitInfo();
                    if (DRCSObjects[j].SphereCast(radius, oldPosition, currentPosition, ref sphereDRCHit))
                    {
                        hits.Add(sphereDRCHit);
                    }
                }
            }
        }
        if (hits.Count > 0)
        {
            // Ascending by hitDistance; the stable sort keeps registry order for equal distances.
            hits = hits.OrderBy(x => x.hitDistance).ToList();
            hitInfo = hits.ToArray();
            return true;
        }
        else return false;
    }


    /// <summary>
    /// Calculates all the intersection between the objects in the scene and a sphere moved from Point P0 to Point P1.
    /// </summary>
    /// <param name="radius">Sphere's radius</param>
    /// <param name="oldPosition">P0</param>
    /// <param name="currentPosition">P1</param>
    /// <param name="hitInfo">All the sphere casts hits.</param>
    /// <param name="groupIDs">Tested only against objects from this groups.</param>
    /// <returns>bool</returns>
    public static bool SphereCast(float radius, Vector3 oldPosition, Vector3 currentPosition, ref DRCHitInfo[] hitInfo, string[] groupIDs)
    {
        // Same as the ungrouped SphereCast, but only objects whose DRCGroupID is in groupIDs are
        // swept.
        List<DRCHitInfo> hits = new List<DRCHitInfo>();

        int count = DRCSObjects.Count;
        if (UseMT && SupportsMT)
        {
            for (int i = 0; i < DRCSObjects.Count; i++)
            {
                try
                {
                    // Objects outside the requested groups are flagged ToProcess = false, so the
                    // batch loops skip them whatever an earlier call left.
                    if (!groupIDs.Contains(DRCSObjects[i].DRCGroupID))
                    {
                        DRCSObjects[i].ToProcess = false;
                        continue;
                    }
                    DRCSObjects[i].PreProcessSCMT(radius, oldPosition, currentPosition);
                }
                catch (System.Exception)
                {
                    if (DRCSObjects[i] != null) DRCSObjects[i].ToProcess = false;
                }
            }
            const int maxLengthPerMT = 32;
            if (count <= maxLengthPerMT)
            {
                ManualResetEvent[] resetEvents = new ManualResetEvent[count];
                for (int i = 0; i < count; i++)
                {
                    try
                    {
                        if (DRCSObjects[i].ToProcess)
                        {
                            resetEvents[i] = new ManualResetEvent(false);
                            int temp = i;
                            ThreadPool.QueueUserWorkItem(delegate (object obje) {
                                try { DRCSObjects[temp].SphereCastMT(radius, oldPosition, currentPosition); }
                                catch (System.Exception) { DRCSObjects[temp].ToProcess = false; }
                                resetEvents[temp].Set();
                            });
                        }
                        else resetEvents[i] = new ManualResetEvent(true);
                    }
                    catch (System.Exception)
                    {
                        resetEvents[i] = new ManualResetEvent(true);
                        if (DRCSObjects[i] != null) DRCSObjects[i].ToProcess = false;
                    }
                }

                if (count > 0) WaitHandle.WaitAll(resetEvents);
            }
            else
            {
                // Same batch arithmetic: 64 objects give 2 full runs and, as 2.0 % 2 = 0, no tail.
                int fullRun = Mathf.RoundToInt(count / maxLengthPerMT);
                bool oneMoreRun = (count / (float)maxLengthPerMT) % fullRun == 0 ? false : true;

                int runIndex = 0;
                for (int i = 0; i < fullRun; i++)
                {
                    ManualResetEvent[] resetEvents = new ManualResetEvent[maxLengthPerMT];
                    int newIndex = 0;
                    for (int obj = runIndex * maxLengthPerMT, maxL = (runIndex + 1) * maxLengthPerMT; obj < maxL; obj++)
                    {
                        try
                        {
                            if (DRCSObjects[obj].ToProcess)
                            {
                                resetEvents[newIndex] = new ManualResetEvent(false);
                                int temp = obj;
                                int tempnewIndex = newIndex;
                                ThreadPool.QueueUserWorkItem(delegate (object obje) {
                                    try { DRCSObjects[temp].SphereCastMT(radius, oldPosition, currentPosition); }
                                    catch (System.Exception) { DRCSObjects[temp].ToProcess = false; }
                                    resetEvents[tempnewIndex].Set();
                                });
                            }
                            else resetEvents[newIndex] = new ManualResetEvent(true);
                        }
                        catch (System.Exception)
                        {
                            resetEvents[newIndex] = new ManualResetEvent(true);
                            if (DRCSObjects[obj] != null) DRCSObjects[obj].ToProcess = false;
                        }
                        newIndex++;
                    }
                    WaitHandle.WaitAll(resetEvents);
                    runIndex++;
                }

                if (oneMoreRun)
                {
                    int newIndex = 0;
                    int startIndex = runIndex * maxLengthPerMT;
                    int endIndex = count;
                    ManualResetEvent[] resetEvents = new ManualResetEvent[endIndex - startIndex];
                    for (int obj = startIndex; obj < endIndex; obj++)
                    {
                        try
                        {
                            if (DRCSObjects[obj].ToProcess)
                            {
                                resetEvents[newIndex] = new ManualResetEvent(false);
                                int temp = obj;
                                int tempnewIndex = newIndex;
                                ThreadPool.QueueUserWorkItem(delegate (object obje) {
                                    try { DRCSObjects[temp].SphereCastMT(radius, oldPosition, currentPosition); }
                                    catch (System.Exception) { DRCSObjects[temp].ToProcess = false; }
                                    resetEvents[tempnewIndex].Set();
                                });
                            }
                            else resetEvents[newIndex] = new ManualResetEvent(true);
                        }
                        catch (System.Exception)
                        {
                            resetEvents[newIndex] = new ManualResetEvent(true);
                            if (DRCSObjects[obj] != null) DRCSObjects[obj].ToProcess = false;
                        }
                        newIndex++;
                    }
                    WaitHandle.WaitAll(resetEvents);
                }
            }
            // Only objects still flagged after pre-processing and casting are read back.
            for (int i = 0; i < DRCSObjects.Count; i++)
            {
                try
                {
                    if (!DRCSObjects[i].ToProcess) continue;
                    DRCHitInfo sphereDRCHit = new DRCHitInfo();
                    if (DRCSObjects[i].PostProcessSCMT(ref sphereDRCHit))
                    {
                        hits.Add(sphereDRCHit);
                    }
                }
                catch (System.Exception)
                {
                }
            }
        }
        else
        {
            // Single-threaded grouped path. It filters by group only, does not flag objects
            // outside the groups, and catches every exception for each object so that object is
            // just skipped.
            for (int j = 0; j < DRCSObjects.Count; j++)
            {
                try
                {
                    if (!groupIDs.Contains(DRCSObjects[j].DRCGroupID)) continue;
                    DRCHitInfo sphereDRCHit = new DRCHitInfo();
                    if (DRCSObjects[j].SphereCast(radius, oldPosition, currentPosition, ref sphereDRCHit))
                    {
                        hits.Add(sphereDRCHit);
                    }
                }
                catch (System.Exception)
                {
                }
            }
        }
        if (hits.Count > 0)
        {
            // Ascending by hitDistance, with registry order kept for equal distances.
            hits = hits.OrderBy(x => x.hitDistance).ToList();
            hitInfo = hits.ToArray();
            return true;
        }
        else return false;
    }


    /// <summary>
    /// Checks if a sphere with center "center" and radius "radius" is overlaping any static mesh collider in the scene.
    /// </summary>
    /// <param name="center">Sphere's center point</param>
    /// <param name="radius">Sphere's radius</param>
    /// <param name="overlappedObjects">The objects overlapped by the sphere</param>
    /// <param name="testTriangleMesh">Should DRC perform test per trigangle in scaned objects</param>
    /// <returns>bool</returns>
    public static bool OverlapSphere(Vector3 center, float radius, ref DRCM[] overlappedObjects, bool includeExcludedObjects, bool testTriangleMesh)
    {
        // Runs on the calling thread whatever UseMT says. Each object's OverlapSphere gets the
        // shared list by ref, and entries only come from those calls, so the order follows the
        // registry; nothing is sorted or deduplicated here.
        List<DRCM> objectHitInfos = new List<DRCM>();
        for (int i = 0; i < DRCSObjects.Count; i++)
        {
            try
            {
                // Skips objects whose IsActiveAndEnabled is false. An exception from one object is
                // caught, and only that object's result is lost.
                if (!DRCSObjects[i].IsActiveAndEnabled) continue;
                DRCSObjects[i].OverlapSphere(center, radius, ref objectHitInfos, includeExcludedObjects, testTriangleMesh);
            }
            catch (System.Exception)
            {

            }
        }
        // overlappedObjects is assigned only on success; on false it keeps the caller's value.
        if (objectHitInfos.Count > 0)
        {
            overlappedObjects = objectHitInfos.ToArray();
            return true;
        }
        else return false;
    }

    /// <summary>
    /// Checks if a sphere with center "center" and radius "radius" is overlaping any static mesh collider in the scene.
    /// </summary>
    /// <param name="center">Sphere's center point</param>
    /// <param name="radius">Sphere's radius</param>
    /// <param name="overlappedObjects">The objects overlapped by the sphere</param>
    /// <param name="testTriangleMesh">Should DRC perform test per trigangle in scaned objects</param>
    /// <param name="groupIDs">Tested only against objects from this groups.</param>
    /// <returns>bool</returns>
    public static bool OverlapSphere(Vector3 center, float radius, ref DRCM[] overlappedObjects, bool includeExcludedObjects, bool testTriangleMesh, string[] groupIDs)
    {
        // Same as the ungrouped OverlapSphere, with a group check after the activity check.
        List<DRCM> objectHitInfos = new List<DRCM>();
        for (int i = 0; i < DRCSObjects.Count; i++)
        {
            try
            {
                if (!DRCSObjects[i].IsActiveAndEnabled) continue;
                if (!groupIDs.Contains(DRCSObjects[i].DRCGroupID)) continue;
                DRCSObjects[i].OverlapSphere(center, radius, ref objectHitInfos, includeExcludedObjects, testTriangleMesh);
            }
            catch (System.Exception)
            {
            }
        }
        if (objectHitInfos.Count > 0)
        {
            overlappedObjects = objectHitInfos.ToArray();
            return true;
        }
        else return false;
    }

    /// <summary>
    /// Checks if a box overlaps with static mesh collider in the scene.
    /// </summary>
    /// <param name="center">Box's center</param>
    /// <param name="extents">Box's extents</param>
    /// <param name="boxOrientation">Box's orientation in the world space</param>
    /// <param name="overlappedObjects">The objects overlapped by the box</param>
    /// <returns></returns>
    public static bool OverlapBox(Vector3 center, Vector3 extents, Quaternion boxOrientation, ref DRCM[] overlappedObjects, bool includeExcludedObjects, bool testTriangleMesh)
    {
        List<DRCM> objectHitInfos = new List<DRCM>();
        // Builds one OBB shared by every object. Its axes are the world right, up and forward
        // vectors rotated by boxOrientation, and extents are passed unchanged. Example: a 90° turn
        // about Y maps right (1,0,0) to (0,0,-1).
        OBB obb = new OBB(center, boxOrientation * Vector3.right, boxOrientation * Vector3.up, boxOrientation * Vector3.forward, extents);
        for (int i = 0; i < DRCSObjects.Count; i++)
        {
            try
            {
                // Inactive or disabled objects are skipped, and an exception from one object only
                // loses that object's result.
                if (!DRCSObjects[i].IsActiveAndEnabled) continue;
                DRCSObjects[i].OverlapBox(ref obb, boxOrientation, ref objectHitInfos, includeExcludedObjects, testTriangleMesh);
            }
            catch (System.Exception)
            {

            }
        }
        // overlappedObjects is assigned only when some object added itself; on false it is left as
        // passed.
        if (objectHitInfos.Count > 0)
        {
            overlappedObjects = objectHitInfos.ToArray();
            return true;
        }
        else return false;
    }

    /// <summary>
    /// Checks if a box overlaps with static mesh collider in the scene.
    /// </summary>
    /// <param name="center">Box's center</param>
    /// <param name="extents">Box's extents</param>
    /// <param name="boxOrientation">Box's orientation in the world space</param>
    /// <param name="overlappedObjects">The objects overlapped by the box</param>
    /// <param name="groupIDs">Tested only against objects from this groups.</param>
    /// <returns>bool</returns>
    public static bool OverlapBox(Vector3 center, Vector3 extents, Quaternion boxOrientation, ref DRCM[] overlappedObjects, bool includeExcludedObjects, bool testTriangleMesh, string[] groupIDs)
    {
        List<DRCM> objectHitInfos = new List<DRCM>();
        // Same OBB construction as the ungrouped OverlapBox, built once for all objects.
        OBB obb = new OBB(center, boxOrientation * Vector3.right, boxOrientation * Vector3.up, boxOrientation * Vector3.forward, extents);
        for (int i = 0; i < DRCSObjects.Count; i++)
        {
            try
            {
                if (!DRCSObjects[i].IsActiveAndEnabled) continue;
                // Group check after the activity check; only matching objects are tested against
                // the box.
                if (!groupIDs.Contains(DRCSObjects[i].DRCGroupID)) continue;
                DRCSObjects[i].OverlapBox(ref obb, boxOrientation, ref objectHitInfos, includeExcludedObjects, testTriangleMesh);
            }
            catch (System.Exception)
            {

            }
        }
        if (objectHitInfos.Count > 0)
        {
            overlappedObjects = objectHitInfos.ToArray();
            return true;
        }
        else return false;
    }

    #region Getters and setters
    /// <summary>
    /// Should every object in the scene use as MT.
    /// </summary>
    /// <value></value>
    public static bool SupportsMT
    {
        get
        {
            // Always true, so every threaded branch depends on UseMT alone.
            return true;
        }
    }

    /// <summary>
    /// Should every object in the scene use as MT.
    /// </summary>
    /// <value></value>
    public static bool UseMT
    {
        get
        {
            // Reads the instance's serialized useMT and throws NullReferenceException when no DRCS
            // has woken.
            return instance.useMT;
        }
        set
        {
            // Takes effect from the next query; a query already running keeps the path it chose at
            // its start.
            instance.useMT = value;
        }
    }

    /// <summary>
    /// Get all the objects in the scene
    /// </summary>
    /// <returns>List of DRCM components</returns>
    public static List<DRCM> GetObjects()
    {
        // Returns the live registry, not a new list, so adding or removing through it changes what
        // every query tests.
        return DRCSObjects;
    }

    /// <summary>
    /// Get all the skinned objects in the scene
    /// </summary>
    /// <returns>List of DRCM components</returns>
    public static List<DRCM> GetSkinnedObjects()
    {
        // Builds a new list on every call and skips null entries.
        List<DRCM> objects = new List<DRCM>();
        foreach (DRCM drcm in DRCSObjects)
        {
            if (drcm != null)
            {
                if (drcm.objectType == ObjectType.SkinnedMesh)
                {
                    objects.Add(drcm);
                }
            }
        }
        return objects;
    }

    /// <summary>
    /// Get all the rigid objects in the scene
    /// </summary>
    /// <returns>List of DRCM components</returns>
    public static List<DRCM> GetRigidObjects()
    {
        // Builds a new list on every call; only non-null entries of type RigidMesh are included.
        List<DRCM> objects = new List<DRCM>();
        foreach (DRCM drcm in DRCSObjects)
        {
            if (drcm != null)
            {
                if (drcm.objectType == ObjectType.RigidMesh)
                {
                    objects.Add(drcm);
                }
            }
        }
        return objects;
    }

    /// <summary>
    /// Gets the count of skinned objects in the scene
    /// </summary>
    /// <returns>Int</returns>
    public static int GetSkinnedObjectsCount()
    {
        // Counts without building a list; null entries are not counted.
        int count = 0;
        for (int i = 0; i < DRCSObjects.Count; i++)
        {
            if (DRCSObjects[i] != null)
            {
                if (DRCSObjects[i].objectType == ObjectType.SkinnedMesh)
                {
                    count++;
                }
            }
        }
        return count;
    }

    /// <summary>
    /// Gets the count of rigid objects in the scene
    /// </summary>
    /// <returns>Int</returns>
    public static int GetRigidObjectsCount()
    {
        int count = 0;
        for (int i = 0; i < DRCSObjects.Count; i++)
        {
            if (DRCSObjects[i] != null)
            {
                if (DRCSObjects[i].objectType == ObjectType.RigidMesh)
                {
                    count++;
                }
            }
        }
        return count;
    }

    /// <summary>
    /// Get the count of all the objects in the scene
    /// </summary>
    /// <returns>Int</returns>
    public static int GetObjectsCount()
    {
        // Null entries are not counted, so the result can be smaller than DRCSObjects.Count.
        int count = 0;
        for (int i = 0; i < DRCSObjects.Count; i++)
        {
            if (DRCSObjects[i] != null)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Get a tag by ID
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public static string GetTag(int id)
    {
        // id is a zero-based line index into the loaded tags. An id outside 0 to TagsCount-1
        // throws ArgumentOutOfRangeException.
        return tags[id];
    }

    /// <summary>
    /// Get all the tags on the instance.
    /// </summary>
    /// <value></value>
    public static List<string> Tags
    {
        get
        {
            // Returns a new list each time, so callers can change it without touching the stored
            // tags, in contrast to GetObjects.
            return new List<string>(tags);
        }
    }

    /// <summary>
    /// Get the count of all the instance's tags.
    /// </summary>
    /// <value></value>
    public static int TagsCount
    {
        get
        {
            // Includes empty entries from blank lines and a trailing line break in the tag file.
            return tags.Count;
        }
    }
    #endregion
    #endregion
}
