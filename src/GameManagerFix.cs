/*
 * MonoBehaviour that only holds references to a MissionInitializer and a GameController, with no
 * behaviour of its own.
 */
using UnityEngine;

public class GameManagerFix : MonoBehaviour
{
    public MissionInitializer missionInitializer;
    public GameController gameController;
}
