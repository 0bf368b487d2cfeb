/*
 * Simulates turn order ranked by speed. After acting, the actor rolls to pass entries ahead of it
 * instead of always dropping to the back, and each roll is logged.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random;

public class SpeedSim2 : MonoBehaviour
{
	[Serializable]
	public class SimPerson : IComparable
	{
		[HideInInspector]
		public string name = string.Empty;
		public float speed;
		
		[NonSerialized]
		public string skips = string.Empty;
		[NonSerialized]
		public float turns;
		
		public int CompareTo(System.Object obj)
		{
			SimPerson person = (SimPerson) obj;
			// Equal speeds get a random order on each comparison, so ties are shuffled rather than
			// fixed.
			if (Core.Util.Approximately(person.speed, speed))
			{
				return Random.Range(0, 2) == 0 ? 1 : -1;
			}
			return speed.CompareTo(person.speed);
		}
		
		public void Log()
		{
			Debug.Log("      " + name + " " + speed + " skipped: " + skips);
			skips = string.Empty;
		}
	}

	public int turns = 1;
	public float maxSkipChance = 0.25f;
	public float minSkipChance = 0.025f;
	public SimPerson[] people = new SimPerson[0];
	
	private SimPerson[] sim = new SimPerson[0];
	private int round = 1;
	private string result;
	
	public void RunSim()
	{
		round = 1;
		sim = new SimPerson[people.Length];
		for (int i = 0; i < people.Length; i++)
		{
			sim[i] = new SimPerson();
			sim[i].name = people[i].name;
			sim[i].speed = people[i].speed;
		}
		Array.Sort(sim);
		result = "RESULT\n";
		for (int i = 0; i < turns; i++)
		{
			if (i % people.Length == 0)
			{
				Debug.LogError("ROUND " + round);
				result += "\n   ROUND " + round + ": ";
				round++;
			}
			Debug.LogWarning("   TURN " + (i + 1));
			result += sim[sim.Length - 1].name + " ";
			RunTurn();
		}
		Debug.Log(result);
		Debug.Log("total turns " + turns);
		Array.Sort(sim);

		for (int i = 0; i < people.Length; i++)
		{
			Debug.Log(sim[i].name + " average wait " + turns / sim[i].turns + " turns taken " + sim[i].turns);
		}
	}

	private float SkipChance(SimPerson skipper, SimPerson skippie, int skipCount)
	{
		// Chance rises from minSkipChance to maxSkipChance as the speed gap goes from 0 to 1, then
		// is divided by the attempt number. With the defaults, a gap of 0.5 gives 0.1375 on the
		// first roll and 0.06875 on the second.
		float chance = Mathf.Lerp(minSkipChance, maxSkipChance, Mathf.Clamp01(skipper.speed - skippie.speed));
		return chance / skipCount;
	}

	private void RunTurn()
	{
		Log();

		// The last slot is the actor. Lower slots act later, so slot 0 is the back of the queue.
		SimPerson person = sim[sim.Length - 1];
		person.turns++;

		for (int i = 0; i < sim.Length; i++)
		{
			float rand = Random.Range(0.0f, 1.0f);
			person.skips += " roll " + rand;
			// A win passes sim[i] and moves on to try the next slot. If every roll wins, including
			// the one against its own slot, the actor stays last and acts again.
			if (rand < SkipChance(person, sim[i], i + 1))
			{
				person.skips += " win " + sim[i].name;
			}
			else
			{
				SimPerson carried = person;
				// Puts the actor at slot i and shifts the later slots up by one. The actor's old
				// copy in the last slot is what falls off the end.
				for (int j = i; j < sim.Length; j++)
				{
					SimPerson displaced = sim[j];
					sim[j] = carried;
					carried = displaced;
				}
				break;
			}
		}
	}
	
	private void Log()
	{
		for (int i = people.Length - 1; i >= 0; i--)
		{
			sim[i].Log();
		}
	}
}
