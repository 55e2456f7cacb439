using System.Collections;
using System.Collections.Generic;
using BackendService;
using UnityEngine;

/// <summary>
/// A coroutine that can be stopped from outside or from any of its steps. It is passed to
/// StartCoroutine like a plain iterator. A yielded IEnumerator runs inline as a sub-routine; a
/// yielded IAsyncOperation is started if it has not been, and waited for until it succeeds or
/// fails; a yielded Stopper ends the whole chain. Anything else is handed to Unity.
/// </summary>
public class ExtendedCoroutine : IEnumerator
{
	/// <summary>Yield one to end the whole chain, the routines it runs in included.</summary>
	public class Stopper { }

	private readonly Stack<IEnumerator> routines = new Stack<IEnumerator>();
	private IAsyncOperation waitingFor;
	private object current;
	private bool stopped;
	private bool stepping;

	public ExtendedCoroutine(IEnumerator routine)
	{
		routines.Push(routine);
	}

	public bool IsAlive
	{
		get { return !stopped && routines.Count > 0; }
	}

	public object Current
	{
		get { return current; }
	}

	/// <summary>
	/// No further step runs after Stop. Called from inside a step, the routines are disposed when
	/// that step returns, so their finally blocks run.
	/// </summary>
	public void Stop()
	{
		stopped = true;
		if (!stepping)
			DisposeAll();
	}

	private void DisposeAll()
	{
		while (routines.Count > 0) {
			var disposable = routines.Pop() as System.IDisposable;
			if (disposable != null)
				disposable.Dispose();
		}
	}

	public bool MoveNext()
	{
		stepping = true;
		try {
			while (true) {
				if (stopped || routines.Count == 0) {
					DisposeAll();
					return false;
				}
				if (waitingFor != null) {
					if (waitingFor.OperationState == OperationState.NotStarted || waitingFor.OperationState == OperationState.Waiting) {
						current = null;
						return true;
					}
					waitingFor = null;
				}
				var routine = routines.Peek();
				bool more = routine.MoveNext();
				if (stopped)
					continue;
				if (!more) {
					routines.Pop();
					continue;
				}
				var yielded = routine.Current;
				if (yielded is Stopper) {
					stopped = true;
				} else if (yielded is IAsyncOperation) {
					waitingFor = (IAsyncOperation)yielded;
					if (waitingFor.OperationState == OperationState.NotStarted)
						waitingFor.Start();
				} else if (yielded is IEnumerator) {
					routines.Push((IEnumerator)yielded);
				} else {
					current = yielded;
					return true;
				}
			}
		} catch {
			// A failing step ends the chain; Unity logs the exception.
			stopped = true;
			throw;
		} finally {
			stepping = false;
		}
	}

	public void Reset()
	{
		throw new System.NotSupportedException();
	}
}

public static class ExtendedCoroutineExtensions
{
	public static ExtendedCoroutine StartExtendedCoroutine(this MonoBehaviour behaviour, IEnumerator routine)
	{
		var coroutine = new ExtendedCoroutine(routine);
		behaviour.StartCoroutine(coroutine);
		return coroutine;
	}
}
