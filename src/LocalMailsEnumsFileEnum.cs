/// <summary>
/// A single member that names the localMails configuration file.
/// </summary>
public enum LocalMailsEnumsFileEnum
{
	localMails,
}
