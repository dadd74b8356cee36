/// <summary>
/// Names the columns of the tutorial table; each row is one step, linked to the next by nextIndex.
/// </summary>
public enum KeytutoConfEnum
{
	id,
	actLv,//开启等级
	actScene,
	tutoIndex,

	/// <summary>
	/// Index of the step that follows this one in the chain.
	/// </summary>
	nextIndex,

	actNext,//是否激活下一步引导
	delayActive,//延时时间
	isBlock,//是否mask阻挡
	trigger,
	/// <summary>
	/// The name is kept as spelled; it must match the column header.
	/// </summary>
	tiggermove,//只有拖动才会触发
	resetIndex,
	isMask,//刷新(需要重刷的可能性)
	touchDelay,
	tutoType,
	delayShow,
	hightCells,//点击格子坐标
	ctrlCells,//拖动格子坐标
	gameObjNames,
	introPos,
	/// <summary>
	/// The name is kept as spelled; it must match the column header.
	/// </summary>
	introOffest,
	showContinue,//是否显示点击继续 center
	continuePos,
	arrowDir,
	showCenterBox, //是否验用引导对话框
	title,//title
	desc,//描述
	img,//图片
	npc,//npc名
	npcPos,//npc位置
	showContinuebtn,//是否显示继续按钮
	isShowOnce,//是否可以重复显示
	useProp,//使用哪个道具进行引导
}
