/// <summary>
/// Thirteen language codes that key the language configuration; zh and cn are listed as separate
/// entries.
/// </summary>
public enum KeylangConfEnum
{
	en,
	fr,
	es,
	ja,
	ko,
	pt,
	ru,
	de,
	it,
	zh,
	ar,
	tr,
	cn,
}
