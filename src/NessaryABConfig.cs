/*
 * Holds a public static array of file names ending in .ab. RoomAbInfo.AB_SMALL_NECESSARY_NAMES
 * opens with the same twenty names, in the same order.
 */
using UnityEngine;

public class NessaryABConfig
{
	public static string[] NECESSARY_AB_NAMES = new string[]{
	"fonts.ab",
	"shader.ab",
	"three_d.ab",
	"Env_common_ui.ab",
	"c1.ab",
	"c2.ab",
	"c3.ab",
	"c4.ab",
	"c5.ab",
	"c6.ab",
	"c1_model.ab",
	"c3_model.ab",
	"c4_model.ab",
	"c5_model.ab",
	"c6_model.ab",
	"c7_model.ab",
	"c7.ab",
	"Entrance_SkinIcons.ab",
	"Entrance_TaskIcons.ab",	
	"Doorway_SkinIcons.ab"
	};
}
