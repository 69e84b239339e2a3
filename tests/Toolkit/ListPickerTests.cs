using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Xunit;

namespace Tests.Toolkit
{
    public class ListPickerTests
    {
        [Fact]
        public void SelectingAnIndexRaisesSelectionChangedWithTheOldAndNewItem()
        {
            ListPicker picker = new ListPicker();
            List<SelectionChangedEventArgs> raised = new List<SelectionChangedEventArgs>();
            picker.SelectionChanged += (s, e) => raised.Add(e);

            picker.ItemsSource = new[] { "off", "5 minutes", "30 minutes" };
            Assert.Equal(0, picker.SelectedIndex);
            Assert.Empty(raised[0].RemovedItems);

            picker.SelectedIndex = 2;

            Assert.Equal("30 minutes", picker.SelectedItem);
            Assert.Equal(2, raised.Count);
            Assert.Equal("off", raised[1].RemovedItems[0]);
            Assert.Equal("30 minutes", raised[1].AddedItems[0]);
            Assert.Throws<InvalidOperationException>(() => picker.SelectedIndex = 3);
            Assert.Equal(2, picker.SelectedIndex);
        }
    }
}
