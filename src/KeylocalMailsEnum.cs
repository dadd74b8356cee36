/// <summary>
/// Keys for a local mail entry: content, attachment, photo and a maximum count.
/// </summary>
public enum KeylocalMailsEnum
{
	Content,
	Attachment,
	Photo,
	maxNum,
}
