// Stand-in for the native PDF renderer (FenreVo.PdfRasterization.PdfDocument): it opens a PDF file, reads its page
// count and each page's size (the MediaBox, in points, from the page or the page tree above it), and renders a blank
// (white) page image of the size asked for; nothing is drawn. A password-protected PDF (the standard security handler,
// revision 5 or 6: /U holds SHA-256 of the user password and its validation salt) opens only with its password.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace FenreVo.PdfRasterization
{
    public sealed class PdfDocument : IDisposable
    {
        private static readonly Regex ObjectPattern = new Regex(@"(\d+)\s+\d+\s+obj\b(.*?)endobj", RegexOptions.Singleline);
        private static readonly Regex MediaBoxPattern = new Regex(@"/MediaBox\s*\[\s*([-\d.]+)\s+([-\d.]+)\s+([-\d.]+)\s+([-\d.]+)\s*\]");
        private static readonly Regex ParentPattern = new Regex(@"/Parent\s+(\d+)\s+\d+\s+R");

        private readonly List<int[]> pageSizes;

        private PdfDocument(List<int[]> pageSizes)
        {
            this.pageSizes = pageSizes;
        }

        public int PageCount { get { return pageSizes.Count; } }

        /// <summary>The first page's width in points.</summary>
        public int PageWidth { get { return pageSizes[0][0]; } }

        /// <summary>The first page's height in points.</summary>
        public int PageHeight { get { return pageSizes[0][1]; } }

        /// <summary>The width and height of page <paramref name="index"/> (from 0).</summary>
        public int[] GetPageSize(int index)
        {
            return pageSizes[index];
        }

        /// <summary>Opens the PDF at the path (the phone's '\' or '/'); null when it is missing, not a PDF with pages, or
        /// protected by another password.</summary>
        public static Task<PdfDocument> CreatePdfDocument(string path, string password)
        {
            return Task.Run(() =>
            {
                try
                {
                    string text = Encoding.Latin1.GetString(File.ReadAllBytes(path.Replace('\\', '/')));
                    Dictionary<string, string> objects = ObjectPattern.Matches(text).Cast<Match>()
                        .GroupBy(m => m.Groups[1].Value).ToDictionary(g => g.Key, g => g.Last().Groups[2].Value);
                    if (objects.Values.Any(o => o.Contains("/Filter /Standard") || o.Contains("/Filter/Standard"))
                        && !PasswordOpens(objects.Values.First(o => o.Contains("/Standard")), password))
                    {
                        return null;
                    }
                    List<int[]> sizes = new List<int[]>();
                    foreach (string page in objects.Values.Where(o => Regex.IsMatch(o, @"/Type\s*/Page\b")))
                    {
                        int[] size = MediaBox(page, objects);
                        if (size != null) sizes.Add(size);
                    }
                    return sizes.Count == 0 ? null : new PdfDocument(sizes);
                }
                catch (IOException)
                {
                    return null;
                }
            });
        }

        private static int[] MediaBox(string dictionary, Dictionary<string, string> objects)
        {
            for (int depth = 0; dictionary != null && depth < 32; depth++)
            {
                Match box = MediaBoxPattern.Match(dictionary);
                if (box.Success)
                {
                    double[] v = Enumerable.Range(1, 4).Select(i => double.Parse(box.Groups[i].Value, CultureInfo.InvariantCulture)).ToArray();
                    return new[] { (int)Math.Round(Math.Abs(v[2] - v[0])), (int)Math.Round(Math.Abs(v[3] - v[1])) };
                }
                Match parent = ParentPattern.Match(dictionary);
                dictionary = parent.Success && objects.ContainsKey(parent.Groups[1].Value) ? objects[parent.Groups[1].Value] : null;
            }
            return null;
        }

        private static bool PasswordOpens(string encrypt, string password)
        {
            Match u = Regex.Match(encrypt, @"/U\s*<([0-9A-Fa-f]+)>");
            if (!u.Success || !Regex.IsMatch(encrypt, @"/R\s*[56]\b")) return false;
            byte[] hash = Convert.FromHexString(u.Groups[1].Value);
            byte[] pw = Encoding.UTF8.GetBytes(password ?? "").Take(127).ToArray();
            byte[] check = SHA256.HashData(pw.Concat(hash.Skip(32).Take(8)).ToArray());
            return hash.Length >= 40 && check.SequenceEqual(hash.Take(32));
        }

        /// <summary>A blank (white) page image of the given size.</summary>
        public Task<WriteableBitmap> render(int width, int height)
        {
            WriteableBitmap bitmap = new WriteableBitmap(Math.Max(0, width), Math.Max(0, height));
            Array.Fill(bitmap.Pixels, unchecked((int)0xFFFFFFFF));
            return Task.FromResult(bitmap);
        }

        public void Dispose()
        {
        }
    }
}
