/*
 * Drives an enumerator on the owner's coroutine, passes each yielded value on to Unity, and keeps
 * the latest one in result, or null when that value is not a UnityEngine.Object.
 */
using UnityEngine;
using System.Collections;

public class CoroutineWithData {
	public Coroutine coroutine { get; private set;}
	public UnityEngine.Object result;
	private IEnumerator target;
	
	public CoroutineWithData(MonoBehaviour owner, IEnumerator target)
	{
		this.target = target;
		this.coroutine = owner.StartCoroutine(Run());
	}
	
	private IEnumerator Run() {
		while (target.MoveNext()) {
			result = target.Current as UnityEngine.Object;
			yield return target.Current;
		}
	}
}
