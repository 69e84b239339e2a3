using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using FenreVo.Util;
using System.Threading.Tasks;
using FenreVo.PdfRasterization;
using FenreVo.CrossPlatform;
using System.Threading;

namespace FenreVo.Model.Library {
	/// <summary>
	/// An issue's pages plus lazily built two-page spreads, TOC lookup and per-page PDF loading;
	/// folios are page labels, page numbers are the index used in PDF file names.
	/// </summary>
	public class Issue {

		public string PubName { get; internal set; }
		public int PubId { get; internal set; }
		public string IssueTitle { get; internal set; }
		public string IssueId { get; internal set; }
		public int NumberOfPages { get; internal set; }
		public string PdfPassword { get; internal set; }
		public string IssueSinglePdfAssetUri { get; internal set; }
		public bool IsSinglePagePdf { get; internal set; }
		public string Binding { get; internal set; }
		public List<string> Folios { get; internal set; }
		public bool IsExcerptIssue { get; internal set; }
		
		// View Models
		private ObservableCollection<FolioPair> _folioPairs;
		private ObservableCollection<FolioPair> _boundFolioPairs;
		private ObservableCollection<FolioPair> _portraitFolioPairs;
		private readonly SemaphoreSlim semaphoreGetPdfPage = new SemaphoreSlim(1, 1);

		public Issue(ObservableCollection<Page> pages, ObservableCollection<FolioPair> folioPairs)
		{
			Pages = pages;
			FolioPairs = folioPairs;
		}

		public ObservableCollection<FolioPair> FolioPairs
		{
			get
			{
				if (_folioPairs == null)
				{
					SetFolioPairs();
				}

				return _folioPairs;
			}
			private set
			{
				_folioPairs = value;
			}
		}

		public ObservableCollection<FolioPair> BoundFolioPairs
		{
			get
			{
				if (_boundFolioPairs == null)
				{
					_boundFolioPairs = new ObservableCollection<FolioPair>();
				}

				return _boundFolioPairs;
			}
		}

		public ObservableCollection<FolioPair> PortraitFolioPairs
		{
			get
			{
				if (_portraitFolioPairs == null)
				{
					_portraitFolioPairs = new ObservableCollection<FolioPair>();
				}

				return _portraitFolioPairs;
			}
		}

		private void SetFolioPairs()
		{
			// Normal issues get one extra spread because the cover stands alone and the last
			// spread holds the first folio; e.g. 10 folios gives 5 + 1 = 6 spreads. Excerpts count
			// the cover inside: 10 folios gives ceil(11 / 2) = 6.
			int arraySize = IsExcerptIssue ? Convert.ToInt32(Math.Ceiling((Double)(Folios.Count + 1) / 2)) : Convert.ToInt32((Math.Ceiling((Double)Folios.Count / 2)) + 1); // to account for the cover
			_folioPairs = new ObservableCollection<FolioPair>();

			for (int i = 0; i < arraySize; i++)
			{
				// Placeholders are added so the loop below can assign by index and detect the last
				// spread through Count.
				FolioPairs.Add(new FolioPair()); // blank value for now - to make sure that Count is correct
			}

			// Normal issues use Folios[1] as the cover and Folios[0] on the last spread, so inner
			// pairs start at index 2; excerpts start right after their cover at Folios[0].
			int listIndex = IsExcerptIssue ? 1 : 2; // folio in list
			for (int i = 0; i < _folioPairs.Count(); i++)
			{
				if (IsExcerptIssue && i == 0)
				{
					_folioPairs[i] = new FolioPair { LeftThumbnailShowProgress = false, RightThumbnailShowProgress = true, RightFolio = Folios[0], RightPage = GetPageFast(Folios[0]), Issue = this }; // the cover	
				}
				else if (i == 0)
				{
					// Needs at least two folios, or this throws.
					_folioPairs[i] = new FolioPair { LeftThumbnailShowProgress = false, RightThumbnailShowProgress = true, RightFolio = Folios[1], RightPage = GetPageFast(Folios[1]), Issue = this }; // the cover	
				}
				else if (i == (_folioPairs.Count() - 1))
				{
					string leftFolio = null;
					string rightFolio = null;

					if (IsExcerptIssue)
					{
						leftFolio = Folios[listIndex++];
						// An excerpt with an even folio count leaves the last spread with no right
						// page.
						rightFolio = (listIndex <= (Folios.Count - 1)) ? Folios[listIndex++] : null;
					}
					else
					{
						// The last spread of a normal issue shows only Folios[0], which is not
						// used anywhere else.
						leftFolio = Folios[0];
					}

					_folioPairs[i] = IsExcerptIssue ? new FolioPair { LeftFolio = leftFolio, RightFolio = rightFolio, LeftPage = leftFolio == null ? null : GetPageFast(leftFolio), RightPage = rightFolio == null ? null : GetPageFast(rightFolio), Issue = this } : new FolioPair { LeftFolio = leftFolio, LeftPage = GetPageFast(leftFolio), Issue = this };
				}
				else
				{
					int leftListIndex = listIndex;
					int rightListIndex = leftListIndex + 1;
					// An odd count in a normal issue leaves the last inner spread with no right
					// page.
					string rightFolio = (rightListIndex < Folios.Count) ? Folios[rightListIndex] : null;
					_folioPairs[i] = new FolioPair { LeftFolio = Folios[leftListIndex], RightFolio = rightFolio, LeftPage = GetPageFast(Folios[leftListIndex]), RightPage = rightFolio == null ? null : GetPageFast(rightFolio), Issue = this };
					listIndex += 2;
				}
			}
		}

