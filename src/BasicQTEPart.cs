/*
 * Base for one stage of a quick-time event. A caller runs Init with the configuration, then
 * SetTarget and SetEnemyControler, then StartPart, which starts the subclass's Iterate coroutine.
 * Init resets first, so the target and controller must be set after it, not before.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class BasicQTEPart : MonoBehaviour, IReset
{
    
    protected Transform target;
    
    protected QTEConfiguration qteConfig;
    protected NavPointEnemyController enemyController;
    protected bool aimFollow;

    protected float timer;

    protected Action onPartEnd;

    protected bool qteTutActive = false;

    public void SetTarget(Transform target)
    {
        this.target = target;
    }

    protected void CheckTutorial()
    {
        qteTutActive = TutorialManager.IsQTETutActive();
    }

    public void SetEnemyControler(NavPointEnemyController enemyController)
    {
        this.enemyController = enemyController;
    }

    public virtual void StartPart(Action onEnd)
    {
        // Kept for the subclass. The base never calls this callback itself.
        onPartEnd = onEnd;
        StartCoroutine(Iterate());
    }

    public void Init(QTEConfiguration config)
    {
        // Resetting before storing the config clears every per-run field and stops any coroutine
        // still running from an earlier use.
        ResetToDefault();
        qteConfig = config;
    }

    public virtual void ResetToDefault()
    {
        onPartEnd = null;
        timer = 0f;
        aimFollow = false;
        target = null;
        enemyController = null;
        qteTutActive = false;
        // Without this, a reused part could keep running an Iterate coroutine from a previous run.
        StopAllCoroutines();
    }

    public abstract IEnumerator Iterate();

    protected abstract void OnPartEnded();

}
