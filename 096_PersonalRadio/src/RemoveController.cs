/*
 * Submits a remove request for a PID. Init creates a PRRemove, and RemoveByID relies on
 * personalradio still holding it when it sets the PID and sends the request; results are ignored.
 */
using System.Windows;
using Platform;
using PersonalRadio.PersonalAPI;
namespace PersonalRadio
{
  public class RemoveController : Controller
  {
    public RemoveController(string mspotid)
      : base(mspotid)
    {
    }

    protected override void Init(string mspotid)
    {
      personalradio = new PRRemove() { MiroviaID = mspotid };
    }
    protected override void ResultEvent(WEBAPI_RESULT result)
    {

    }
    public void RemoveByID(string PID)
    {
      PRRemove remove = personalradio as PRRemove;
      remove.PID = PID;
      remove.GetRemove();
    }
  }
}
