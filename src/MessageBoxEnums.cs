/*
 * Defines button sets and result codes for message boxes, each numbered from zero.
 */
namespace LiveLink;

public enum MessageBoxButtons
{
	OK = 0,
	OKCancel = 1,
	YesNo = 2,
	YesNoCancel = 3
}

public enum MessageBoxResult
{
	OK = 0,
	Cancel = 1,
	Yes = 2,
	No = 3
}
