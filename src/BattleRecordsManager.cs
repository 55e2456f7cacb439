using System.Collections.Generic;

/// <summary>
/// The battles of this session against each opponent: how many were fought, won and lost, and how
/// long the last one took.
/// </summary>
public class BattleRecordsManager
{
	public class BattleRecord
	{
		public int Battles;
		public int Wins;
		public int Losses;
		public int WinsWithoutExp;
		public float LastBattleTime;
	}

	private readonly Dictionary<string, BattleRecord> records = new Dictionary<string, BattleRecord>();

	private BattleRecord Get(string opponent)
	{
		BattleRecord record;
		if (!records.TryGetValue(opponent, out record))
			records[opponent] = record = new BattleRecord();
		return record;
	}

	/// <summary>A battle against the opponent begins.</summary>
	public void AddRecord(string opponent)
	{
		Get(opponent).Battles++;
	}

	public void AddLossToRecord(string opponent, float battleTime)
	{
		var record = Get(opponent);
		record.Losses++;
		record.LastBattleTime = battleTime;
	}

	public void AddWinToRecord(string opponent, float battleTime, bool withoutExp)
	{
		var record = Get(opponent);
		record.Wins++;
		if (withoutExp)
			record.WinsWithoutExp++;
		record.LastBattleTime = battleTime;
	}
}
