using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Media;
using DALVERO;
using Xunit;
using static CyvoTro.Constants;

namespace Tests.DALVERO
{
    public class ViewModelTests
    {
        private static TScheduleCheck Check(long id, int timeToFire, params string[] days)
        {
            return new TScheduleCheck { id = id, assetId = 7, landmarkId = id * 10, timeToFire = timeToFire, daysToFire = days.ToList() };
        }

        private static T InCulture<T>(string name, Func<T> job)
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo(name);
            try { return job(); }
            finally { Thread.CurrentThread.CurrentCulture = culture; }
        }

        [Fact]
        public void Schedule_RowsSayWhenAndWhere_GroupedByTheirDays()
        {
            ScheduleViewModel schedule = new ScheduleViewModel(7);
            InCulture("en-US", () =>
            {
                schedule.AddSchedule(Check(1, 68700, "Monday", "Tuesday", "Wednesday", "Thursday", "Friday"), id => "Place " + id);
                schedule.AddSchedule(Check(2, 27000, "monday", "Saturday"), id => "Place " + id);
                return 0;
            });

            List<AlphaKeyGroup<ScheduleItemModel>> groups = schedule.GroupedSchedule;
            Assert.Equal(new[] { "EVERYDAY", "WEEKENDS", "WEEKDAYS", "OTHERS" }, groups.Select(g => g.Key));
            ScheduleItemModel weekdays = Assert.Single(groups[2]);
            Assert.Equal("At 7:05pm", weekdays.ScheduleTime);
            Assert.Equal("Place 10", weekdays.PlaceName);
            Assert.Equal("At 7:30am on Mon, Sat", Assert.Single(groups[3]).ScheduleTime);
        }

        [Theory]
        [InlineData(TScheduleCategory.EVERYDAY, "Sunday", "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday")]
        [InlineData(TScheduleCategory.WEEKDAYS, "Monday", "Tuesday", "Wednesday", "Thursday", "Friday")]
        [InlineData(TScheduleCategory.WEEKENDS, "SATURDAY", "sunday")]
        [InlineData(TScheduleCategory.OTHERS, "Monday", "Tuesday", "Wednesday", "Thursday", "Saturday")]
        [InlineData(TScheduleCategory.OTHERS, "Saturday")]
        public void ScheduleCategory_FollowsTheDaysItFiresOn(TScheduleCategory expected, params string[] days)
        {
            Assert.Equal(expected, DTOUtil.GetScheduleCategory(days.ToList()));
        }

        [Fact]
        public void ScheduleTime_FollowsThePhonesClock()
        {
            Assert.Equal("At 19:05", InCulture("de-DE", () => DTOUtil.GetScheduleTime(Check(1, 68700))));
            Assert.Equal("At 7:05pm", InCulture("en-US", () => DTOUtil.GetScheduleTime(Check(1, 68700))));
        }

        [Fact]
        public void History_LocatesGroupByDaysAgo_AndBadFixesAreDropped()
        {
            HistoryViewModelCommon history = new HistoryViewModelCommon(7);
            LLColorBrush colour = new LLColorBrush(Colors.Green);
            Func<DateTime, long, TLocationEventSuccess> locate = (when, latitude) => new TLocationEventSuccess
            {
                assetId = 7, assetName = "Ann", DateRecorded = when,
                result = new TLocateData { longLat = new TLongLat { latitude = latitude, longitude = 13400000 }, accuracy = new TAccuracy() }
            };

            history.AddHistoryLocate(locate(DateTime.Now, 52500000), colour, "Home", item => 0);
            history.AddHistoryLocate(locate(DateTime.Now.AddDays(-1), 52510000), colour, "School", item => 0);
            history.AddHistoryLocate(locate(DateTime.Now, 95000000), colour, "Nowhere", item => 0);

            List<AlphaKeyGroup<HistoryItemViewModel>> groups = history.GroupedHistory;
            Assert.Equal(7, groups.Count);
            Assert.Equal("Today", groups[0].Key);
            Assert.Equal("Yesterday", groups[1].Key);
            Assert.Equal("Home", Assert.Single(groups[0]).Description);
            Assert.Equal("School", Assert.Single(groups[1]).Description);
            Assert.Equal(2, history.Items.Count);
        }

        [Fact]
        public void FamilyList_SortsMembersByName()
        {
            MainViewModel main = new MainViewModel();
            main.setItems(new List<long> { 1, 2, 3 }, new List<string> { "carl", "Ann", "bea" },
                new List<string> { "", "", "" }, new List<string> { "", "", "" });
            main.SortItemModel();
            Assert.Equal(new[] { "Ann", "bea", "carl" }, main.Items.Select(i => i.Name));
        }
    }
}
