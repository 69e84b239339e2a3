/*
 * Supplies business names for input assistance from a text resource, loaded once into a static
 * list that every instance shares. The Sentences getter calls EnsureSentences before returning,
 * and both enumerators go through that getter, so the first access of any kind triggers the load.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace SelreNo
{
    public class DictionaryBusinesses : IEnumerable<InputAssistItem>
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
            // The list is assigned before any reading, so a missing resource or stream leaves it
            // empty for good instead of being retried on later access. Each line, including blank
            // ones, becomes one item.
            if (_sentences == null)
            {
                _sentences = new List<InputAssistItem>();
                var resource = System.Windows.Application.GetResourceStream(new Uri("Data/businesses.txt", UriKind.Relative));
                if (resource != null)
                {
                    var stream = resource.Stream;
                    if (stream != null)
                    {
                        using (var sr = new StreamReader(stream))
                        {
                            while (!sr.EndOfStream)
                            {
                                var line = sr.ReadLine();
                                _sentences.Add(new InputAssistItem { Name = line });
                            }
                        }
                    }
                }
                System.Diagnostics.Debug.WriteLine(_sentences.Count + " businesses");
            }
        }
    }
}
