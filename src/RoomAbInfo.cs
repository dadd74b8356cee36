/*
 * Static lookup tables of file names ending in .ab, keyed by room, area or character name. roomAbs
 * lists per-room names in lowercase, while AB_SMALL_NECESSARY_NAMES and AB_ALL_NESSARY_NAMES use
 * mixed case, and CHARACTER_MODEL_NAMES maps a character key to one model file. The same file can
 * appear in several tables with different casing, for example "entrance_skinicons.ab" here and
 * "Entrance_SkinIcons.ab" in the small list, so code that matches names across tables has to
 * compare them case-insensitively. All fields are public, static and writable, and are built
 * during the type's static initialization.
 */
using UnityEngine;
using System.Collections.Generic;

public class RoomAbInfo
{
	/// <summary>
	/// Keys are room names and are matched case-sensitively by the default comparer, so "doorway"
	/// finds nothing. IHallway, DPark, DLibrary, DCoffeeShop, DFlowerShop and DMuseum map to empty
	/// arrays: a lookup for them succeeds and yields zero names. For a missing key, by contrast,
	/// the indexer throws KeyNotFoundException and TryGetValue returns false. The collection
	/// initializer calls Add, so a duplicate key would throw during type initialization and make
	/// every member of the class unusable. Rooms share files: Doorway and Entrance both list the
	/// same c1 to c7 names, and IsDoorway contains every IMEntrance name.
	/// </summary>
	public static Dictionary<string,string[]> roomAbs = new Dictionary<string,string[]>(){
		{"Doorway", new string[]{"doorway_skinicons.ab","c1.ab","c1_model.ab","c2.ab","c3.ab","c3_model.ab","c4.ab","c4_model.ab","c5.ab","c5_model.ab","c6.ab","c6_model.ab","c7.ab","c7_model.ab","env_house_default.ab","env_house_common.ab"}},
		{"Entrance", new string[]{"entrance_cutscence.ab","entrance_skinicons.ab","entrance_taskicons.ab","c1.ab","c1_model.ab","c2.ab","c3.ab","c3_model.ab","c4.ab","c4_model.ab","c5.ab","c5_model.ab","c6.ab","c6_model.ab","c7.ab","c7_model.ab"}},
		{"Bedroom", new string[]{"bedroom_cutscence.ab","bedroom_skinicons.ab","bedroom_taskicons.ab","c8.ab","c8_model.ab"}},
		{"GardenLibrary", new string[]{"gardenlibrary_cutscence.ab","gardenlibrary_skinicons.ab","gardenlibrary_taskicons.ab"}},
		{"Garden", new string[]{"garden_cutscence.ab","garden_skinicons.ab","garden_taskicons.ab","c9.ab","c9_model.ab"}},
		{"DiningRoom", new string[]{"diningroom_cutscence.ab","diningroom_skinicons.ab","diningroom_taskicons.ab","c10.ab","c10_model.ab"}},
		{"KitchenRoom", new string[]{"kitchenroom_cutscence.ab","kitchenroom_skinicons.ab","kitchenroom_taskicons.ab","c11.ab","c11_model.ab","c12.ab","c12_model.ab"}},
		{"Garage", new string[]{"garage_cutscence.ab","garage_skinicons.ab","garage_taskicons.ab"}},
		{"ServantRoom", new string[]{"servantroom_cutscence.ab","servantroom_skinicons.ab","servantroom_taskicons.ab","c13.ab","c13_model.ab","c14.ab","c14_model.ab"}},
		{"Ballroom", new string[]{"ballroom_cutscence.ab","ballroom_skinicons.ab","ballroom_taskicons.ab","c15.ab","c15_model.ab"}},
		{"Lounge", new string[]{"lounge_cutscence.ab","lounge_skinicons.ab","lounge_taskicons.ab"}},
		{"Conservatory", new string[]{"conservatory_cutscence.ab","conservatory_skinicons.ab","conservatory_taskicons.ab"}},
		{"Study", new string[]{"study_cutscence.ab","study_skinicons.ab","study_taskicons.ab"}},
		{"Courtyard", new string[]{"courtyard_cutscence.ab","courtyard_skinicons.ab","courtyard_taskicons.ab","c16.ab","c16_model.ab"}},
		{"Gallery", new string[]{"gallery_cutscence.ab","gallery_skinicons.ab","gallery_taskicons.ab"}},
		{"Studio", new string[]{"studio_cutscence.ab","studio_skinicons.ab","studio_taskicons.ab"}},
		{"TreeHouse", new string[]{"treehouse_skinicons.ab","c17.ab","c17_model.ab"}},
		{"GameRoom", new string[]{"gameroom_cutscence.ab","gameroom_skinicons.ab","gameroom_taskicons.ab"}},
		{"Attic", new string[]{"attic_cutscence.ab","attic_skinicons.ab","attic_taskicons.ab"}},

		{"IsDoorway", new string[]{"isdoorway_cutscence.ab","isdoorway_skinicons.ab","isdoorway_taskicons.ab","env_imentrancelock.ab","env_ihallwaylock.ab","env_ihallwaylock_png.ab","env_iwilliamsroomlock.ab","env_iwilliamsroomlock_png.ab","env_ibeachlock.ab","env_iplayersroomlock.ab","env_iplayersroomlock_png.ab","env_icourtyardlock.ab","env_istudylock.ab","env_istudylock_png.ab","env_idiningroomlock.ab","env_idiningroomlock_png.ab","imentranceprefab.ab","imentrance_taskicons.ab","imentrance_cutscence.ab","imentrance_skinicons.ab","c18.ab","c18_model.ab","c100.ab","env_island_default.ab","env_island_common.ab"}},
		{"IMEntrance", new string[]{"imentrance_cutscence.ab","imentrance_skinicons.ab","imentrance_taskicons.ab","c18.ab","c18_model.ab","c100.ab"}},
		{"IHallway", new string[]{}},
		{"IWilliamsRoom", new string[]{"iwilliamsroom_cutscence.ab","iwilliamsroom_skinicons.ab","iwilliamsroom_taskicons.ab"}},
		{"IBeach", new string[]{"ibeach_cutscence.ab","ibeach_skinicons.ab","ibeach_taskicons.ab","ridley_model.ab"}},
		{"IPlayersRoom", new string[]{"iplayersroom_cutscence.ab","iplayersroom_skinicons.ab","iplayersroom_taskicons.ab","guitar_model.ab","leadsinger_model.ab","keyboard_model.ab"}},
		{"ICourtyard", new string[]{"icourtyard_cutscence.ab","icourtyard_skinicons.ab","icourtyard_taskicons.ab"}},
		{"IStudy", new string[]{"istudy_cutscence.ab","istudy_skinicons.ab","istudy_taskicons.ab"}},
		{"IDiningRoom", new string[]{"idiningroom_cutscence.ab","idiningroom_skinicons.ab","idiningroom_taskicons.ab"}},
		{"DTDoorway", new string[]{"env_dwilliamscottagelock.ab","env_dmayorsofficelock.ab","env_dmayorsofficelock_png.ab","env_dparklock.ab","env_dlibrarylock.ab","env_dcoffeeshoplock.ab","env_dflowershoplock.ab","env_dmuseumlock.ab","dwilliamscottageprefab.ab","dwilliamscottage_taskicons.ab","dwilliamscottage_cutscence.ab","dwilliamscottage_skinicons.ab","env_downtown_default.ab"}},
		{"DWilliamsCottage", new string[]{"dwilliamscottage_cutscence.ab","dwilliamscottage_skinicons.ab","dwilliamscottage_taskicons.ab"}},
		{"DMayorsOffice", new string[]{"dmayorsoffice_cutscence.ab","dmayorsoffice_skinicons.ab","dmayorsoffice_taskicons.ab","c19.ab","c19_model.ab"}},
		{"DPark", new string[]{}},
		{"DLibrary", new string[]{}},
		{"DCoffeeShop", new string[]{}},
		{"DFlowerShop", new string[]{}},
		{"DMuseum", new string[]{}},

		{"BeachParty", new string[]{"env_beachparty_default.ab"}},
		{"Halloween", new string[]{"env_halloween_default.ab"}},
		{"house1", new string[]{"house1_skinicons.ab","env_house1_default.ab"}},
		{"house2", new string[]{"house2_skinicons.ab","env_house2_default.ab"}}
	};

