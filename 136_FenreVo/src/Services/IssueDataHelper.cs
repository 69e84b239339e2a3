using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using FenreVo.Model.Library;
using FenreVo.Util;

namespace FenreVo.Services
{
    /// <summary>
    /// Parses the issue data service's answer (and, for ExcerptDataHelper, the excerpt data's) into an Issue: its pages
    /// (number, folio, bookmark), the folio order the spreads are built from, the PDF password and the table of
    /// contents, whose articles are also mapped by page number.
    /// </summary>
    public class IssueDataHelper
    {
        public IssueDataHelper()
        {
        }

        /// <summary>
        /// Null when the answer's status is not "1". The issue's files belong in <paramref name="directoryPrefix"/>
        /// \ <paramref name="directory"/>. The PDF password comes encrypted for this device and installation.
        /// </summary>
        public Issue Parse(string content, bool isExcerpt, string directoryPrefix, string directory)
        {
            XElement xml = XElement.Parse(content);
            XElement status = xml.Descendants("status").FirstOrDefault();
            if (status == null || !status.Value.Equals("1"))
            {
                return null;
            }

            XElement data = xml.Descendants("issueData").First();
            ObservableCollection<Page> pages = new ObservableCollection<Page>(
                from p in data.Element("pages").Elements("page")
                select new Page
                {
                    Number = int.Parse(p.Attribute("number").Value),
                    Folio = p.Attribute("folio").Value,
                    Bookmark = (string)p.Attribute("bookmark"),
                    Type = (string)p.Attribute("type"),
                    IsExcerptPage = isExcerpt,
                    IssueDirectory = directoryPrefix + "\\" + directory
                });

            XElement password = data.Element("pdfPassword");
            SettingManager sm = SettingManager.Instance;
            Issue issue = new Issue(pages, null)
            {
                PubId = int.Parse(data.Element("pubId").Value),
                PubName = data.Element("pubName").Value,
                IssueId = data.Element("issueId").Value,
                IssueTitle = data.Element("title").Value,
                NumberOfPages = pages.Count,
                Folios = data.Element("folios").Elements("folio").Select(f => f.Value).ToList(),
                IsExcerptIssue = isExcerpt,
                IssueAssetUri = data.Element("assetUri").Value,
                PdfPassword = password == null ? string.Empty
                    : CryptoUtils.GetPdfPassword(password.Attribute("init").Value, password.Value, sm.DeviceId, sm.InstallationUUID),
                IssueDirectoryPrefix = directoryPrefix,
                IssueDirectory = directory,
                TOCArticleSections = new List<ArticleSection>(),
                PageNumberToArticlesMapping = new Dictionary<int, List<TextArticle>>()
            };

            XElement toc = data.Element("toc");
            foreach (XElement section in toc == null ? new XElement[0] : toc.Elements("section"))
            {
                ArticleSection articleSection = new ArticleSection { SectionTitle = section.Attribute("title").Value };
                foreach (XElement a in section.Elements("article"))
                {
                    TextArticle article = new TextArticle
                    {
                        SectionTitle = articleSection.SectionTitle,
                        Title = a.Attribute("title").Value,
                        Folio = a.Attribute("folio").Value,
                        PageNumber = int.Parse(a.Attribute("page").Value),
                        FileName = a.Attribute("file").Value,
                        Blurb = (string)a.Attribute("blurb") ?? string.Empty
                    };
                    articleSection.Articles.Add(article);
                    if (!issue.PageNumberToArticlesMapping.ContainsKey(article.PageNumber))
                    {
                        issue.PageNumberToArticlesMapping[article.PageNumber] = new List<TextArticle>();
                    }
                    issue.PageNumberToArticlesMapping[article.PageNumber].Add(article);
                }
                issue.TOCArticleSections.Add(articleSection);
            }
            return issue;
        }
    }
}
