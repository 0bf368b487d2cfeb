/*
 * Simulates turn order by priority: each turn the highest-priority entry acts, where priority is
 * speed plus time waited divided by the entry count. RunSim copies the inspector entries into a
 * working array, seeds their waits, drives RunTurn, then logs the order and per-entry averages.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random;

public class SpeedSim : MonoBehaviour
{
	[System.Serializable]
	public class SimPerson : IComparable
	{
		[HideInInspector]
		public string name = string.Empty;
		public float speed;
		public float seedValue;
		public int tieBreaker;

		[NonSerialized]
		public float turnsSinceLastTurn;
		[NonSerialized]
		public float turns;
		[HideInInspector]
		public float count;

		public float turnPrio
		{
			// Example: speed 5 with 2 turns waited among 4 entries gives 5 + 2/4 = 5.5. Each turn
			// of waiting adds 1/count.
			get { return speed + (turnsSinceLastTurn/count); }
		}
		
		/// <summary>
		/// Orders ascending by priority, then speed, then tieBreaker, so after Array.Sort the last
		/// slot acts next.
		/// </summary>
		public int CompareTo(System.Object obj)
		{
			SimPerson person = (SimPerson) obj;
			if (Core.Util.Approximately(person.turnPrio, turnPrio))
			{
				if (Core.Util.Approximately(person.speed, speed))
				{
					return tieBreaker.CompareTo(person.tieBreaker);
				}
				return speed.CompareTo(person.speed);
			}
			return turnPrio.CompareTo(person.turnPrio);
		}

		public void Log()
		{
			Debug.Log("      " + name + " " + speed + " + (" + turnsSinceLastTurn + " / " + count + ") = " + turnPrio);
		}
	}

	public int turns = 1;
	public SimPerson[] people = new SimPerson[0];

	private SimPerson[] sim = new SimPerson[0];
	private int round = 1;

	public void RunSim()
	{
		round = 1;
		sim = new SimPerson[people.Length];
		for (int i = 0; i < people.Length; i++)
		{
			sim[i] = new SimPerson();
			sim[i].name = people[i].name;
			sim[i].speed = people[i].speed;
			sim[i].seedValue = people[i].seedValue;
			sim[i].tieBreaker = people[i].tieBreaker;
			sim[i].count = people.Length;
		}
		Array.Sort(sim);
		// Sorting first decides which entry goes unseeded. The top-ranked last slot starts at zero
		// wait and the rest start at their seedValue.
		for (int i = 0; i < sim.Length - 1; i++)
		{
			sim[i].turnsSinceLastTurn = sim[i].seedValue;
		}

		string turnResult = "RESULT\n";
		for (int i = 0; i < turns; i++)
		{
			if (i % people.Length == 0)
			{
				Debug.LogError("ROUND " + round);
				turnResult += "\n   ROUND " + round + ": ";
				round++;
			}
			Debug.LogWarning("   TURN " + (i + 1));
			// Records the actor before RunTurn reorders the array.
			turnResult += sim[sim.Length - 1].name + " ";
			RunTurn();
		}
		Debug.Log(turnResult);
		Debug.Log("total turns " + turns);
		for (int i = 0; i < people.Length; i++)
		{
			// With every wait cleared, priority equals speed, so the final sort ranks entries by
			// speed and tieBreaker only.
			sim[i].turnsSinceLastTurn = 0;
		}
		Array.Sort(sim);

		for (int i = 0; i < people.Length; i++)
		{
			Debug.Log(sim[i].name + " average wait " + turns / sim[i].turns + " turns taken " + sim[i].turns);
		}
	}

	private void RunTurn()
	{
		Log();
		// The actor resets to zero and then the loop adds 1 to everyone, so the actor enters the
		// next sort with 1.
		sim[sim.Length - 1].turnsSinceLastTurn = 0;
		sim[sim.Length - 1].turns++;
		for (int i = 0; i < people.Length; i++)
		{
			sim[i].turnsSinceLastTurn++;
		}
		Array.Sort(sim);
	}

	private void Log()
	{
		for (int i = people.Length - 1; i >= 0; i--)
		{
			sim[i].Log();
		}
	}
}