	/// <summary>
	/// Starts with the same twenty names as NessaryABConfig.NECESSARY_AB_NAMES, in the same order.
	/// It then adds the house environment files, the Doorway and Entrance prefab files, the
	/// Entrance cutscene file, and a lock file for each house room. Lock names follow "env_" + room
	/// key + "Lock", so the Bedroom key gives "env_BedroomLock.ab". Most lock files have a "_png"
	/// partner, but Garage has only "env_GarageLock.ab". Being a plain array, the list allows
	/// duplicates and offers no lookup by name.
	/// </summary>
	public static string[] AB_SMALL_NECESSARY_NAMES = new string[]{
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
		"Doorway_SkinIcons.ab",
		"env_house_default.ab",
		"env_house_common.ab",
		"env_AtticLock.ab",
		"env_CourtyardLock.ab",
		"env_BallroomLock.ab",
		"env_BedroomLock.ab",
		"env_GameRoomLock.ab",
		"env_DiningRoomLock.ab",
		"env_GalleryLock.ab",
		"env_GardenLibraryLock.ab",
		"env_GardenLock.ab",
		"env_KitchenRoomLock.ab",
		"env_LoungeLock.ab",
		"env_ServantRoomLock.ab",
		"env_StudioLock.ab",
		"env_StudyLock.ab",
		"env_GarageLock.ab",
		"env_ConservatoryLock.ab",
		"env_ConservatoryLock_png.ab",
		"env_StudyLock_png.ab",
		"env_CourtyardLock_png.ab",
		"env_BedroomLock_png.ab",
		"env_GalleryLock_png.ab",
		"DoorwayPrefab.ab",
		"EntrancePrefab.ab",
		"Entrance_Cutscence.ab",
		"env_GardenLock_png.ab",
		"env_KitchenRoomLock_png.ab",
		"env_GardenLibraryLock_png.ab",
		"env_DiningRoomLock_png.ab",
		"env_ServantRoomLock_png.ab",
		"env_BallroomLock_png.ab",
		"env_LoungeLock_png.ab",
		"env_StudioLock_png.ab",
		"env_TreeHouseLock.ab",
		"env_TreeHouseLock_png.ab",
		"env_GameRoomLock_png.ab",
		"env_AtticLock_png.ab"
	};

