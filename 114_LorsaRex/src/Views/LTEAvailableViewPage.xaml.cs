using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

using LorsaRex.Runtime;
using LorsaRex.ViewModels;


namespace LorsaRex.Views
{
	public partial class LTEAvailableViewPage : PhoneApplicationPage
	{
		private const Char TOKEN_SEPARATOR = ',';
		private const Char LTE_RECORD_SEPARATOR = ';';

		public LTEAvailableViewPage()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Runs as async void from navigation, so any exception escaping here would be unobserved;
		/// a missing group or unparsed id quietly leaves the page empty.
		/// </summary>
		private async void UpdatePageContent(Int32 groupid)
		{
			try
			{
				LorsaRexCellularBridge ftdBridge = LorsaRexCellularBridge.GetInstance();

				LorsaRexGroup lteGroup = ftdBridge.GroupFromId(groupid);

				if (null != lteGroup)
				{
					await ftdBridge.GetItemsAsync(lteGroup, false);

					UpdateDataContext(lteGroup);
				}
			}
			catch (Exception ex)
			{

			}
		}

		private void UpdateDataContext(LorsaRexGroup group)
		{
			LTEAvailableModel lteModel = new LTEAvailableModel();
			String lteString = "";
			
			foreach(var item in group.Items)
			{
				if(item.Id == 125)
				{
					lteString = item.Value;

					if (null != lteString)
					{
						// Empty entries are dropped, so "a,b,c,d;;e,f,g,h" yields two records.
						string[] lteRecords = lteString.Split(new Char[] { LTE_RECORD_SEPARATOR }, StringSplitOptions.RemoveEmptyEntries);
						if (null != lteRecords)
						{
							foreach (string lteRecord in lteRecords)
							{
								if (lteRecord.Trim() != "")
								{
									Char[] sep = { TOKEN_SEPARATOR };
									string[] lteTokens = lteRecord.Split(sep);
									// Only records of exactly four comma-separated tokens are
									// kept; "a,b,c" or "a,b,c,d,e" is skipped without notice.
									if ((null != lteTokens) && (4 == lteTokens.Length))
									{
										lteModel.AddRecord(lteTokens[0], lteTokens[1], lteTokens[2], lteTokens[3]);
									}
								}
							}
						}
					}

				}
			}

			// Set even when item 125 is absent or unparsable, so the list binds to an empty model
			// instead of stale data.
			this.DataContext = lteModel;
		}

		protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
		{
			base.OnNavigatedTo(e);

			String groupIdString;
			// Stays -1 when "groupid" is missing or not a number, and that -1 is still passed on
			// to the group lookup.
			Int32 groupidValue = -1;
			if (NavigationContext.QueryString.TryGetValue("groupid", out groupIdString))
			{
				Int32.TryParse(groupIdString, out groupidValue);
			}

			UpdatePageContent(groupidValue);
		}

		protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
		{
			base.OnNavigatedFrom(e);
		}
	}
}
