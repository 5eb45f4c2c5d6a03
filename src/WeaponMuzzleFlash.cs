/*
 * Only holds a BulletController reference; it has no behavior of its own.
 */
using UnityEngine;

public class WeaponMuzzleFlash : MonoBehaviour
{
    public BulletController bullet;
}