	/// <summary>
	/// Keyed by area rather than by room. Downtown holds every DTDoorway name from roomAbs, in the
	/// same order, plus "DTDoorwayPrefab.ab". Island repeats the lock and imentrance names of
	/// IsDoorway but spells the IsDoorway files in mixed case, such as "IsDoorway_SkinIcons.ab"
	/// against "isdoorway_skinicons.ab". House, BeachParty, Halloween, house1 and house2 each add a
	/// prefab file that roomAbs does not list.
	/// </summary>
	public static Dictionary<string,string[]> AB_ALL_NESSARY_NAMES = new Dictionary<string,string[]>(){
		{"House", new string[]{
				"DoorwayPrefab.ab",
				"Doorway_SkinIcons.ab",
				"env_house_default.ab"
			}
		},
		{"Island", new string[]{"env_imentrancelock.ab","env_ihallwaylock.ab","env_ihallwaylock_png.ab","env_iwilliamsroomlock.ab","env_iwilliamsroomlock_png.ab","env_ibeachlock.ab","env_iplayersroomlock.ab","env_iplayersroomlock_png.ab","env_icourtyardlock.ab","env_istudylock.ab","env_istudylock_png.ab","env_idiningroomlock.ab","env_idiningroomlock_png.ab","imentranceprefab.ab","imentrance_taskicons.ab","imentrance_cutscence.ab","imentrance_skinicons.ab","IsDoorwayPrefab.ab","IsDoorway_Cutscence.ab","IsDoorway_SkinIcons.ab","IsDoorway_TaskIcons.ab","env_island_default.ab"}},
		{"Downtown", new string[]{"env_dwilliamscottagelock.ab","env_dmayorsofficelock.ab","env_dmayorsofficelock_png.ab","env_dparklock.ab","env_dlibrarylock.ab","env_dcoffeeshoplock.ab","env_dflowershoplock.ab","env_dmuseumlock.ab","dwilliamscottageprefab.ab","dwilliamscottage_taskicons.ab","dwilliamscottage_cutscence.ab","dwilliamscottage_skinicons.ab","DTDoorwayPrefab.ab","env_downtown_default.ab"}},
		{"BeachParty", new string[]{
				"BeachPartyPrefab.ab",
				"env_beachparty_default.ab"
			}
		},
		{"Halloween", new string[]{
				"HalloweenPrefab.ab",
				"env_halloween_default.ab"
			}
		},
		{"house1", new string[]{
				"house1Prefab.ab",
				"house1_SkinIcons.ab",
				"env_house1_default.ab"
			}
		},
		{"house2", new string[]{
				"house2Prefab.ab",
				"house2_SkinIcons.ab",
				"env_house2_default.ab"
			}
		}
	};

