using System;

/// <summary>
/// Four values sent together, e.g. a unit's class, level, health ratio and power in a PvP result.
/// </summary>
[Serializable]
public class xy<T1, T2, T3, T4> {
	public T1 x;
	public T2 y;
	public T3 z;
	public T4 w;

	public xy(T1 x, T2 y, T3 z, T4 w) {
		this.x = x;
		this.y = y;
		this.z = z;
		this.w = w;
	}
}
