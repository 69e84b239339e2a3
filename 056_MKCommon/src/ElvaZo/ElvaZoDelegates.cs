/*
 * Two callback signatures: a parameterless call returning an int, and an error report.
 */
namespace ElvaZo
{
public delegate int MK_CallFunc();
public delegate void MK_EvtErrFunc(object aObj, int aErr);

}
