using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Runtime;
using Android.Widget;
using Xunit;

namespace EventApp.Tests
{
    public class AndroidRuntimeTests
    {
        // A choice dialogue's option list marks the option the participant chose, as the device shows it.
        [Fact]
        public void ChosenOptionIsMarkedInTheOptionList()
        {
            DeviceHost.AppAssembly = typeof(DialogOptionListAdapter).Assembly;
            var activity = new Activity();
            var options = new List<DialogOptionBaseClass>
            {
                new DialogOptionBaseClass { OptionTitle = "Yes", DialogueType = "Single", Selected = "true" },
                new DialogOptionBaseClass { OptionTitle = "No", DialogueType = "Single" },
            };
            var list = new ListView(activity) { Adapter = new DialogOptionListAdapter(activity, options, true) };

            var rows = DeviceHost.Children(list);

            Assert.Equal(new[] { "Yes", "No" }, rows.Select(r => r.FindViewById<TextView>(Resource.Id.txtCheck).Text));
            Assert.Equal("\uf111", rows[0].FindViewById<TextView>(Resource.Id.imgtickOne).Text);
            Assert.Equal("", rows[1].FindViewById<TextView>(Resource.Id.imgtickOne).Text);
            Assert.Equal("false", options[1].Selected);
        }
    }
}
