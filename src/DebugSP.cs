/*
 * Serializable holder grouping a PlayerMove with its attack routes and an array of flags for
 * showing routes.
 */
using UnityEngine;

public class DebugSP : MonoBehaviour
{
    [System.Serializable]
    public class SPDebugData
    {
        [SerializeField]
        public PlayerMove move;
        [SerializeField]
        public Route[] attackRoutes;

        public bool[] showRoute;
    }

    public SPDebugData[] data;
}