		#region Article Sections/TOC - Parsed from toc.xml in Version 2

		public Dictionary<int, List<TextArticle>> PageNumberToArticlesMapping { get; internal set; }
		public List<ArticleSection> TOCArticleSections { get; internal set; }

		#endregion

		#region Media Controls

		public Dictionary<string, Control> MediaControls { get; internal set; }

		#endregion

		private Dictionary<string, bool> _availableFolioMap = new Dictionary<string, bool>(); // folios available for playback
		public Dictionary<string, bool> AvailableFolioMap
		{
			get
			{
				return _availableFolioMap;
			}
		}

		// Local Properties
		public string IssueDirectory { get; internal set; }
		public string IssueDirectoryPrefix { get; internal set; }
		public string IssueAssetUri { get; internal set; }
		public string ReflowAssetUri { get; internal set; }
		public string HostName { get; internal set; }

		public int PageCount { get { return Pages.Count; } }
		public List<ReflowableAsset> ReflowableAssets { get; internal set; }

		public ObservableCollection<Page> Pages { get; private set; }
		
		public async Task<PdfDocument> GetPdfPage(int pageNum)
		{
			await semaphoreGetPdfPage.WaitAsync();
			// The check sits inside the lock, so the release must happen on both return paths.
			if (pageNum == Int32.MaxValue)
			{
				semaphoreGetPdfPage.Release();
				return null; 
				//important: Int32.MaxValue is the "VS.GetPageNumber()" when the folio does not exist
				//pretend that the page is blank
			}
			// Expects one file per page named "page" plus the page number, e.g. page12.pdf in the
			// issue directory.
			PdfDocument pdfDocument;
			try
			{
				pdfDocument = await PdfDocument.CreatePdfDocument(IssueDirectoryPrefix + "\\" + IssueDirectory + "\\page" + pageNum + ".pdf", PdfPassword);
			}
			finally
			{
				semaphoreGetPdfPage.Release();
			}
			return pdfDocument;
		}

		private async Task<PdfDocument> GetPdfPage(string folio)
		{
			var pageNumber = GetPageNumber(folio);
			return await GetPdfPage(pageNumber);
		}

		public async Task<Page> GetPage(int pageNumber)
		{
			// Throws on a page number not in Pages, because page is then null.
			var page = Pages.FirstOrDefault(p => p.Number.Equals(pageNumber));
			if (page.IsPageDimensionInitialized)
				return page;

			// important: on some Nokia devices (e.g. CB520), Page dimension retrieval is 
			//            broken (returns 0), if we call it many times in rapid succession, even with locking
			//
			// if page dimension changes, restructure the code to initialize page dimension when
			// issue is fetched            
			using(var pdfDocument = await GetPdfPage(pageNumber))
			{
				if (pdfDocument != null)
				{
					page.Width = pdfDocument.PageWidth;
					page.Height = pdfDocument.PageHeight;
				}
				else
				{
					// Missing folio: the page is kept blank with zero size.
					page.Width = 0;
					page.Height = 0;
				}
			}

			return page;
		}

