using System;
using System.Windows;
using System.Xml.Linq;
using Platform;
using PersonalRadio.PersonalAPI;
namespace PersonalRadio
{
  public class LyricsController : Controller 
  {
    private String lyrics;
    /// <summary>
    /// The setter is private, so only ResultEvent changes it, and NotifyPropertyChanged fires only
    /// when the new value differs from the stored one.
    /// </summary>
    public String Lyrics
    {
      get { return this.lyrics; }
      private set
      {
        if (value != this.lyrics)
        {
          this.lyrics = value;
          NotifyPropertyChanged("Lyrics");
        }
      }
    }

    private String writer;
    public String Writer
    {
      get { return this.writer; }
      private set
      {
        if (value != this.writer)
        {
          this.writer = value;
          NotifyPropertyChanged("Writer");
        }
      }
    }
    private String copyright;

    public String Copyright
    {
      get { return this.copyright; }
      private set
      {
        if (value != this.copyright)
        {
          this.copyright = value;
          NotifyPropertyChanged("Copyright");
        }
      }
    }

    public LyricsController(string mspotid) : base(mspotid) { }

    public void GetLyrics(string Disc, string Cut)
    {
      // Relies on Init having stored a PRLyrics in personalradio; with any other type, the as-cast
      // yields null.
      PRLyrics lyrics = personalradio as PRLyrics;
      lyrics.Disc = Disc;
      lyrics.Cut = Cut;
      lyrics.IsPreview = false;
      lyrics.GetLyrics();
    }

    protected override void Init(string mspotid)
    {
      personalradio = new PRLyrics() { MiroviaID = mspotid };
    }
    protected override void ResultEvent(WEBAPI_RESULT result)
    {
      if (result == WEBAPI_RESULT.SUCCESS)
      {
        // Only the first item under table is read, and an element missing from it leaves that
        // property's earlier value in place.
        XElement table = personalradio.ServerResults.Element("table");
        XElement line = table != null ? table.Element("item") : null;
        if (line != null)
        {   
          if (line.Element("writer") != null) 
            Writer = line.Element("writer").Value;
          if (line.Element("copyright") != null) 
            Copyright = line.Element("copyright").Value;
          if (line.Element("lyrics") != null) 
            Lyrics = line.Element("lyrics").Value;      
        }
        
      }    
      else
      {
        Writer = "";
        Copyright = "";
        Lyrics = "Unavailable";
      }
    }
  }
}
