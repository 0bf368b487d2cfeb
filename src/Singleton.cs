/*
 * Abstract MonoBehaviour base whose subclasses must implement a Reset method.
 */
using UnityEngine;

public abstract class Singleton : MonoBehaviour {
	protected Singleton() {
	}

	public abstract void Reset();
}
