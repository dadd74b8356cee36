/// <summary>
/// Keys for each placed plant across the rooms, numbered from zero in the order they are declared.
/// The final member, Length, follows the fifty plant keys, so its value is 50 and it can serve as
/// the plant count. Any new plant key must go above Length: otherwise it falls outside that count,
/// and Length no longer equals the number of plants.
/// </summary>
public enum KeyPlantConfigEnum
{
	PlantsforEntrance1R,
	PlantsforEntrance1L,
	PlantsforEntrance2,
	PlantsforBedroom,
	LibraryFlowerpot1L,
	LibraryFlowerpot1R,
	LibraryFlowerpot2L,
	LibraryFlowerpot2R,
	DiningNewPot1,
	DiningNewPot2,
	KitchenPottedPlants,
	BallroomPottedPlantL,
	BallroomPottedPlantR,
	BallroomPottedPlantM,
	LoungePottedPlantsEntertainment1,
	LoungePottedPlantsEntertainment2,
	LoungePottedPlantsEntertainment3,
	LoungePottedPlantsGame1,
	LoungePottedPlantsGame2,
	ConservatoryFruitTrees1,
	ConservatoryFruitTrees2,
	StudyPottedPlantsReading,
	StudyPottedPlantsComputerL,
	StudyPottedPlantsComputerR,
	StudyPlantsDeskL,
	StudyPlantsDeskR,
	GalleryPottedPlant,
	GalleryPottedPlant2,
	StudioPottedPlant,
	StudioPottedPlant2,
	StudioPottedPlant3R,
	StudioPottedPlant3L,
	StudioPottedPlant4,
	StudioPottedPlant5,
	GameRoomPottedPlant,
	GameRoomPottedPlant2L,
	GameRoomPottedPlant2R,
	AtticConcessionPottedPlant,
	AtticMemorabiliaPottedPlant,
	IMEntrancePottedPlantsL,
	IMEntrancePottedPlantsR,
	IWilliamsRoomPottedPlant,
	IWilliamsRoomPottedPlant2,
	IWilliamsRoomPottedPlant3,
	IWilliamsRoomPottedPlantsL,
	IWilliamsRoomPottedPlantsR,
	IPlayersBedroomPottedPlant,
	IPlayersBedroomPottedPlant2L,
	IPlayersBedroomPottedPlant2R,
	IPlayersBedroomPottedPlant3,
	
	Length,

}
