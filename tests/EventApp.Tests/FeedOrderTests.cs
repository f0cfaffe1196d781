using System;
using System.Collections.Generic;
using RenleDex.Forms.Helpers;
using RenleDex.Forms.Models;
using Xunit;

namespace EventApp.Tests
{
    public class FeedOrderTests
    {
        [Fact]
        public void RecentActivityIsShownNewestFirst()
        {
            var list = new List<RecentActivityModel>
            {
                new RecentActivityModel(1, 7, new DateTime(2026, 1, 1)),
                new RecentActivityModel(2, 7, new DateTime(2026, 3, 1)),
                new RecentActivityModel(3, 7, new DateTime(2026, 2, 1)),
            };
            list.Sort(new FeedInteractionComparer());
            Assert.Equal(new[] { 2, 3, 1 }, list.ConvertAll(x => x.Id));
        }
    }
}
