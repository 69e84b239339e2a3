/*
 * Area given by a northwest and a southeast corner point; ToString prints both corners in
 * TLongLat's own format.
 */
using System;

namespace DALVERO
{
  public class TBox {
    public TLongLat northwest { get; set; } 
    public TLongLat southeast { get; set; } 

  public override String ToString() {
      return "TBox [northwest=" + northwest + ", southeast=" + southeast + "]";
  }
        
    }
}