		private async Task<Page> GetPage(string folio)
		{
			// Throws on an unknown folio, because page is then null.
			var page = Pages.FirstOrDefault(p => p.Folio.Equals(folio));
			if (page.IsPageDimensionInitialized)
				return page;

			// important: on some Nokia devices (e.g. CB520), Page dimension retrieval is 
			//            broken (returns 0), if we call it many times in rapid succession, even with locking
			//
			// if page dimension changes, restructure the code to initialize page dimension when
			// issue is fetched
			using (var pdfDocument = await GetPdfPage(folio))
			{
				if (pdfDocument != null)
				{
					page.Width = pdfDocument.PageWidth;
					page.Height = pdfDocument.PageHeight;
				}
				else
				{
					page.Width = 0;
					page.Height = 0;
				}
			}

			return page;
		}

		public int GetPageNumber(string folio)
		{
			foreach (var page in Pages)
				if (page.Folio.Equals(folio))
					return page.Number;

			// Never returns a real page number for a missing folio, so callers check for
			// Int32.MaxValue instead.
			return Int32.MaxValue; 
			//important: Int32.MaxValue as the "not found case", 
			//This is relied on in other places - such as GetPdfPage!!!
		}

		/// <summary>
		/// Counts the left page of each spread and then of its switched copy, so each shown page
		/// gets one slot in reading order; an unknown folio returns the total count.
		/// </summary>
		public int GetPageSequence(string folio)
		{
			var sequence = 0;
			var folioPairs = new List<FolioPair>();

			foreach (FolioPair folioPair in FolioPairs)
			{
				if (folioPair.LeftPage != null)
				{
					folioPairs.Add(folioPair);
				}

				var switchedFolioPair = FolioPair.SwitchPages(folioPair);
				if (switchedFolioPair.LeftPage != null)
				{
					folioPairs.Add(switchedFolioPair);
				}
			}

			foreach (FolioPair folioPair in folioPairs)
			{
				if (folioPair.LeftPage.Folio.Equals(folio))
					return sequence;

				sequence++;
			}

			return sequence;
		}

		public Page GetPageFast(string folio)
		{
			foreach (var page in Pages)
				if (page.Folio.Equals(folio))
					return page;

			return null;
		}

		public int GetFolioIndexFromFolioString(string folio)
		{
			for (int i = 0; i < FolioPairs.Count(); i++)
			{
				FolioPair currentFolioPair = FolioPairs[i];
				if (currentFolioPair.LeftPage != null && currentFolioPair.LeftPage.Folio.Equals(folio))
				{
					return i;
				}
				if (currentFolioPair.RightPage != null && currentFolioPair.RightPage.Folio.Equals(folio))
				{
					return i;
				}
			}

			// An unknown folio falls back to the first spread, which is indistinguishable from a
			// match on it.
			return 0;
		}

		public string GetTextArticle(string htmlFileName)
		{
			return IssueDirectory + "\\" + htmlFileName;
		}

		private double _pageDimensionRatio = -1;

		public double PageDimensionRatio
		{
			get
			{
				// A ratio of exactly 2/3 is treated as unset and read again on every access.
				if (_pageDimensionRatio == -1 || _pageDimensionRatio == (Double)2 / 3)
				{
					ReadPageDimension();
				}

				return _pageDimensionRatio;
			}
		}

		private void ReadPageDimension()
		{
			// With no folios the ratio stays -1, so it is read again on the next access.
			if (Folios.Count == 0)
			{
				return;
			}

            // important: we can not short-circuit the case when first page has landscape aspect ratio
            // because we may actually have *FewPagesPerIssue for the first page!
            var aspectRatio = ((Double)Pages[0].Width) / Pages[0].Height;

            // Only a portrait first page is accepted right away; a landscape one is handed on to
            // DoReadPageDimension.
            if (aspectRatio < 1.0)
			{
				_pageDimensionRatio = aspectRatio;
				return;
			}

			DoReadPageDimension();
		}

		/// <summary>
		/// Left empty, so a landscape first page leaves the ratio unchanged.
		/// </summary>
		public async void DoReadPageDimension()
		{
		}

		private string _tocFolio;

		public string GetTocFolio()
		{
			if (_tocFolio == null)
			{
				for (int i = 0; i < Pages.Count; i++)
				{
					if (Pages[i].Bookmark == "toc")
					{
						_tocFolio = Pages[i].Folio;
						break;
					}
				}

				if (_tocFolio == null)
				{
					// An empty string marks "no TOC page" so the search is not repeated; null
					// means not yet searched.
					_tocFolio = string.Empty;
				}
			}

			return _tocFolio;
		}

		public void Cleanup()
		{
		}
	}
}
