/*
 * Gets the partially navigable country codes from the license service and converts each one with
 * CountryHelper. It sorts the results and passes the list to the page in Setup.
 */
using System.Linq;
using Drive.Pages.Interfaces;
using Drive.Utils;

namespace Drive.Presenters.Pages
{
	public class PartiallyNavigableCountryListPagePresenter : ApplicationPagePresenter
	{
		private IPartiallyNavigableCountryListPage navigationLicensePage;

		public override void Setup(Drive.FrameworkExtensions.IPage page)
		{
			this.navigationLicensePage = (IPartiallyNavigableCountryListPage)page;
			// OrderBy sorts by the value GetCountryByCountryCode returned, not by the raw code,
			// using that type's default comparer. An empty code list gives an empty list.
			var countriesList =
				ApplicationContext.Services.LicenseService.PartiallyNavigableCountries.Select(
					(string code) => CountryHelper.GetCountryByCountryCode(code))
					.OrderBy(code => code)
					.ToList();

			this.navigationLicensePage.SetCountryList(countriesList);
		}
	}
}
