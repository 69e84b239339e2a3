/*
 * Filters an observable collection of product view models by a predicate, returning the matches as
 * a new observable collection.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using BrideZo.ViewModels.Shop;
using FenreVo.Model.Shop;

namespace BrideZo.Common
{
    public static class ProductViewModelExtension
    {
        public static ObservableCollection<ProductViewModel> FindAll(this ObservableCollection<ProductViewModel> source, Predicate<ProductViewModel> condition)
        {
            // Matches keep their source order; adding to or removing from the result leaves the
            // source collection unchanged.
            return new ObservableCollection<ProductViewModel>(source.Where(c => condition(c)));
        }
    }

}
