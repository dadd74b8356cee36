/// <summary>
/// Keys for a TLD house: id, mail image, name, description, unlock email title and content, and
/// mood image.
/// </summary>
public enum KeyTLDActivityHouseConfEnum
{
	HouseId,
	MailKeyImageName,
	HouseNameKey,
	HouseDescKey,
	HouseUnlockEmailTitleKey,
	HouseUnlockEmailContentKey,
	HouseMoodImageName,
}
