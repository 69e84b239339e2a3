/*
 * Sends love, hate or reset preferences for a track in a playlist. The three public methods differ
 * only in the PREFERENCE value they pass to CallGetFunction, which fills the PRPreference created
 * in Init and submits it. ResultEvent ignores the outcome.
 */
using System.Windows;
using Platform;
using PersonalRadio.PersonalAPI;
namespace PersonalRadio
{
  public class PreferenceController : Controller
  {
    public PreferenceController(string mspotid)
      : base(mspotid)
    {
    }

    public void LoveIt(string Disc, string Cut, string PID)
    {
      CallGetFunction(Disc, Cut, PID, PRPreference.PREFERENCE.LOVE);
    }
    public void HateIt(string Disc, string Cut, string PID)
    {
      CallGetFunction(Disc, Cut, PID, PRPreference.PREFERENCE.HATE);
    }
    public void Reset(string Disc, string Cut, string PID)
    {
      CallGetFunction(Disc, Cut, PID, PRPreference.PREFERENCE.REMOVE);
    }

    private void CallGetFunction(string Disc, string Cut, string PID, PRPreference.PREFERENCE Preference)
    {
      PRPreference pref = personalradio as PRPreference;
      pref.SetType(Preference);
      // Disc and cut are joined with an underscore, so disc "12" and cut "3" give "12_3".
      pref.DiscCut = Disc + "_" + Cut;
      pref.Playlist = PID;
      pref.GetPreference();
    }
    protected override void Init(string mspotid)
    {
      personalradio = new PRPreference() { MiroviaID = mspotid };
    }
    protected override void ResultEvent(WEBAPI_RESULT result)
    {

    }
  }
}
