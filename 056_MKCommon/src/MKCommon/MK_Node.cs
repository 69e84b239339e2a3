/*
 * One link in a chain of nodes: mUp and mDown point to neighbours and mObject carries the wrapped
 * component. The delegates let a neighbour feed data, free the node or ask whether it has ended.
 */
using ElvaZo;

namespace MKCommon {
  public class MK_Node {
    public delegate int MK_Node_DataFunc(MK_Node aNode, object aData, uint aSize);
    public delegate void MK_Node_FreeFunc(MK_Node aNode);
    public delegate bool MK_Node_IsEndedFunc();

    public MK_Node_DataFunc DataFunc;
    public MK_Node_FreeFunc FreeFunc;
    public MK_Node_IsEndedFunc IsEndedFunc;

    public MK_Node mUp;
    public MK_Node mDown;
    public object mObject;
  }
}
