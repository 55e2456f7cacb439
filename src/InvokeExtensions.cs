using System;
using UnityEngine;

/// <summary>
/// Invoke, InvokeRepeating and CancelInvoke with a method instead of its name. The method must
/// belong to the behaviour it is invoked on.
/// </summary>
public static class InvokeExtensions
{
	public static void Invoke(this MonoBehaviour behaviour, Action method, float time)
	{
		behaviour.Invoke(method.Method.Name, time);
	}

	public static void InvokeRepeating(this MonoBehaviour behaviour, Action method, float time, float repeatRate)
	{
		behaviour.InvokeRepeating(method.Method.Name, time, repeatRate);
	}

	public static void CancelInvoke(this MonoBehaviour behaviour, Action method)
	{
		behaviour.CancelInvoke(method.Method.Name);
	}
}
