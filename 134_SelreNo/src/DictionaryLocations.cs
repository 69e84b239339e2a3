/*
 * Supplies location names for input assistance from a text resource, loaded once into a static
 * list shared by all instances, with the same lazy loading on first access as the business list.
 * The list always starts with a "Current Location" entry ahead of the resource lines.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace SelreNo
{
    public class DictionaryLocations : IEnumerable<InputAssistItem>
    {
        static List<InputAssistItem> _sentences;

        public static ICollection<InputAssistItem> Sentences
        {
            get
            {
                EnsureSentences();
                return _sentences;
            }
        } 

        public IEnumerator<InputAssistItem> GetEnumerator()
        {
            return Sentences.GetEnumerator();
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return Sentences.GetEnumerator();
        }
 
        static private void EnsureSentences()
        {
            if (_sentences == null)
            {
                _sentences = new List<InputAssistItem>();
                _sentences.Add(new InputAssistItem { Name = "Current Location" });
                var resource = System.Windows.Application.GetResourceStream(new Uri("Data/locations.txt", UriKind.Relative));
                if (resource != null)
                {
                    var stream = resource.Stream;
                    if (stream != null)
                    {
                        using (var sr = new StreamReader(stream))
                        {
							while (!sr.EndOfStream)
							{
								string strLine = sr.ReadLine();
								// Everything from the first '{' onward is dropped, e.g.
								// "Springfield, IL{x}" becomes "Springfield, IL". A line that
								// starts with '{' (i is 0) or has no brace is kept whole.
								int i = strLine.IndexOf('{');
								_sentences.Add( new InputAssistItem 
								{
									Name = (i > 0 ? strLine.Remove( i ) : strLine)
								});
							}

                        }
                    }
                }
                System.Diagnostics.Debug.WriteLine(_sentences.Count + " locations");
            }
        }
    }
}
