/// <summary>
/// Field keys for a prop row: key, id, type, count, price, unlock level and initial number.
/// </summary>
public enum KeyPropConfEnum
{
	key,
	id,
	type,
	num,
	price,
	unlockLv,
	initNum,
}
