/*
 * Component holding NavPointRoute references, empty by default.
 */
using UnityEngine;

public class NavPointSpawn : MonoBehaviour
{
    public NavPointRoute[] navPointRoutes = new NavPointRoute[0];
}
