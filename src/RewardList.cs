using System.Collections.Generic;

/// <summary>
/// The rewards of a scenario, or the chests collected in it.
/// </summary>
public class RewardList : List<Reward>
{
	public void Add(int type, int subType, int lvlAmount)
	{
		Add(type, subType, lvlAmount, string.Empty);
	}

	public void Add(int type, string info)
	{
		Add(type, 0, 0, info);
	}

	public void Add(int type, int subType, int lvlAmount, string info)
	{
		Reward reward = new Reward();
		reward.type = type;
		reward.subType = subType;
		reward.lvlAmount = lvlAmount;
		reward.info = info;
		Add(reward);
	}
}
