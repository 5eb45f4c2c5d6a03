/*
 * Holds inspector-edited lists of enemy audio clips in five categories (general, hit, step, death,
 * QTE attack), where each entry carries flags for the small, medium, large and underwater groups.
 * Static getters return the clips of one category that match a group. The class also limits how
 * many enemies may play general and step sounds. Every three seconds it snapshots the spawner's
 * enemies sorted by distance to the player. playGeneral and playStep then accept an instance ID
 * only if it sits within the first N of that snapshot, where N is a cap chosen by the active
 * scene's name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[Serializable]
public class SoundEnemyManager : PersistentSingleton<SoundEnemyManager>
{
    [SerializeField] public List<SoundTypeGeneral> SoundGeneral = new List<SoundTypeGeneral>();
    [SerializeField] public List<SoundTypeGeneral> SoundHit = new List<SoundTypeGeneral>();//for hitting
    [SerializeField] public List<SoundTypeGeneral> SoundStep = new List<SoundTypeGeneral>();//for steps
    [SerializeField] public List<SoundTypeGeneral> SoundDeath = new List<SoundTypeGeneral>();//for death
    [SerializeField] public List<SoundTypeGeneral> SoundQTEAttack = new List<SoundTypeGeneral>();//for qte attack
    /// <summary>
    /// Replaced as a whole by UpdateCacheEnemy and kept sorted nearest-first; playGeneral and
    /// playStep read it.
    /// </summary>
    public List<NavPointEnemyController> Enemy = new List<NavPointEnemyController>();//cache enemy

    [SerializeField] public float musicMute;
    [SerializeField] public float bqSoundsMute;
    [SerializeField] public float enemiesMute;
    /// <summary>
    /// Caps on how many of the nearest enemies may play step sounds; MaxStep picks one of these by
    /// scene name. A cap of 3 lets only the three closest enemies step audibly.
    /// </summary>
    [SerializeField] public int MaxStepMap1;
    [SerializeField] public int MaxStepMap2;
    [SerializeField] public int MaxStepMap3;
    [SerializeField] public int MaxStepMap4;
    [SerializeField] public int MaxStepMap5;
    [SerializeField] public int MaxStepMapUnderwater;
    /// <summary>
    /// Caps on how many of the nearest enemies may play general sounds; MaxGeneral picks one of
    /// these by scene name.
    /// </summary>
    [SerializeField] public int MaxGeneralMap1;
    [SerializeField] public int MaxGeneralMap2;
    [SerializeField] public int MaxGeneralMap3;
    [SerializeField] public int MaxGeneralMap4;
    [SerializeField] public int MaxGeneralMap5;
    [SerializeField] public int MaxGeneralMapUnderwater;

    protected SoundEnemyManager()
    {
    }

    internal void Init()
    {
    }

    void Start()
    {
        // Unity finds the method by its string name, so renaming UpdateCacheEnemy silently stops
        // the refresh. The first run is after one second and then every three, so the cached order
        // can lag the real positions by up to three seconds.
        InvokeRepeating("UpdateCacheEnemy", 1.0f, 3.0f);
    }

    private void UpdateCacheEnemy()
    {
        // Any exception while sorting, for example one thrown from GetDistanceToPlayer, is
        // swallowed, and the previous snapshot stays in Enemy.
        try
        {
            // When the spawner is missing or has no enemies, Enemy is left as it was. It keeps the
            // last non-empty snapshot until a later refresh finds enemies again.
            if (SpawnController.instance != null && SpawnController.instance.enemiesOnMap.Count > 0)
            {
                // OrderBy sorts ascending by distance, and ToList builds a new list. Enemies
                // spawned or removed after this call are not seen until the next refresh.
                Enemy = SpawnController.instance.enemiesOnMap.OrderBy(w => w.GetDistanceToPlayer()).ToList();
            }
        }
        catch
        {
        }
    }

    //Create a group of sound
    public void newSoundGeneral()
    {
        // Appends an entry with default values at the end of the list.
        SoundGeneral.Add(new SoundTypeGeneral());
    }

    //remove a group of sound
    //i is the index of the element
    public void delSoundGeneral(int i)
    {
        // Throws ArgumentOutOfRangeException if i is outside the list, and every later entry
        // shifts down one index.
        SoundGeneral.RemoveAt(i);
    }


    //Create a group of sound
    public void newSoundStep()
    {
        SoundStep.Add(new SoundTypeGeneral());
    }


    //remove a group of sound
    //i is the index of the element
    public void delSoundStep(int i)
    {
        SoundStep.RemoveAt(i);
    }


    // Return true if i want to play a sound from current enemy
    public bool playGeneral(int idEnemyPlayer)
    {

        try
        {
            // Example: Enemy is [A at 2m, B at 5m, C at 9m] and MaxGeneral returns 2, so Take
            // keeps A and B and C's ID yields false. The match is on the GameObject's instance ID,
            // not a component's. In an unlisted scene the cap is 0, so this is always false.
            return Enemy.Take(MaxGeneral()).Where(obj => obj.gameObject.GetInstanceID() == idEnemyPlayer).ToArray().Count() > 0;
        }
        catch
        {
            // Also reached when a cached enemy has been destroyed since the last refresh, because
            // reading gameObject on it throws.
            return false;
        }

    }

    public bool playStep(int idEnemyPlayer)
    {

        try
        {
            // Same rule as playGeneral but capped by MaxStep, so the general and step limits can
            // differ per scene.
            return Enemy.Take(MaxStep()).Where(obj => obj.gameObject.GetInstanceID() == idEnemyPlayer).ToArray().Count() > 0;
        }
        catch
        {
            return false;
        }

    }

    public int MaxGeneral()
    {
        // Scene names must match exactly, including case. Any other scene gets 0, which turns off
        // capped general sounds there.
        switch (SceneManager.GetActiveScene().name)
        {
            case "Map1Harbor": return MaxGeneralMap1;
            case "Map2City": return MaxGeneralMap2;
            case "Map3Desert": return MaxGeneralMap3;
            case "Map4Temple": return MaxGeneralMap4;
            case "Map5Base": return MaxGeneralMap5;
            case "MapUnderwater": return MaxGeneralMapUnderwater;
            default: return 0;
        };
    }


    public int MaxStep()
    {
        // Same scene-to-cap mapping as MaxGeneral, returning the step caps instead.
        switch (SceneManager.GetActiveScene().name)
        {
            case "Map1Harbor": return MaxStepMap1;
            case "Map2City": return MaxStepMap2;
            case "Map3Desert": return MaxStepMap3;
            case "Map4Temple": return MaxStepMap4;
            case "Map5Base": return MaxStepMap5;
            case "MapUnderwater": return MaxStepMapUnderwater;
            default: return 0;
        };
    }

    //Return all sound generation for one group
    public static List<AudioClip> getAllSoundGeneral(soundGroup groupSound)
    {
        // With no instance the static getters return a fresh empty list, so callers can count or
        // index without a null check.
        if (PersistentSingleton<SoundEnemyManager>.Instance == null)
        {
            return new List<AudioClip>();
        }
        switch (groupSound)
        {
            // The flags are not exclusive: an entry marked both small and large appears for both
            // groups. Entries without a clip are dropped, and every call builds a new list.
            case soundGroup.small: return PersistentSingleton<SoundEnemyManager>.Instance.SoundGeneral.Where(obj => obj.small == true).Where(obj => obj.sound != null).Select(p => p.sound).ToList<AudioClip>();
            case soundGroup.medium: return PersistentSingleton<SoundEnemyManager>.Instance.SoundGeneral.Where(obj => obj.medium == true).Where(obj => obj.sound != null).Select(p => p.sound).ToList<AudioClip>();
            case soundGroup.large: return PersistentSingleton<SoundEnemyManager>.Instance.SoundGeneral.Where(obj => obj.large == true).Where(obj => obj.sound != null).Select(p => p.sound).ToList<AudioClip>();
            case soundGroup.underwater: return PersistentSingleton<SoundEnemyManager>.Instance.SoundGeneral.Where(obj => obj.underwater == true).Where(obj => obj.sound != null).Select(p => p.sound).ToList<AudioClip>();
            // soundGroup.zombies has no case here, so it lands in this default branch and gets an
            // empty list.
            default: List<AudioClip> clips = new List<AudioClip>();
                return clips;
        }
    }

    public static List<AudioClip> getAllSoundStep(soundGroup groupSound)
    {
        if (PersistentSingleton<SoundEnemyManager>.Instance == null)
        {
            return new List<AudioClip>();
        }
        switch (groupSound)
        {
            // Filters the step list with the same flag and non-null rules as getAllSoundGeneral.
            case soundGroup.small: return PersistentSingleton<SoundEnemyManager>.Instance.SoundStep.Where(obj => obj.small == true).Where(obj => obj.sound != null).Select(p => p.sound).ToList<AudioClip>();
            case soundGroup.medium: return PersistentSingleton<SoundEnemyManager>.Instance.SoundStep.Where(obj => obj.medium == true).Where(obj => obj.sound != null).Select(p => p.sound).ToList<AudioClip>();
            case soundGroup.large: return PersistentSingleton<SoundEnemyManager>.Instance.SoundStep.Where(obj => obj.large == true).Where(obj => obj.sound != null).Select(p => p.sound).ToList<AudioClip>();
            case soundGroup.underwater: return PersistentSingleton<SoundEnemyManager>.Instance.SoundStep.Where(obj => obj.underwater == true).Where(obj => obj.sound != null).Select(p => p.sound).ToList<AudioClip>();
            default: List<AudioClip> clips = new List<AudioClip>();
                return clips;
        }
    }




    public static List<AudioClip> getAllSoundHit(soundGroup groupSound)
    {
        if (PersistentSingleton<SoundEnemyManager>.Instance == null)
        {
            return new List<AudioClip>();
        }
        switch (groupSound)
        {
            // Filters the hit list with the same flag and non-null rules as getAllSoundGeneral.
            case soundGroup.small: return PersistentSingleton<SoundEnemyManager>.Instance.SoundHit.Where(obj => obj.small == true).Where(obj => obj.sound != null).Select(p => p.sound).ToList<AudioClip>();
            case soundGroup.medium: return PersistentSingleton<SoundEnemyManager>.Instance.SoundHit.Where(obj => obj.medium == true).Where(obj => obj.sound != null).Select(p => p.sound).ToList<AudioClip>();
            case soundGroup.large: return PersistentSingleton<SoundEnemyManager>.Instance.SoundHit.Where(obj => obj.large == true).Where(obj => obj.sound != null).Select(p => p.sound).ToList<AudioClip>();
            case soundGroup.underwater: return PersistentSingleton<SoundEnemyManager>.Instance.SoundHit.Where(obj => obj.underwater == true).Where(obj => obj.sound != null).Select(p => p.sound).ToList<AudioClip>();
            default: List<AudioClip> clips = new List<AudioClip>();
                return clips;
        }
    }

    //Create a group of sound
    public void newSoundHit()
    {
        SoundHit.Add(new SoundTypeGeneral());
    }

    //remove a group of sound
    //i is the index of the element
    public void delSoundHit(int i)
    {
        // Throws if i is out of range; later hit entries move down one index.
        SoundHit.RemoveAt(i);
    }





    public static List<AudioClip> getAllSoundDeath(soundGroup groupSound)
    {
        if (PersistentSingleton<SoundEnemyManager>.Instance == null)
        {
            return new List<AudioClip>();
        }
        switch (groupSound)
        {
            // Filters the death list with the same flag and non-null rules as getAllSoundGeneral.
            case soundGroup.small: return PersistentSingleton<SoundEnemyManager>.Instance.SoundDeath.Where(obj => obj.small == true).Where(obj => obj.sound != null).Select(p => p.sound).ToList<AudioClip>();
            case soundGroup.medium: return PersistentSingleton<SoundEnemyManager>.Instance.SoundDeath.Where(obj => obj.medium == true).Where(obj => obj.sound != null).Select(p => p.sound).ToList<AudioClip>();
            case soundGroup.large: return PersistentSingleton<SoundEnemyManager>.Instance.SoundDeath.Where(obj => obj.large == true).Where(obj => obj.sound != null).Select(p => p.sound).ToList<AudioClip>();
            case soundGroup.underwater: return PersistentSingleton<SoundEnemyManager>.Instance.SoundDeath.Where(obj => obj.underwater == true).Where(obj => obj.sound != null).Select(p => p.sound).ToList<AudioClip>();
            default: List<AudioClip> clips = new List<AudioClip>();
                return clips;
        }
    }

    //Create a group of sound
    public void newSoundDeath()
    {
        SoundDeath.Add(new SoundTypeGeneral());
    }

    //remove a group of sound
    //i is the index of the element
    public void delSoundDeath(int i)
    {
        // Throws if i is out of range; later death entries move down one index.
        SoundDeath.RemoveAt(i);
    }




    public static List<AudioClip> getAllSoundQTEAttack(soundGroup groupSound)
    {
        if (PersistentSingleton<SoundEnemyManager>.Instance == null)
        {
            return new List<AudioClip>();
        }
        switch (groupSound)
        {
            // Filters the QTE attack list with the same flag and non-null rules as
            // getAllSoundGeneral.
            case soundGroup.small: return PersistentSingleton<SoundEnemyManager>.Instance.SoundQTEAttack.Where(obj => obj.small == true).Where(obj => obj.sound != null).Select(p => p.sound).ToList<AudioClip>();
            case soundGroup.medium: return PersistentSingleton<SoundEnemyManager>.Instance.SoundQTEAttack.Where(obj => obj.medium == true).Where(obj => obj.sound != null).Select(p => p.sound).ToList<AudioClip>();
            case soundGroup.large: return PersistentSingleton<SoundEnemyManager>.Instance.SoundQTEAttack.Where(obj => obj.large == true).Where(obj => obj.sound != null).Select(p => p.sound).ToList<AudioClip>();
            case soundGroup.underwater: return PersistentSingleton<SoundEnemyManager>.Instance.SoundQTEAttack.Where(obj => obj.underwater == true).Where(obj => obj.sound != null).Select(p => p.sound).ToList<AudioClip>();
            default: List<AudioClip> clips = new List<AudioClip>();
                return clips;
        }
    }

  
  
    //Create a group of sound
    public void newSoundQTEAttack()
    {
        SoundQTEAttack.Add(new SoundTypeGeneral());
    }

    //remove a group of sound
    //i is the index of the element
    public void delSoundQTEAttack(int i)
    {
        // Throws if i is out of range; later QTE attack entries move down one index.
        SoundQTEAttack.RemoveAt(i);
    }

    public enum soundGroup
    {
        small,
        medium,
        large,
        underwater,
        /// <summary>
        /// No getter in this class has a case for this value, so requesting it always returns an
        /// empty list.
        /// </summary>
        zombies
    }



}
