using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Turn order of a battle: each round the living characters act fastest first. Raises
/// onCharTurnUpdate at the start of every turn with the order of the round.
/// </summary>
public class CharTurnManager
{
	public delegate void charTurnUpdate(List<TurnOrderData> turnOrder);
	public static event charTurnUpdate onCharTurnUpdate;

	public BattleCharacter activeCharacter;
	public int round;
	readonly List<BattleCharacter> m_Queue = new List<BattleCharacter>();

	public List<BattleCharacter> queue { get { return m_Queue; } }

	public void Clear()
	{
		m_Queue.Clear();
		activeCharacter = null;
	}

	/// <summary>Picks the next living character, starting a new round when the queue is empty.</summary>
	public BattleCharacter NextTurn(IEnumerable<BattleCharacter> all)
	{
		m_Queue.RemoveAll(x => x == null || x.isDead);
		if (m_Queue.Count == 0)
		{
			round++;
			// Faster first; heroes before enemies on a tie, then by slot.
			m_Queue.AddRange(all.Where(x => !x.isDead)
				.OrderByDescending(x => x.character.speed)
				.ThenByDescending(x => x.isHeroTeam)
				.ThenBy(x => x.teamIndex));
		}
		if (m_Queue.Count == 0)
		{
			activeCharacter = null;
			return null;
		}
		activeCharacter = m_Queue[0];
		m_Queue.RemoveAt(0);
		if (onCharTurnUpdate != null)
		{
			// The acting character first, then who acts next this round, then the rest of the living.
			var order = new List<BattleCharacter> { activeCharacter };
			order.AddRange(m_Queue);
			order.AddRange(all.Where(x => !x.isDead && !order.Contains(x)));
			var data = order.Select(x => new TurnOrderData(x)).ToList();
			onCharTurnUpdate(data);
		}
		return activeCharacter;
	}
}
