using UnityEngine;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType
{
/// <summary>
/// Explicit comes first, so it takes the value 0 and is the default of an unset field of this type.
/// </summary>
public enum CampaignChangeType
{
	Explicit,
	Unlock,
	Complete,
	Stars,
	ClaimReward,
}

public enum CampaignMatchChangeType
{
	Explicit,
	LockStateChanged,
	Stars,
	/// <summary>
	/// Lock state and stars changed together (a reset of the match data).
	/// </summary>
	All,
}

public enum CampaignRewardChangeType
{
	Explicit,
	Unlocked,
	Claimed,
}

public enum CampaignGlobalChangeType
{
	Explicit,
	
	MatchStars,
	SeasonStars,
	TotalStars,
	
	MatchUnlock,
	CampaignUnlock,
	CampaignCompleted,
	
	RewardUnlocked,
	RewardClaimed,

	DataReset,
	Init,
	/// <summary>
	/// Same value as Explicit: a change with no more specific type.
	/// </summary>
	Undefined = Explicit,
}


/// <summary>
/// The numbering starts at Unlock = 0, unlike CampaignChangeType, so members with the same name
/// hold different numbers in the two enums.
/// </summary>
public enum CampaignSOChangeType
{
	Unlock = 0,
	Complete,
	Stars,
	ClaimReward,
}

public enum CampMatchSOChangeType
{
	Unlock = 0,
	Stars,
	/// <summary>
	/// Reset is found only in this enum.
	/// </summary>
	Reset
}
}
