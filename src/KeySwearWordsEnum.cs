/// <summary>
/// Eighteen two-letter language or region codes that key the swear-word tables.
/// </summary>
public enum KeySwearWordsEnum
{
	FR,
	DE,
	IT,
	ES,
	PT,
	NL,
	TH,
	TR,
	PL,
	RU,
	AR,
	IN,
	NB,
	TW,
	KR,
	EN,
	JP,
	SV,
}
