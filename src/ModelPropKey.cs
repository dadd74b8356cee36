/// <summary>
/// Model property keys grouped into user, level, Facebook, friend and other entries. The values run
/// consecutively from UserMusic at 0, so inserting a key shifts every later number.
/// </summary>
public enum ModelPropKey
{
	UserMusic,
	UserSound,
	UserCash,
	UserEnergy,
	UserStar,
	UserLevel,
	UserProps,
	UserStartProps,
	UserLevelInfo,
	UserTask,
	UserUnlimitedEnergy,

	LevelMoves,
	LevelStars,
	LevelScore,
	LevelTargets,
	LevelTargetsInstantly,

	FacebookLoginLogout,

	UserFriends,
	FriendMaxLevel,
	FriendsAction,
	FriendsLevelInfo,

	Picture,

	SuccessfulSwitch,
	LevelTargetSatisfied,
	OnExitElement,
	CurrentMap
}