	/// <summary>
	/// Every value is the key followed by "_model.ab", so "c10" gives "c10_model.ab". "c2" and
	/// "c100", whose files appear in the other tables, have no entry here. For those keys the
	/// indexer throws KeyNotFoundException and TryGetValue returns false.
	/// </summary>
	public static Dictionary<string,string> CHARACTER_MODEL_NAMES = new Dictionary<string,string>(){
		{"c1", "c1_model.ab"},
		{"c3", "c3_model.ab"},
		{"c4", "c4_model.ab"},
		{"c5", "c5_model.ab"},
		{"c6", "c6_model.ab"},
		{"c7", "c7_model.ab"},
		{"c8", "c8_model.ab"},
		{"c9", "c9_model.ab"},
		{"c10", "c10_model.ab"},
		{"c11", "c11_model.ab"},
		{"c12", "c12_model.ab"},
		{"c13", "c13_model.ab"},
		{"c14", "c14_model.ab"},
		{"c15", "c15_model.ab"},
		{"c16", "c16_model.ab"},
		{"pedestrian_halloween_1", "pedestrian_halloween_1_model.ab"},
		{"pedestrian_halloween_2", "pedestrian_halloween_2_model.ab"},
		{"pedestrian_halloween_3", "pedestrian_halloween_3_model.ab"},
		{"pedestrian_halloween_ghost", "pedestrian_halloween_ghost_model.ab"},
		{"npc_1", "npc_1_model.ab"},
		{"npc_2", "npc_2_model.ab"},
		{"npc_3", "npc_3_model.ab"},
		{"npc_4", "npc_4_model.ab"},
		{"npc_5", "npc_5_model.ab"},
		{"npc_6", "npc_6_model.ab"},
		{"car_1", "car_1_model.ab"},
		{"car_2", "car_2_model.ab"},
		{"car_3", "car_3_model.ab"},
		{"car_4", "car_4_model.ab"},
		{"car_5", "car_5_model.ab"},
		{"car_6", "car_6_model.ab"},
		{"car_7", "car_7_model.ab"},

		{"c17", "c17_model.ab"},
		{"c18", "c18_model.ab"},
		{"ridley", "ridley_model.ab"},
		{"c104", "c104_model.ab"},
		{"c105", "c105_model.ab"},
		{"guitar", "guitar_model.ab"},
		{"leadsinger", "leadsinger_model.ab"},
		{"keyboard", "keyboard_model.ab"},
		{"c106", "c106_model.ab"},
		{"c19", "c19_model.ab"}
	};
}
